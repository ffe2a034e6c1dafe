using System;
using System.Collections.Generic;
using System.Linq;

namespace EvlaTec.DataClasses
{
    /// <summary>
    /// Actions run together when something changes (language, status). One action per owner type:
    /// a re-created owner replaces its old action instead of adding a second one.
    /// </summary>
    public class ActionCollection
    {
        private readonly Dictionary<Type, Action> _actions = new Dictionary<Type, Action>();

        public void AddAction(Type owner, Action action)
        {
            _actions[owner] = action;
        }

        public void Execute()
        {
            foreach (var action in _actions.Values.ToList())
            {
                action();
            }
        }
    }
}
