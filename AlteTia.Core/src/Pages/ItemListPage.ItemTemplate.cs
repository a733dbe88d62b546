/*
 * Builds, in code, the card for one item in the page's list: a Frame around a three-column Grid
 * holding an image, a name-and-value header and a description. Every binding is given only a path,
 * so each resolves against whatever BindingContext the returned card inherits, presumably one item
 * object with Image, Name, Value and Description.
 */
using Xamarin.Forms;
using MvvmCross.Forms.Views;
using AlteTia.Core.Model.Data;
using AlteTia.Core.ViewModels;

namespace AlteTia.Core.Pages
{
	public partial class ItemListPage : MvxContentPage<ItemListViewModel>
	{
		public object LoadDataTemplate()
		{
			var image = new Controls.DatabaseImage
			{
				WidthRequest = 48,
				HeightRequest = 48,
				Margin = new Thickness(2)
			};
			Grid.SetRow(image, 0);
			Grid.SetColumn(image, 0);
			// Spanning all three rows keeps the image beside both the header and the description;
			// the 52-wide first column fits its 48 width plus 2 on each side.
			Grid.SetRowSpan(image, 3);
			image.SetBinding(Controls.DatabaseImage.DatabaseSourceProperty, new Binding("Image"));

			var nameLabel = new Label
			{
				FontSize = 14,
				FontAttributes = FontAttributes.Bold,
				LineBreakMode = LineBreakMode.TailTruncation,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center
			};
			nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

			var valueLabel = new Label
			{
				LineBreakMode = LineBreakMode.NoWrap,
				FontSize = 12,
				VerticalOptions = LayoutOptions.Center
			};
			valueLabel.SetBinding(Label.TextProperty, new Binding("Value"));

			// The icon's source is fixed rather than bound, so every card shows the same icon next
			// to its value.
			var rupeeImage = new Controls.TintedImage
			{
				HeightRequest = 14,
				WidthRequest = 14,
				Margin = new Thickness(0, -2, 0, -2),
				VerticalOptions = LayoutOptions.Center
			};
			rupeeImage.SetValue(Controls.TintedImage.SourceProperty, "Rupee.png");

			var header = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.Center,
				Spacing = 2,
				Children =
				{
					nameLabel,
					new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						HorizontalOptions = LayoutOptions.Center,
						Spacing = 2,
						Children =
						{
							valueLabel,
							rupeeImage
						}
					}
				}
			};
			Grid.SetRow(header, 0);
			Grid.SetColumn(header, 1);

			var descriptionLabel = new Label
			{
				FontSize = 12,
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				Margin = new Thickness(4, 8, 4, 0)
			};
			Grid.SetRow(descriptionLabel, 1);
			Grid.SetColumn(descriptionLabel, 1);
			// Spanning into the empty right column gives the description the full width past the
			// header, which sits alone in column 1 between two 52-wide columns.
			Grid.SetColumnSpan(descriptionLabel, 2);
			descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
			// The converter is looked up from application resources when the card is built, so the
			// key must already exist then.
			descriptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Item.Description), converter: (IValueConverter)Application.Current.Resources["EmptyToVisibilityConverter"]));

			var grid = new Grid
			{
				RowSpacing = 0,
				RowDefinitions =
				{
					new RowDefinition{ Height = GridLength.Auto },
					new RowDefinition{ Height = GridLength.Auto },
					new RowDefinition{ Height = GridLength.Auto }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition{ Width = new GridLength(52) },
					new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
					new ColumnDefinition{ Width = new GridLength(52) }
				},
				Children =
				{
					image,
					header,
					descriptionLabel
				}
			};

			var frame =
				new Frame
				{
					HorizontalOptions = LayoutOptions.Center,
					Margin = new Thickness(8),
					Padding = new Thickness(10),
					WidthRequest = 324,
					CornerRadius = 5,
					Content = grid
				};
			frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "DarkerBackgroundColor");
			return frame;
		}
	}
}
