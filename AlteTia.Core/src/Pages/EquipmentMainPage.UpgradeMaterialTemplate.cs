/*
 * Builds the template for one upgrade-material row on the equipment page: a horizontal line with
 * the bold amount, a 20x20 item image and the item name. Every view binds to the row's binding
 * context through the paths Amount, Item.Image and Item.Name.
 */
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Converters;
using AlteTia.Core.Extensions;
using AlteTia.Core.Model.Data;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;

namespace AlteTia.Core.Pages
{
	public partial class EquipmentMainPage : MvxContentPage<EquipmentMainViewModel>
	{
		private static DataTemplate CreateUpgradeMaterialTemplate()
		{
			// The lambda creates new views each time the template is instantiated, so rows share
			// no view.
			return new DataTemplate(() => {
				var vert = new StackLayout()
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = 2
				};

				var amount = new Label() { FontAttributes = FontAttributes.Bold, FontSize = 12, LineBreakMode = LineBreakMode.NoWrap, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0, 0, 4, 0) };
				// StringFormat turns an Amount of 3 into "3x".
				amount.SetBinding(Label.TextProperty, new Binding() { StringFormat = "{0}x", Path = "Amount" });
				vert.Children.Add(amount);

				var image = new Controls.DatabaseImage() { WidthRequest = 20, HeightRequest = 20 };
				image.SetBinding(Controls.DatabaseImage.DatabaseSourceProperty, new Binding() { Path = "Item.Image" });
				vert.Children.Add(image);

				// Tail truncation shortens a long name, while the NoWrap amount stays whole.
				var name = new Label() { FontSize = 12, LineBreakMode = LineBreakMode.TailTruncation, VerticalOptions = LayoutOptions.Center };
				name.SetBinding(Label.TextProperty, new Binding() { Path = "Item.Name" });
				vert.Children.Add(name);

				return vert;
			});
		}
	}
}
