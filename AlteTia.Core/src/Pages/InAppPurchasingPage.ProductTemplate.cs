/*
 * Builds the data template for each product row on the in-app purchasing page. Each row is a grid
 * with an icon, the name above the description, a price, and, in one shared cell, a buy button and
 * an already-purchased label. Most bindings resolve against the product item the row shows. The
 * buy command is the exception: it comes from the page's view model, reached through ContentGrid's
 * BindingContext. Both action controls take their width from one per-platform value, so they
 * occupy the same space.
 */
using System.Collections.Generic;
using MvvmCross.Forms.Views;
using AlteTia.Core.Controls;
using AlteTia.Core.Extensions;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;

namespace AlteTia.Core.Pages
{
    public partial class InAppPurchasingPage : MvxContentPage<InAppPurchasingViewModel>
    {
        /// <summary>
        /// The lambda runs for each row the template creates, so every row gets its own controls,
        /// and bindings without an explicit source bind to that row's item.
        /// </summary>
        private DataTemplate CreateProductTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(10, 20),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnSpacing = 10
                };
                // There are two auto-height rows, the name above the description; the icon spans
                // both of them.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The outer columns fit the icon and the action area, and the star column between
                // them gives all remaining width to the text.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var image = new TintedImage
                {
                    WidthRequest = 48,
                    HeightRequest = 48,
                    VerticalOptions = LayoutOptions.Center
                };
                // The string format turns ShortIdentifier into an image file name: a value of
                // "Pro" becomes "Purchase_Pro.png".
                image.SetBinding(TintedImage.SourceProperty, "ShortIdentifier", stringFormat: "Purchase_{0}.png");
                // The tint is a dynamic resource, so it follows theme changes after the row is
                // built.
                image.SetDynamicResource(TintedImage.ForegroundProperty, "DefaultTextColor");
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 0);
                Grid.SetRowSpan(image, 2);
                grid.Children.Add(image);

                var nameLabel = new Label { FontAttributes = FontAttributes.Bold };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 1);
                grid.Children.Add(nameLabel);

                var descriptionLabel = new Label { FontSize = 12 };
                descriptionLabel.SetBinding(Label.TextProperty, "Description");
                Grid.SetRow(descriptionLabel, 1);
                Grid.SetColumn(descriptionLabel, 1);
                grid.Children.Add(descriptionLabel);

                var priceLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(5, 0)
                };
                priceLabel.SetBinding(Label.TextProperty, "Price");
                Grid.SetRow(priceLabel, 0);
                Grid.SetColumn(priceLabel, 2);
                grid.Children.Add(priceLabel);

                var buyButton = new Button
                {
                    Text = (string)new TranslateExtension { Text = "InAppPurchasingPage_Button_Buy" }.ProvideValue(null),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(5),
                    WidthRequest = CreateActionWidth()
                };
                // The command is not on the item, so this binding uses ContentGrid as its source
                // and walks to its BindingContext. The item's Identifier is bound below as the
                // command parameter.
                buyButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.PurchaseCommand", source: ContentGrid));
                buyButton.SetBinding(Button.CommandParameterProperty, "Identifier");
                // The button and the purchased label share row 1, column 2. Their visibility,
                // bound to NotPurchased and Purchased, decides which one shows.
                buyButton.SetBinding(VisualElement.IsVisibleProperty, "NotPurchased");
                Grid.SetRow(buyButton, 1);
                Grid.SetColumn(buyButton, 2);
                grid.Children.Add(buyButton);

                var purchasedLabel = new Label
                {
                    Text = (string)new TranslateExtension { Text = "InAppPurchasingPage_Label_AlreadyPurchased" }.ProvideValue(null),
                    FontSize = 12,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    WidthRequest = CreateActionWidth()
                };
                purchasedLabel.SetBinding(VisualElement.IsVisibleProperty, "Purchased");
                // A dynamic resource, like the icon tint, so the greyed text colour tracks the
                // current theme.
                purchasedLabel.SetDynamicResource(Label.TextColorProperty, "AlternativeDisabledColor");
                Grid.SetRow(purchasedLabel, 1);
                Grid.SetColumn(purchasedLabel, 2);
                grid.Children.Add(purchasedLabel);

                return grid;
            });
        }

        /// <summary>
        /// Returns the OnPlatform through its implicit conversion to double, which picks the value
        /// for the running platform: 70 on iOS and 100 on Android. Other platforms get the
        /// OnPlatform default, which is not set here.
        /// </summary>
        private static double CreateActionWidth()
        {
            var width = new OnPlatform<double>();
            width.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = 70d });
            width.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = 100d });
            return width;
        }
    }
}
