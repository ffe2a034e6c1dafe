// Stand-in for the Xamarin.CustomControls.RepeaterView package: a StackLayout with one child per ItemsSource item.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Xamarin.CustomControls
{
    public class RepeaterView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), propertyChanged: OnLookChanged);
        public static readonly BindableProperty SeparatorTemplateProperty = BindableProperty.Create(nameof(SeparatorTemplate), typeof(DataTemplate), typeof(RepeaterView), propertyChanged: OnLookChanged);
        public static readonly BindableProperty ShowSeparatorProperty = BindableProperty.Create(nameof(ShowSeparator), typeof(bool), typeof(RepeaterView), false, propertyChanged: OnLookChanged);
        public static readonly BindableProperty SeparatorColorProperty = BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(RepeaterView), Color.Default, propertyChanged: OnLookChanged);
        public static readonly BindableProperty SeparatorHeightProperty = BindableProperty.Create(nameof(SeparatorHeight), typeof(double), typeof(RepeaterView), 1d, propertyChanged: OnLookChanged);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate SeparatorTemplate { get => (DataTemplate)GetValue(SeparatorTemplateProperty); set => SetValue(SeparatorTemplateProperty, value); }
        public bool ShowSeparator { get => (bool)GetValue(ShowSeparatorProperty); set => SetValue(ShowSeparatorProperty, value); }
        public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }
        public double SeparatorHeight { get => (double)GetValue(SeparatorHeightProperty); set => SetValue(SeparatorHeightProperty, value); }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var repeater = (RepeaterView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= repeater.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += repeater.OnCollectionChanged;
            repeater.Populate();
        }

        static void OnLookChanged(BindableObject bindable, object oldValue, object newValue) => ((RepeaterView)bindable).Populate();

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Populate();

        void Populate()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (object item in ItemsSource)
            {
                if (ShowSeparator && Children.Count > 0)
                    Children.Add(SeparatorTemplate != null ? (View)SeparatorTemplate.CreateContent() : new BoxView { Color = SeparatorColor, HeightRequest = SeparatorHeight });
                Children.Add(CreateView(ItemTemplate, item));
            }
        }

        View CreateView(DataTemplate template, object item)
        {
            object content = template.CreateContent();
            if (content is ViewCell cell)
            {
                cell.BindingContext = item;
                content = cell.View;
            }
            var view = (View)content;
            view.BindingContext = item;
            return view;
        }
    }
}
