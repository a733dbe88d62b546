/*
 * Builds the row template for a list of map filter entries. Each row is a three-column grid
 * showing an embedded-resource icon, the entry name and a picker of translated values, all bound
 * to a MapFilterEntry item. The picker's selected index is bound two-way, so choosing a value
 * writes CurrentValueIndex back to the entry.
 */
using System.Net.Http;
using System.Timers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.Forms.Shapes;

using MvvmCross.Forms.Views;
using MvvmCross.Forms.Presenters.Attributes;

using DLToolkit.Forms.Controls;

using AlteTia.Core.Model;
using AlteTia.Resources;
using AlteTia.Core.Services;
using AlteTia.Core.ViewModels;
using AlteTia.Core.Model.Data;

using Mapsui.UI.Forms;
using Mapsui.Geometries;


namespace AlteTia.Core.Pages {
    public partial class MapPage : MvxContentPage<MapViewModel> {

        public DataTemplate LoadDataTemplate() {
            // The factory lambda runs for each row the template creates, so every item gets its
            // own grid and controls instead of sharing instances.
            return new DataTemplate(() => {
                // The first two columns size to their content and the third takes what remains of
                // the 340-unit width, so the picker stretches while the icon and name stay
                // compact.
                Grid grid = new Grid { 
                    ColumnDefinitions = new ColumnDefinitionCollection() {
                        new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) },
                        new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) },
                        new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
                    }, WidthRequest = 340
                };

                Controls.EmbeddedResourceImage icon = new Controls.EmbeddedResourceImage();
                icon.SetBinding(Controls.EmbeddedResourceImage.EmbeddedResourcePathProperty, nameof(MapFilterEntry.Icon));
                grid.Children.Add(icon, 0, 0);

                Label name = new Label() { 
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)), 
                    LineBreakMode = LineBreakMode.TailTruncation, 
                    VerticalOptions = LayoutOptions.Center 
                };
                name.SetBinding(Label.TextProperty, nameof(MapFilterEntry.Name));
                grid.Children.Add(name, 1, 0);

                Controls.AlignedPicker picker = new Controls.AlignedPicker { 
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)), 
                    TextAlignment = TextAlignment.Center, 
                    VerticalOptions = LayoutOptions.Center 
                };
                picker.SetBinding(Picker.ItemsSourceProperty, nameof(MapFilterEntry.TranslatedValues));
                // CurrentValueIndex is a position in the TranslatedValues list bound just above.
                picker.SetBinding(Picker.SelectedIndexProperty, nameof(MapFilterEntry.CurrentValueIndex), BindingMode.TwoWay);
                grid.Children.Add(picker, 2, 0);

                return grid;
            });
        }
    }

}
