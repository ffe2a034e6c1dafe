/*
 * Generic behavior base that remembers the object it is attached to and keeps its own
 * BindingContext in step with that object's, so bindings declared on the behavior resolve against
 * the host's context. Attaching copies any existing context and subscribes to context changes,
 * while detaching unsubscribes and clears AssociatedObject.
 */
using Xamarin.Forms;

namespace EvlaTec.Controls.Behaviors
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;

            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            // Unsubscribing before AssociatedObject is nulled matters, because the handler reads
            // AssociatedObject and would fail if it ran afterwards.
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }

        void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            OnBindingContextChanged();
        }
    }
}
