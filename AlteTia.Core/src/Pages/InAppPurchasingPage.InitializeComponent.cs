/*
 * Builds the purchase page in code, binding each control to view-model properties by name. Both
 * product lists get their rows from CreateProductTemplate. The named elements are registered in
 * the page's name scope and also kept in fields.
 */
using MvvmCross.Forms.Views;
using AlteTia.Core.Controls;
using AlteTia.Core.Extensions;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages {
    
    
    /// <summary>
    ///Page class for the InAppPurchasingPage page.
    ///</summary>
    public partial class InAppPurchasingPage : MvxContentPage<InAppPurchasingViewModel> {
        
        private Grid ContentGrid;
        /// <summary>
        /// The same checkbox is the CommandParameter of the sponsor label's tap, so
        /// ToggleCheckboxCommand receives the checkbox itself.
        /// </summary>
        private CheckBox SponsorCheckbox;

        /// <summary>
        /// Builds the page in code: a scrolling grid of six auto-height rows, with a dimmed overlay
        /// stacked over it in the same root grid cell.
        /// </summary>
        private void InitializeComponent() {
            var rootGrid = new Grid();
            var scrollView = new ScrollView();
            var contentGrid = new Grid {
                Margin = new Thickness(10.0, 15.0),
                RowSpacing = 15.0,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            var sponsorCheckbox = new CheckBox();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("ContentGrid", contentGrid);
            if (contentGrid.StyleId == null) {
                contentGrid.StyleId = "ContentGrid";
            }
            nameScope.RegisterName("SponsorCheckbox", sponsorCheckbox);
            if (sponsorCheckbox.StyleId == null) {
                sponsorCheckbox.StyleId = "SponsorCheckbox";
            }
            this.ContentGrid = contentGrid;
            this.SponsorCheckbox = sponsorCheckbox;

            Title = TranslateText("InAppPurchasingPage_Title");
            SetDynamicResource(VisualElement.BackgroundColorProperty, "DarkBackgroundColor");

            var restoreButton = new Button {
                Text = TranslateText("InAppPurchasingPage_Button_Restore"),
                Margin = new Thickness(10.0, 5.0)
            };
            Grid.SetRow(restoreButton, 0);
            restoreButton.SetBinding(Button.CommandProperty, "RestoreCommand");
            restoreButton.SetBinding(VisualElement.IsEnabledProperty, "AllowExecution");
            restoreButton.SetBinding(VisualElement.IsVisibleProperty, "ContainsUnlockProducts");
            contentGrid.Children.Add(restoreButton);

            var unlockProductsLabel = new Label {
                Text = TranslateText("InAppPurchasingPage_Label_UnlockProducts"),
                FontSize = 21.0,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(10.0, 0.0)
            };
            Grid.SetRow(unlockProductsLabel, 1);
            unlockProductsLabel.SetBinding(VisualElement.IsVisibleProperty, "ContainsUnlockProducts");
            contentGrid.Children.Add(unlockProductsLabel);

            var unlockProductsStack = new ItemsStack();
            Grid.SetRow(unlockProductsStack, 2);
            unlockProductsStack.SetBinding(ItemsStack.ItemsSourceProperty, "UnlockProducts");
            unlockProductsStack.SetBinding(VisualElement.IsVisibleProperty, "ContainsUnlockProducts");
            unlockProductsStack.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
            unlockProductsStack.Margin = new Thickness(0.0, -15.0, 0.0, 5.0);
            var unlockProductsTemplate = new DataTemplate();
            var unlockProductsTemplateLoader = new UnlockProductsTemplateLoader {
                parentValues = new object[] {
                    unlockProductsTemplate,
                    unlockProductsStack,
                    contentGrid,
                    scrollView,
                    rootGrid,
                    this },
                root = this
            };
            ((IDataTemplate)unlockProductsTemplate).LoadTemplate = unlockProductsTemplateLoader.LoadDataTemplate;
            unlockProductsStack.SetValue(ItemsStack.ItemTemplateProperty, unlockProductsTemplate);
            contentGrid.Children.Add(unlockProductsStack);

            var tipProductsLabel = new Label {
                Text = TranslateText("InAppPurchasingPage_Label_TipProducts"),
                FontSize = 21.0,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(10.0, 0.0)
            };
            Grid.SetRow(tipProductsLabel, 3);
            tipProductsLabel.SetBinding(VisualElement.IsVisibleProperty, "ContainsTipProducts");
            contentGrid.Children.Add(tipProductsLabel);

            var sponsorStack = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = 0.0,
                Margin = new Thickness(0.0, -10.0, 0.0, 5.0)
            };
            Grid.SetRow(sponsorStack, 4);
            sponsorStack.SetBinding(VisualElement.IsVisibleProperty, "ContainsTipProducts");

            var sponsorCheckboxStack = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Spacing = Device.RuntimePlatform == Device.iOS ? -8.0 : 0.0
            };
            sponsorCheckbox.SetBinding(CheckBox.IsCheckedProperty, "ListAsSponsor");
            sponsorCheckbox.VerticalOptions = LayoutOptions.Center;
            sponsorCheckboxStack.Children.Add(sponsorCheckbox);

            var sponsorCheckboxLabel = new Label {
                Text = TranslateText("InAppPurchasingPage_Label_SponsorCheckbox"),
                FontSize = 14.0,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.Center
            };
            var sponsorCheckboxTap = new TapGestureRecognizer {
                CommandParameter = sponsorCheckbox
            };
            sponsorCheckboxTap.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleCheckboxCommand");
            sponsorCheckboxLabel.GestureRecognizers.Add(sponsorCheckboxTap);
            sponsorCheckboxStack.Children.Add(sponsorCheckboxLabel);
            sponsorStack.Children.Add(sponsorCheckboxStack);

            var nameLabel = new Label {
                Text = TranslateText("InAppPurchasingPage_Label_Name"),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(4.0, 4.0, 4.0, 0.0)
            };
            sponsorStack.Children.Add(nameLabel);

            var nameEntry = new Entry();
            nameEntry.SetBinding(Entry.TextProperty, "Name");
            sponsorStack.Children.Add(nameEntry);

            var mailLabel = new Label {
                Text = TranslateText("InAppPurchasingPage_Label_Mail"),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(4.0, 8.0, 4.0, 0.0)
            };
            sponsorStack.Children.Add(mailLabel);

            var mailEntry = new Entry {
                Keyboard = Keyboard.Email
            };
            mailEntry.SetBinding(Entry.TextProperty, "Mail");
            sponsorStack.Children.Add(mailEntry);

            var sponsorFooterLabel = new Label {
                Text = TranslateText("InAppPurchasingPage_Label_SponsorFooter"),
                FontSize = 10.0,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(10.0, 5.0, 10.0, 0.0)
            };
            sponsorStack.Children.Add(sponsorFooterLabel);
            contentGrid.Children.Add(sponsorStack);

            var tipProductsStack = new ItemsStack();
            Grid.SetRow(tipProductsStack, 5);
            tipProductsStack.SetBinding(ItemsStack.ItemsSourceProperty, "TipProducts");
            tipProductsStack.SetBinding(VisualElement.IsVisibleProperty, "ContainsTipProducts");
            tipProductsStack.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
            tipProductsStack.Margin = new Thickness(0.0, -15.0, 0.0, 20.0);
            var tipProductsTemplate = new DataTemplate();
            var tipProductsTemplateLoader = new TipProductsTemplateLoader {
                parentValues = new object[] {
                    tipProductsTemplate,
                    tipProductsStack,
                    contentGrid,
                    scrollView,
                    rootGrid,
                    this },
                root = this
            };
            ((IDataTemplate)tipProductsTemplate).LoadTemplate = tipProductsTemplateLoader.LoadDataTemplate;
            tipProductsStack.SetValue(ItemsStack.ItemTemplateProperty, tipProductsTemplate);
            contentGrid.Children.Add(tipProductsStack);

            scrollView.Content = contentGrid;
            rootGrid.Children.Add(scrollView);

            var infoBackground = new BoxView {
                BackgroundColor = new Color(0.0, 0.0, 0.0, 0.3764705955982208),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            infoBackground.SetBinding(VisualElement.IsVisibleProperty, "ShowInfoBackground");
            rootGrid.Children.Add(infoBackground);

            var infoStack = new StackLayout {
                Spacing = 0.0,
                VerticalOptions = LayoutOptions.Center
            };
            infoStack.SetBinding(VisualElement.IsVisibleProperty, "ShowInfoBackground");

            var loadingIndicator = new ActivityIndicator {
                Color = new Color(1.0, 1.0, 1.0, 1.0),
                Margin = new Thickness(10.0),
                HorizontalOptions = LayoutOptions.Center
            };
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "ShowLoading");
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "ShowLoading");
            infoStack.Children.Add(loadingIndicator);

            var messageLabel = new Label {
                TextColor = new Color(1.0, 1.0, 1.0, 1.0),
                Margin = new Thickness(10.0),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            messageLabel.SetBinding(Label.TextProperty, "Message");
            messageLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowMessage");
            infoStack.Children.Add(messageLabel);
            rootGrid.Children.Add(infoStack);

            Content = rootGrid;
        }

        /// <summary>
        /// Resolves a translation key through TranslateExtension with a null service provider.
        /// </summary>
        private static string TranslateText(string key) {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Loader of the unlock products' rows: the product row of CreateProductTemplate.
        /// </summary>
        private class UnlockProductsTemplateLoader {
            internal object[] parentValues;
            internal InAppPurchasingPage root;

            /// <summary>
            /// The DataTemplate calls this each time ItemsStack.Build calls CreateContent, which
            /// happens once per product row.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateProductTemplate().CreateContent();
        }

        /// <summary>
        /// It inherits the unlock loader unchanged, so tip rows and unlock rows share one row
        /// layout.
        /// </summary>
        private sealed class TipProductsTemplateLoader : UnlockProductsTemplateLoader {
        }
    }
}
