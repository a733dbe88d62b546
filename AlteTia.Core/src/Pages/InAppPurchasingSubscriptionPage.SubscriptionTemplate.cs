/*
 * Builds the visual tree for one subscription plan in the page's plan list and returns a new grid
 * each time it is called. The grid lays out an icon, name, header, features, a nested list of the
 * plan's products, a description, a subscribe button or an already-purchased label, and a
 * terms/privacy info label. Most text comes from bindings on the plan item, while commands bind to
 * the page's view model. The nested product list gets its own template loader, which is handed
 * this grid through a shared array of ancestor objects.
 */
namespace AlteTia.Core.Pages {
    using MvvmCross.Forms.Views;
    using AlteTia.Core.Controls;
    using AlteTia.Core.Extensions;
    using AlteTia.Core.ViewModels;
    using System;
    using Xamarin.Forms;
    
    
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\InAppPurchasingSubscriptionPage.xaml")]
    public partial class InAppPurchasingSubscriptionPage : MvxContentPage<InAppPurchasingSubscriptionViewModel> {
        
        private sealed partial class SubscriptionTemplate {
            
            /// <summary>
            /// Ancestor objects supplied by whoever creates this loader; they are copied behind the
            /// three entries added for the nested product template.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// The page that owns this template; it is the binding source for the view-model
            /// commands and is passed on to the product loader.
            /// </summary>
            internal InAppPurchasingSubscriptionPage root;

            /// <summary>
            /// Loader of a plan's product rows: the row of CreateSelectableProductTemplate, grouped by the plan's row grid.
            /// </summary>
            private sealed class ProductTemplate {
                /// <summary>
                /// Filled by SubscriptionTemplate.LoadDataTemplate: index 0 is the product
                /// DataTemplate, index 1 the product list, index 2 the plan grid, and the outer
                /// ancestors follow from index 3.
                /// </summary>
                internal object[] parentValues;
                internal InAppPurchasingSubscriptionPage root;

                /// <summary>
                /// Index 2 must hold a Grid; any other object there makes the cast throw
                /// InvalidCastException.
                /// </summary>
                internal object LoadDataTemplate() => root.CreateSelectableProductTemplate((Grid)parentValues[2]).CreateContent();
            }

