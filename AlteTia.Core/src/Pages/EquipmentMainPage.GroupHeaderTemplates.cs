/*
 * Builds the equipment list's group-header cells in two variants, a 42-unit-high header and a
 * compact one with no fixed height, each showing the group's category in bold over a themed
 * background.
 */
using MvvmCross.Forms.Views;
using AlteTia.Core.Effects;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;

namespace AlteTia.Core.Pages
{
    public partial class EquipmentMainPage : MvxContentPage<EquipmentMainViewModel>
    {
        private static DataTemplate CreateGroupHeaderTemplate()
        {
            // The list calls this factory for each header cell it creates, so every header gets
            // its own label and grid instead of sharing one.
            return new DataTemplate(() =>
            {
                var categoryLabel = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
                // The path is resolved against each header's binding context, so the group object
                // must expose a Key with a Category property.
                categoryLabel.SetBinding(Label.TextProperty, "Key.Category");
                categoryLabel.Effects.Add(new ShadowEffect { Radius = 3, DistanceX = 0, DistanceY = 0 });

                var headerGrid = new Grid { Margin = new Thickness(0), Padding = new Thickness(10, 0), HeightRequest = 42 };
                // A dynamic resource lets the background follow later changes to the
                // DarkerBackgroundColor resource.
                headerGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "DarkerBackgroundColor");
                headerGrid.Children.Add(categoryLabel);

                return new ViewCell { View = headerGrid };
            });
        }

        private static DataTemplate CreateCompactGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var categoryLabel = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
                categoryLabel.SetBinding(Label.TextProperty, "Key.Category");
                categoryLabel.Effects.Add(new ShadowEffect { Radius = 3, DistanceX = 0, DistanceY = 0 });

                // Same cell as the standard header except no HeightRequest, so the content and the
                // list decide the row height.
                var headerGrid = new Grid { Margin = new Thickness(0), Padding = new Thickness(10, 0) };
                headerGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "DarkerBackgroundColor");
                headerGrid.Children.Add(categoryLabel);

                return new ViewCell { View = headerGrid };
            });
        }
    }
}
