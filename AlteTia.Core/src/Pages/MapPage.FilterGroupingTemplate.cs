/*
 * Builds the data template for a grouped map filter in code: a header row with a bold title and a
 * switch, above a wrapping list of filter entries. Each entry's template is chosen by a selector
 * whose three templates are looked up by key.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using AlteTia.Core.Controls;
using AlteTia.Core.Templates;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace AlteTia.Core.Pages
{
	public partial class MapPage : MvxContentPage<MapViewModel>
	{
		private DataTemplate CreateMapFilterGroupingTemplate()
		{
			return new DataTemplate(() =>
			{
				var layout = new StackLayout { Orientation = StackOrientation.Vertical };

				var header = new SettingsGrid
				{
					WidthRequest = 340d,
					HorizontalOptions = LayoutOptions.Start
				};
				// When ShowTitle is false the whole header is hidden, but the entries stay
				// visible.
				header.SetBinding(VisualElement.IsVisibleProperty, "ShowTitle");

				var title = new Label
				{
					FontAttributes = FontAttributes.Bold,
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetColumn(title, 0);
				// The title spans columns 0 and 1, which leaves column 2 for the switch.
				Grid.SetColumnSpan(title, 2);
				title.SetBinding(Label.TextProperty, "Title");
				header.Children.Add(title);

				var toggle = new Switch();
				Grid.SetColumn(toggle, 2);
				toggle.SetBinding(Switch.IsToggledProperty, "CurrentValue");
				// The switch shows only when AllBooleanValues is true.
				toggle.SetBinding(VisualElement.IsVisibleProperty, "AllBooleanValues");
				header.Children.Add(toggle);

				layout.Children.Add(header);

				var entries = new ItemsWrap();
				entries.SetBinding(ItemsWrap.ItemsSourceProperty, "Entries");
				entries.SetValue(WrapLayout.ColumnSpacingProperty, 20d);

				var selector = new MapFilterEntryDataTemplateSelector
				{
					SpecialDataTemplate = FindDataTemplate("SpecialMapFilterEntryDataTemplate"),
					RegionFilterDataTemplate = FindDataTemplate("RegionMapFilterEntryDataTemplate"),
					DefaultDataTemplate = FindDataTemplate("DefaultMapFilterEntryDataTemplate")
				};
				entries.SetValue(ItemsWrap.ItemTemplateProperty, selector);

				layout.Children.Add(entries);
				return layout;
			});
		}

		/// <summary>
		/// Page resources win over application resources for the same key. A key found in neither
		/// returns null.
		/// </summary>
		private DataTemplate FindDataTemplate(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				// The cast throws if the resource under this key is not a DataTemplate.
				return (DataTemplate)value;
			}

			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return (DataTemplate)value;
			}

			return null;
		}
	}
}