            /// <summary>
            /// Creates the controls and sets their layout and bindings against the plan item in the
            /// BindingContext, then returns the grid as the template's content.
            /// </summary>
            internal object LoadDataTemplate() {
                // Resolves a translation key once, through TranslateExtension with no service
                // provider, so the result is set as fixed text rather than as a binding.
                string Translate(string key) {
                    return (string)((global::Xamarin.Forms.Xaml.IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
                }

                var grid = new Grid();
                // A new Grid has no StyleId here, so "EntryGrid" is assigned unless something has
                // already set one.
                if (grid.StyleId == null) {
                    grid.StyleId = "EntryGrid";
                }
                grid.Padding = new Thickness(10, 32, 10, 46);
                grid.ColumnSpacing = 10;
                grid.HorizontalOptions = LayoutOptions.FillAndExpand;
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "DarkBackgroundColor");
                // Eight auto-height rows, each sized to its content.
                for (int row = 0; row < 8; row++) {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                // Column 0 fits the icon; column 1 takes all remaining width for the text, list
                // and button.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var icon = new TintedImage();
                Grid.SetRow(icon, 0);
                // Spanning rows 0 to 2 keeps the icon beside the name, header and features labels.
                Grid.SetRowSpan(icon, 3);
                Grid.SetColumn(icon, 0);
                icon.SetDynamicResource(TintedImage.ForegroundProperty, "DefaultTextColor");
                icon.HeightRequest = 48;
                // The identifier is formatted into a file name; for example a ShortIdentifier of
                // "pro" yields "Purchase_pro.png".
                icon.SetBinding(TintedImage.SourceProperty, new Binding("ShortIdentifier", stringFormat: "Purchase_{0}.png"));
                icon.VerticalOptions = LayoutOptions.Start;
                icon.WidthRequest = 48;
                icon.Margin = new Thickness(0, 4);
                grid.Children.Add(icon);

                var nameLabel = new Label();
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 1);
                nameLabel.FontAttributes = FontAttributes.Bold;
                nameLabel.FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                grid.Children.Add(nameLabel);

                var headerLabel = new Label();
                Grid.SetRow(headerLabel, 1);
                Grid.SetColumn(headerLabel, 1);
                headerLabel.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
                headerLabel.SetBinding(Label.TextProperty, new Binding("Header"));
                headerLabel.LineBreakMode = LineBreakMode.WordWrap;
                grid.Children.Add(headerLabel);

                var featuresLabel = new Label();
                Grid.SetRow(featuresLabel, 2);
                Grid.SetColumn(featuresLabel, 1);
                featuresLabel.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
                featuresLabel.SetBinding(Label.TextProperty, new Binding("Features"));
                grid.Children.Add(featuresLabel);

                var productsList = new ItemsStack();
                Grid.SetRow(productsList, 3);
                Grid.SetColumn(productsList, 1);
                productsList.SetBinding(ItemsStack.ItemsSourceProperty, new Binding("Products"));
                productsList.SetValue(StackLayout.SpacingProperty, 0d);
                var productTemplateLoader = new ProductTemplate();
                var productTemplate = new DataTemplate(productTemplateLoader.LoadDataTemplate);
                // Three slots are reserved in front of the ancestors; with 2 parent values the
                // array has 5 entries, and the parent values sit at indices 3 and 4.
                var templateParents = new object[parentValues.Length + 3];
                Array.Copy(parentValues, 0, templateParents, 3, parentValues.Length);
                templateParents[0] = productTemplate;
                templateParents[1] = productsList;
                templateParents[2] = grid;
                // The loader's fields are set before the template is assigned to the list, so they
                // are in place before any product row is created through it.
                productTemplateLoader.parentValues = templateParents;
                productTemplateLoader.root = root;
                productsList.SetValue(ItemsStack.ItemTemplateProperty, productTemplate);
                grid.Children.Add(productsList);

                var descriptionLabel = new Label();
                Grid.SetRow(descriptionLabel, 4);
                Grid.SetColumn(descriptionLabel, 1);
                descriptionLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                descriptionLabel.LineBreakMode = LineBreakMode.WordWrap;
                grid.Children.Add(descriptionLabel);

                var subscribeButton = new Button();
                Grid.SetRow(subscribeButton, 5);
                Grid.SetColumn(subscribeButton, 1);
                subscribeButton.Margin = new Thickness(10, 5);
                // The grid's BindingContext is the plan item, so the command binds with the page
                // as source to reach the view model.
                subscribeButton.SetBinding(Button.CommandProperty, new Binding("ViewModel.SubscribeCommand", source: root));
                // The "." path passes the whole plan item to SubscribeCommand as its parameter.
                subscribeButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                // The button and the purchased label share row 5, and the NotPurchased and
                // Purchased flags decide which of the two is shown.
                subscribeButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("NotPurchased"));
                subscribeButton.Text = Translate("InAppPurchasingPage_Button_Subscribe");
                subscribeButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
                subscribeButton.VerticalOptions = LayoutOptions.Center;
                subscribeButton.WidthRequest = 420;
                grid.Children.Add(subscribeButton);

                var purchasedLabel = new Label();
                Grid.SetRow(purchasedLabel, 5);
                Grid.SetColumn(purchasedLabel, 1);
                purchasedLabel.Margin = new Thickness(5);
                purchasedLabel.HeightRequest = 52;
                purchasedLabel.HorizontalOptions = LayoutOptions.Center;
                purchasedLabel.HorizontalTextAlignment = TextAlignment.Center;
                purchasedLabel.VerticalTextAlignment = TextAlignment.Center;
                purchasedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Purchased"));
                purchasedLabel.LineBreakMode = LineBreakMode.WordWrap;
                purchasedLabel.Text = Translate("InAppPurchasingPage_Label_AlreadyPurchased");
                purchasedLabel.SetDynamicResource(Label.TextColorProperty, "AlternativeDisabledColor");
                grid.Children.Add(purchasedLabel);

                var infoLabel = new Label();
                Grid.SetRow(infoLabel, 6);
                Grid.SetColumn(infoLabel, 1);
                infoLabel.Text = Translate("InAppPurchasingPage_Label_TermsOfService_PrivacyPolicy_Info");
                infoLabel.SetDynamicResource(Label.TextColorProperty, "LightTextColor");
                infoLabel.FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label));
                infoLabel.FontAttributes = FontAttributes.Bold;
                infoLabel.HorizontalTextAlignment = TextAlignment.Center;
                infoLabel.Margin = new Thickness(5);
                infoLabel.Padding = new Thickness(5);
                infoLabel.LineBreakMode = LineBreakMode.WordWrap;
                var infoTap = new TapGestureRecognizer();
                // As with the subscribe button, the tap command binds with the page as its source
                // rather than the plan item.
                infoTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.ShowInfoCommand", source: root));
                infoLabel.GestureRecognizers.Add(infoTap);
                grid.Children.Add(infoLabel);

                // Nothing is cached, so every plan item gets its own grid and its own product
                // template loader.
                return grid;
            }
        }
    }
}
