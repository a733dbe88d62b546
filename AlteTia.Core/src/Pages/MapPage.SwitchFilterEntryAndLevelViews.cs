/*
 * Builds, in code, the item views for the map page's filter list and level list, binding each
 * control by property name to whatever item becomes its binding context. Filter rows are grids
 * with an icon, a name and a switch in columns 0 to 2; level views are tinted images whose colour
 * comes from a converter looked up first in page and then application resources.
 */
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using global::Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Controls;
using AlteTia.Core.Extensions;
using AlteTia.Core.Model.Data;
using AlteTia.Core.ViewModels;

namespace AlteTia.Core.Pages
{
    public partial class MapPage : MvxContentPage<MapViewModel>
    {
        private View CreateMapFilterEntryView()
        {
            var grid = new SettingsGrid
            {
                WidthRequest = 340d
            };

            var icon = new EmbeddedResourceImage();
            Grid.SetColumn(icon, 0);
            icon.SetBinding(EmbeddedResourceImage.EmbeddedResourcePathProperty, nameof(MapFilterEntry.Icon));
            grid.Children.Add(icon);

            var name = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(name, 1);
            name.SetBinding(Label.TextProperty, nameof(MapFilterEntry.Name));
            grid.Children.Add(name);

            var toggle = new Switch
            {
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(toggle, 2);
            toggle.SetBinding(Switch.IsToggledProperty, nameof(MapFilterEntry.CurrentValue));
            // Toggled fires whenever IsToggled changes, including when the binding pushes
            // CurrentValue, so the handler also runs as rows are bound.
            toggle.Toggled += OnMapSettingsSwitchChanged;
            grid.Children.Add(toggle);

            return grid;
        }

        private View CreateMapLevelView()
        {
            var image = new TintedImage();
            image.SetBinding(TintedImage.SourceProperty, nameof(MapLevel.Source));

            // If neither dictionary holds this key, the converter is null and the binding passes
            // Selected through unconverted.
            var converter = FindResource("MapLevelColorConverter") as IValueConverter;
            image.SetBinding(TintedImage.ForegroundProperty, new Binding(nameof(MapLevel.Selected), converter: converter));

            return image;
        }

        /// <summary>
        /// Page resources take precedence over application resources; returns null when no non-null
        /// dictionary contains the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
