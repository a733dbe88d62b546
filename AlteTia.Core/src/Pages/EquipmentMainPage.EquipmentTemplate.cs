/*
 * Builds in code the item template for the equipment list, where each item becomes a framed card
 * of fixed width. The card holds a three-row, three-column grid with an image, a name and location
 * header with a done switch, a description, and a nested list of upgrade materials. Each control
 * binds by name to a property of the item's binding context. The location, description and
 * materials are hidden through a converter looked up by key. Material rows use the template from
 * CreateUpgradeMaterialTemplate.
 */
using Xamarin.Forms;
using MvvmCross.Forms.Views;
using AlteTia.Core.ViewModels;
using AlteTia.Resources;
using AlteTia.Core.Controls;
using FFImageLoading.Forms;

namespace AlteTia.Core.Pages
{
	public partial class EquipmentMainPage : MvxContentPage<EquipmentMainViewModel>
	{
		/// <summary>
		/// Looks up the converter by key and returns null if neither dictionary has the key or the
		/// value found is not an IValueConverter. A Binding built with that null then has no
		/// converter.
		/// </summary>
		private IValueConverter GetConverter(string key)
		{
			// The page's own resources are checked before the application's, so a page-level entry
			// with the same key wins.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value as IValueConverter;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value as IValueConverter;
			return null;
		}

		private DataTemplate CreateEquipmentTemplate()
		{
			// The factory runs once for each item the template is applied to, so every card gets
			// its own controls and repeats the converter lookups.
			return new DataTemplate(() =>
			{
				var image = new DatabaseImage
				{
					WidthRequest = 48,
					HeightRequest = 48,
					Margin = 2,
				};
				image.SetBinding(DatabaseImage.DatabaseSourceProperty, new Binding("Image"));
				Grid.SetRow(image, 0);
				Grid.SetColumn(image, 0);
				// The image spans all three rows in the first column, which is 52 wide: 48 for the
				// image plus a margin of 2 on each side.
				Grid.SetRowSpan(image, 3);

				var nameLabel = new Label
				{
					FontSize = 14,
					FontAttributes = FontAttributes.Bold,
					LineBreakMode = LineBreakMode.TailTruncation,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
				};
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

				var locationLabel = new Label
				{
					FontSize = 12,
					LineBreakMode = LineBreakMode.NoWrap,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
				};
				locationLabel.SetBinding(Label.TextProperty, new Binding("Location"));
				locationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Location", converter: GetConverter("EmptyToVisibilityConverter")));

				var header = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					Spacing = 2,
					VerticalOptions = LayoutOptions.Center,
					Children =
					{
						nameLabel,
						locationLabel,
					}
				};
				Grid.SetRow(header, 0);
				Grid.SetColumn(header, 1);

				var doneSwitch = new Switch
				{
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Center,
					Margin = new Thickness(4,0,4,0)
				};
				doneSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsDone"));
				Grid.SetRow(doneSwitch, 0);
				// The switch shares row 0 with the header and spans columns 1 and 2. Because it is
				// end-aligned, it sits at the right edge while the header text stays centred in
				// column 1.
				Grid.SetColumn(doneSwitch, 1);
				Grid.SetColumnSpan(doneSwitch, 2);

				var descriptionLabel = new Label
				{
					FontSize = 12,
					LineBreakMode = LineBreakMode.WordWrap,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Start,
					Margin = new Thickness(4,8,4,0),
				};
				descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
				descriptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: GetConverter("EmptyToVisibilityConverter")));
				Grid.SetRow(descriptionLabel, 1);
				Grid.SetColumn(descriptionLabel, 1);
				Grid.SetColumnSpan(descriptionLabel, 2);

				var materials = new StackLayout
				{
					Spacing = 0,
					Margin = new Thickness(4,8,4,0),
					VerticalOptions = LayoutOptions.Start,
				};
				materials.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("UpgradeMaterials"));
				materials.SetBinding(VisualElement.IsVisibleProperty, new Binding("UpgradeMaterials", converter: GetConverter("EmptyToVisibilityConverter")));
				BindableLayout.SetItemTemplate(materials, CreateUpgradeMaterialTemplate());
				Grid.SetRow(materials, 2);
				Grid.SetColumn(materials, 1);
				Grid.SetColumnSpan(materials, 2);

				// The first two rows size to their content, and the star row takes whatever height
				// remains.
				var frame = new Frame()
				{
					Content = new Grid
					{
						RowSpacing = 0,
						RowDefinitions = {
							new RowDefinition { Height = GridLength.Auto },
							new RowDefinition { Height = GridLength.Auto },
							new RowDefinition { Height = GridLength.Star } },
						ColumnDefinitions = {
							new ColumnDefinition { Width = 52 },
							new ColumnDefinition { Width = GridLength.Star },
							new ColumnDefinition { Width = 52 } },
						Children =
						{
							image,
							header,
							doneSwitch,
							descriptionLabel,
							materials,
						}
					},
					HorizontalOptions = LayoutOptions.Center,
					Margin = 8,
					Padding = 10,
					CornerRadius = 5,
					WidthRequest = 324
				};
				// A dynamic resource is used so the background follows any later change to the
				// resource value.
				frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "DarkerBackgroundColor");
				return frame;
			});
		}
	}
}
