/*
 * Builds the details page, whose cargo list rows are created in code: each row has seven
 * fixed-width columns, each with a small label bound to one cargo property. On every size change,
 * the new size and _dsbhMain go to the base class's orientation handling.
 */
using EvlaTec.Controls;
using EvlaTec.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DetailsPageView : PageViewBase
	{

		public DetailsPageView()
		{
			InitializeComponent();
			// This must run after InitializeComponent, because lstvCargo only exists once the XAML
			// has loaded.
			lstvCargo.ItemTemplate = CreateCargoRowTemplate();
		}
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			HandleOrientationChange(width, height, _dsbhMain);
		}

		private static DataTemplate CreateCargoRowTemplate()
		{
			// The list calls this factory once for each row it creates, so no row shares a grid or
			// labels with another.
			return new DataTemplate(() =>
			{
				var grid = new Grid { HeightRequest = 30d };
				for (int column = 0; column < 7; column++)
				{
					grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });
				}

				grid.Children.Add(CreateCargoLabel("Packages", 0));
				grid.Children.Add(CreateCargoLabel("PackageId", 1));
				grid.Children.Add(CreateCargoLabel("Pallets", 2));
				grid.Children.Add(CreateCargoLabel("PalletId", 3));
				grid.Children.Add(CreateCargoLabel("Content", 4));
				grid.Children.Add(CreateCargoLabel("Weight", 5));
				grid.Children.Add(CreateCargoLabel("LoadingMeter", 6));

				return new ViewCell { View = grid };
			});
		}

		private static Label CreateCargoLabel(string path, int column)
		{
			var label = new Label
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			Grid.SetColumn(label, column);
			// The path is resolved against the row's BindingContext, which is the cargo item shown
			// in that row.
			label.SetBinding(Label.TextProperty, path);
			// A dynamic resource means the text color follows any later change to
			// ShipmentTextColor.
			label.SetDynamicResource(Label.TextColorProperty, "ShipmentTextColor");
			return label;
		}
	}
}
