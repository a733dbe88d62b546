/*
 * Builds the row template for map filter entries: a 340-wide grid holding an icon, a truncating
 * name label and a segmented control. Each control binds to a property of the row's
 * MapFilterEntry. The control's selected segment is bound both ways to CurrentValueIndex, so a tap
 * writes the chosen index back to the entry.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Plugin.Segmented.Control;
using AlteTia.Core.Controls;
using AlteTia.Core.Model.Data;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Point = Mapsui.Geometries.Point;

namespace AlteTia.Core.Pages
{
	public partial class MapPage : MvxContentPage<MapViewModel>
	{
		#region Fields

		private static readonly object ButtonToggleLock = new object();

		#endregion

		#region Templates

		private static DataTemplate CreateMapFilterEntryTemplate()
		{
			// The factory runs once per rendered item, so each row gets its own controls bound to
			// that item.
			return new DataTemplate(() =>
			{
				var grid = new Grid { WidthRequest = 340d };
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				// The first two columns size to their content, and the star column gives the
				// segmented control whatever width remains.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var icon = new EmbeddedResourceImage();
				Grid.SetColumn(icon, 0);
				icon.SetBinding(EmbeddedResourceImage.EmbeddedResourcePathProperty, nameof(MapFilterEntry.Icon));
				grid.Children.Add(icon);

				var nameLabel = new Label
				{
					FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetColumn(nameLabel, 1);
				nameLabel.SetBinding(Label.TextProperty, nameof(MapFilterEntry.Name));
				grid.Children.Add(nameLabel);

				var valueControl = new SegmentedControl
				{
					VerticalOptions = LayoutOptions.Center
				};
				valueControl.SetValue(SegmentedControl.FontSizeProperty,
					Device.GetNamedSize(NamedSize.Small, typeof(SegmentedControl)));
				Grid.SetColumn(valueControl, 2);
				valueControl.SetBinding(SegmentedControl.ItemsSourceProperty, nameof(MapFilterEntry.TranslatedValues));
				// TwoWay lets a tap update CurrentValueIndex, and lets a change to the index in
				// code move the selection.
				valueControl.SetBinding(SegmentedControl.SelectedSegmentProperty, nameof(MapFilterEntry.CurrentValueIndex),
					BindingMode.TwoWay);
				grid.Children.Add(valueControl);

				return grid;
			});
		}

		#endregion
	}
}
