/*
 * Connects a view event to a command through reflection. On attach it looks up the event named by
 * EventName on the view's runtime type, builds a delegate of that event's handler type that points
 * at OnEvent, and subscribes it. On detach it removes that same delegate. Each time the event is
 * raised, OnEvent runs Command.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvlaTec.Controls.Behaviors
{
    /// <summary>
    /// Runs Command with CommandParameter whenever the attached view raises the event named by
    /// EventName.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);

        /// <summary>
        /// These are kept from attach so that detach removes the exact delegate instance it added;
        /// removing any other delegate would leave the subscription in place.
        /// </summary>
        private EventInfo _eventInfo;
        private Delegate _eventHandler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);

            // EventName must be set before the behavior is attached and must name an event of the
            // view's type. Otherwise GetRuntimeEvent returns null and the next line throws.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            // OnEvent is private, so it is found with GetDeclaredMethod and bound to this
            // instance. Its (object, EventArgs) signature lets it bind to handler types whose
            // argument type derives from EventArgs.
            _eventHandler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // If attaching failed, _eventInfo is null and nothing is removed.
            _eventInfo?.RemoveEventHandler(bindable, _eventHandler);
            base.OnDetachingFrom(bindable);
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            // Without a parameter (not bound yet) the event args go instead, which a typed command refuses.
            object parameter = CommandParameter ?? eventArgs;
            if (Command != null && Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
