/*
 * Builds, in code, the row template for the product list on the in-app purchase page. The
 * constructor loads the page's XAML, and LoadDataTemplate returns a DataTemplate whose factory
 * builds a fresh two-row, three-column grid for each product. The grid binds to the product's
 * fields. The buy command instead comes from the page's view model, reached through ContentGrid. A
 * buy button and an "already purchased" label share one cell, and the item's NotPurchased and
 * Purchased values decide which one shows.
 */
using MvvmCross.Forms.Presenters.Attributes;

using AlteTia.Core.ViewModels;
using AlteTia.Core.Model.Data;

using Xamarin.Forms;
using Xamarin.Forms.Markup;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class InAppPurchasingPage : MvvmCross.Forms.Views.MvxContentPage<InAppPurchasingViewModel>
    {
        public InAppPurchasingPage()
        {
            // This runs first so that named elements such as ContentGrid are set before any
            // template row refers to them.
            InitializeComponent();
        }

        #region " DataTemplate "

        /// <summary>
        /// The factory lambda runs once per displayed item. Each row therefore gets its own
        /// controls, with the item as BindingContext, so plain binding paths resolve against the
        /// product.
        /// </summary>
        public DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // Column 0 sizes to the icon, column 1 takes all remaining width for name and
                // description, and column 2 sizes to the price and buy controls.
                Grid contentView = new Grid()
                {
                    ColumnSpacing = 10d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(10d, 20d),
                    RowDefinitions = {
                        new RowDefinition(){ Height = GridLength.Auto },
                        new RowDefinition(){ Height = GridLength.Auto }
                    },
                    ColumnDefinitions = {
                        new ColumnDefinition(){ Width = GridLength.Auto },
                        new ColumnDefinition(){ Width = new GridLength(1d, GridUnitType.Star) },
                        new ColumnDefinition(){ Width = GridLength.Auto }
                    }
                };

                // The icon spans both rows. Its file name comes from stringFormat, so a
                // ShortIdentifier of "pro" gives "Purchase_pro.png". The tint comes from a
                // DynamicResource, so it follows later changes to DefaultTextColor.
                contentView.Children.Add(new Controls.TintedImage
                {
                    HeightRequest = 48d,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 48d
                }
                .Row(0).Column(0).RowSpan(2)
                .Bind(Controls.TintedImage.SourceProperty, "ShortIdentifier", stringFormat: "Purchase_{0}.png")
                .DynamicResource(Controls.TintedImage.ForegroundProperty, "DefaultTextColor"));

                contentView.Children.Add(new Label
                {
                    FontAttributes = FontAttributes.Bold
                }
                .Row(0).Column(1)
                .Bind(Label.TextProperty, "Name"));

                contentView.Children.Add(new Label
                {
                    FontSize = 12d
                }
                .Row(1).Column(1)
                .Bind(Label.TextProperty, "Description"));

                contentView.Children.Add(new Label()
                {
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(5d, 0d)
                }
                .Row(0).Column(2)
                .Bind(Label.TextProperty, "Price"));

                // The caption is translated once, when the row is built. The command binds against
                // ContentGrid rather than the item, so it resolves to the view model's
                // PurchaseCommand, and the item's Identifier is passed as its parameter.
                contentView.Children.Add(new Button()
                {
                    Text = (string)((IMarkupExtension)new Extensions.TranslateExtension { Text = "InAppPurchasingPage_Button_Buy" }).ProvideValue(null),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(5d),
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = new OnPlatform<double>()
                    {
                        Platforms = { new On() { Platform = new[] { Device.iOS }, Value = 70d }, new On() { Platform = new[] { Device.Android }, Value = 100d } }
                    }
                }
                .Row(1).Column(2)
                .Bind(Button.CommandProperty, "BindingContext.PurchaseCommand", source: ContentGrid)
                .Bind(Button.CommandParameterProperty, "Identifier")
                .Bind(VisualElement.IsVisibleProperty, "NotPurchased"));

                // This label sits in the same cell as the buy button. The button shows on
                // NotPurchased and the label on Purchased, so only opposite values give a single
                // visible control.
                contentView.Children.Add(new Label()
                {
                    FontSize = 12d,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Text = (string)((IMarkupExtension)new Extensions.TranslateExtension { Text = "InAppPurchasingPage_Label_AlreadyPurchased" }).ProvideValue(null),
                    WidthRequest = new OnPlatform<double>()
                    {
                        Platforms = { new On() { Platform = new[] { Device.iOS }, Value = 70d }, new On() { Platform = new[] { Device.Android }, Value = 100d } }
                    }
                }
                .Row(1).Column(2)
                .Bind(Label.IsVisibleProperty, "Purchased")
                .DynamicResource(Label.TextColorProperty, "AlternativeDisabledColor"));

                // The grid is the root view of each generated row.
                return contentView;
            });
        }

        #endregion
    }
}
