/*
 * Builds a Xamarin.Forms row template that places a category label beside a switch. Both bind to
 * paths on each row's binding context, so the switch reads and writes that item's Value.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    public partial class EquipmentMainPage : MvxContentPage<EquipmentMainViewModel>
    {
        private static DataTemplate CreateToggleItemTemplate()
        {
            // The factory runs once per realised item, so each row gets its own grid, label and
            // switch instead of sharing one set of controls.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // A headless grid is left out of the native view tree to flatten layout, which
                // works here because the grid sets no colour or other visual property.
                CompressedLayout.SetIsHeadless(grid, true);
                // The star column gives the label all the width left over after the auto column
                // fits the switch.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var categoryLabel = new Label { VerticalOptions = LayoutOptions.Center };
                Grid.SetColumn(categoryLabel, 0);
                categoryLabel.SetBinding(Label.TextProperty, "Header.Category");
                grid.Children.Add(categoryLabel);

                var valueSwitch = new Switch { VerticalOptions = LayoutOptions.Center };
                Grid.SetColumn(valueSwitch, 1);
                // IsToggled binds two-way by default, so flipping the switch writes back to Value.
                valueSwitch.SetBinding(Switch.IsToggledProperty, "Value");
                grid.Children.Add(valueSwitch);

                return grid;
            });
        }
    }
}
