/*
 * Adapters that let C# lambdas serve as Play services Task listeners. Each wraps an Action and
 * calls it from the Java callback, and derives from Java.Lang.Object so Java can hold the
 * instance.
 */
using Android.Gms.Tasks;
using Java.Lang;
using System;

namespace EvlaTec.Droid.Urils.AndroidTaskUtils
{
    internal class OnFailureListener : Java.Lang.Object, IOnFailureListener
    {
        /// <summary>
        /// A null action turns the callback into a no-op.
        /// </summary>
        private Action<Java.Lang.Exception> _Action;

        public OnFailureListener(Action<Java.Lang.Exception> action)
        {
            _Action = action;
        }

        public void OnFailure(Java.Lang.Exception exception)
        {
            _Action?.Invoke(exception);
        }
    }

    internal class OnSuccessListener : Java.Lang.Object, IOnSuccessListener
    {
        /// <summary>
        /// The result type depends on the Task, so the action receives it untyped.
        /// </summary>
        private Action<Java.Lang.Object> _Action;

        public OnSuccessListener(Action<Java.Lang.Object> action)
        {
            _Action = action;
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            _Action?.Invoke(result);
        }
    }
}
