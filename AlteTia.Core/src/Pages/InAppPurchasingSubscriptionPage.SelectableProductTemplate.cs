/*
 * Builds the row template for a list of selectable products: each row pairs a radio button bound
 * to the item's IsSelected with a label showing SelectionText, and tapping the label sends that
 * row's radio button to the ToggleRadioButtonCommand on ViewModel, resolved through ContentPage.
 */
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using AlteTia.Core.ViewModels;
using AlteTia.Core.Model.Data;

namespace AlteTia.Core.Pages
{
	public partial class InAppPurchasingSubscriptionPage : MvxContentPage<InAppPurchasingSubscriptionViewModel>
	{
		private DataTemplate CreateSelectableProductTemplate(Grid EntryGrid)
		{
			// The factory runs for each row, so every row gets its own radio button, label and tap
			// recognizer.
			return new DataTemplate(() =>
			{
				var itemLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = Device.RuntimePlatform == Device.iOS ? -4 : 0
				};

				var localRadioButton = new RadioButton
				{
					StyleId = "LocalRadioButton",
					BackgroundColor = Color.Transparent,
					Content = " ",
					VerticalOptions = LayoutOptions.Center
				};
				localRadioButton.SetBinding(RadioButton.IsCheckedProperty, nameof(SelectablePurchasableProduct.IsSelected));
				// The group name is the Identifier from EntryGrid's binding context, so rows under
				// the same EntryGrid are checked exclusively of one another.
				localRadioButton.SetBinding(RadioButton.GroupNameProperty, new Binding("BindingContext.Identifier", source: EntryGrid));
				localRadioButton.SetDynamicResource(RadioButton.TextColorProperty, "DefaultTextColor");
				itemLayout.Children.Add(localRadioButton);

				var selectionLabel = new Label
				{
					FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.Center
				};
				selectionLabel.SetBinding(Label.TextProperty, nameof(SelectablePurchasableProduct.SelectionText));

				var toggleTap = new TapGestureRecognizer
				{
					CommandParameter = localRadioButton
				};
				toggleTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.ToggleRadioButtonCommand", source: ContentPage));
				selectionLabel.GestureRecognizers.Add(toggleTap);
				itemLayout.Children.Add(selectionLabel);

				return itemLayout;
			});
		}
    }
}
