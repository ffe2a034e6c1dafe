/*
 * A Xamarin.Forms Entry behavior that runs the subclass's Validate on each text change and stores
 * the outcome in the bindable IsValid property. On attach it remembers the entry's text color and
 * subscribes to TextChanged. On detach it unsubscribes. Invalid text turns the entry red, and
 * valid text restores the remembered color.
 */
namespace EvlaTec.Validations
{
    using Xamarin.Forms;
    using EvlaTec.Controls.Behaviors;

    public abstract class EntryValidationRuleBase : BehaviorBase<Entry>
    {
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(EntryValidationRuleBase), false);

        private Color m_InitialColor;

        public abstract bool Validate(string text);

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        protected override void OnAttachedTo(Entry entry)
        {
            // The color is read once at attach time, so a color set on the entry later is
            // overwritten on the next valid change.
            m_InitialColor = entry.TextColor;
            entry.TextChanged += OnEntryTextChanged;

            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;

            base.OnDetachingFrom(entry);
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            IsValid = Validate(args.NewTextValue);
            AssociatedObject.TextColor = IsValid ? m_InitialColor : Color.Red;
        }
    }
}
