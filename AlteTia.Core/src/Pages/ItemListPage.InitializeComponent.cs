/*
 * Builds the item list page in code: a search bar, a flow list of item cards, a settings popup
 * overlay and an ad row. Controls are bound to view-model members by name.
 */
using DLToolkit.Forms.Controls;
using FFImageLoading.Forms;
using MvvmCross.Forms.Views;
using Plugin.Segmented.Control;
using AlteTia.Core.Controls;
using AlteTia.Core.Extensions;
using AlteTia.Core.ViewModels;
using AlteTia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    public partial class ItemListPage : MvxContentPage<ItemListViewModel>
    {
        private ItemListPage ContentPage;
        private ExtendedFlowListView DataListView;
        /// <summary>
        /// The frame sits inside the overlay grid. A tap on the overlay and the corner close button
        /// both run HideSettingsCommand.
        /// </summary>
        private Frame SettingsPopupFrame;
        /// <summary>
        /// Its Scrolled event is wired to OnSettingsPopupScrollViewScrolled while the page is
        /// built.
        /// </summary>
        private ScrollView FilterPopupScrollView;
        private CommandGrid SettingsPopupCloseButton;
        private Grid AdMobGrid;
        private AdMobView AdMobView;

        /// <summary>
        /// The settings overlay is added after the list and spans rows 0 and 1, so it draws over
        /// the search bar and list while the ad row stays visible.
        /// </summary>
        private void InitializeComponent()
        {
            ContentPage = this;
            Title = Translate("ItemListPage_Title");
            SetDynamicResource(BackgroundColorProperty, "DarkBackgroundColor");
            IconImageSource = "Items.png";

            var itemTemplateLoader = new ItemTemplateLoader { root = this };
            var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] { itemTemplate, this };
            Resources.Add("ItemTemplate", itemTemplate);

            var embeddedResourceImageStyle = new Style(typeof(EmbeddedResourceImage));
            embeddedResourceImageStyle.Setters.Add(new Setter { Property = EmbeddedResourceImage.DissolutionLibraryTypeProperty, Value = typeof(ResourceAccess) });
            embeddedResourceImageStyle.Setters.Add(new Setter { Property = WidthRequestProperty, Value = 16d });
            embeddedResourceImageStyle.Setters.Add(new Setter { Property = HeightRequestProperty, Value = 16d });
            Resources.Add(embeddedResourceImageStyle);

            var settingsToolbarItem = new ToolbarItem
            {
                Text = Translate("Toolbar_Settings"),
                IconImageSource = "Settings.png",
                Priority = 0
            };
            settingsToolbarItem.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, "ShowSettingsCommand");
            ToolbarItems.Add(settingsToolbarItem);

            var rootGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var searchBar = new SearchBar();
            Grid.SetRow(searchBar, 0);
            searchBar.SetBinding(SearchBar.TextProperty, "Filter");
            searchBar.SetBinding(SearchBar.SearchCommandProperty, "SearchCommand");
            searchBar.SetDynamicResource(BackgroundColorProperty, "DarkerBackgroundColor");
            searchBar.Placeholder = Translate("SearchBar_Placeholder");
            rootGrid.Children.Add(searchBar);

            var dataListView = new ExtendedFlowListView
            {
                FlowColumnExpand = FlowColumnExpand.None,
                FlowColumnMinWidth = 340,
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true
            };
            DataListView = dataListView;
            Grid.SetRow(dataListView, 1);
            dataListView.SetBinding(FlowListView.FlowItemsSourceProperty, "Data");
            dataListView.IsGroupingEnabled = false;
            dataListView.SetDynamicResource(BackgroundColorProperty, "DarkBackgroundColor");
            dataListView.FlowColumnTemplate = itemTemplate;
            rootGrid.Children.Add(dataListView);

            var settingsOverlay = new CommandGrid
            {
                BackgroundColor = Color.FromHex("#AA000000"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(settingsOverlay, 0);
            Grid.SetRowSpan(settingsOverlay, 2);
            settingsOverlay.SetBinding(CommandGrid.CommandProperty, "HideSettingsCommand");
            settingsOverlay.SetBinding(IsVisibleProperty, "ShowSettingsPopup");

            var settingsPopupFrame = new Frame
            {
                WidthRequest = 360,
                Margin = new Thickness(20),
                Padding = new Thickness(0),
                BackgroundColor = FindAppResource<Color>("DarkBackgroundColor"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BorderColor = Color.Transparent
            };
            SettingsPopupFrame = settingsPopupFrame;

            var popupGrid = new Grid();

            var filterPopupScrollView = new ScrollView();
            FilterPopupScrollView = filterPopupScrollView;
            filterPopupScrollView.Scrolled += OnSettingsPopupScrollViewScrolled;

            var settingsStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 4,
                Padding = new Thickness(10)
            };
            CompressedLayout.SetIsHeadless(settingsStack, true);

            var cachedImageStyle = new Style(typeof(CachedImage));
            cachedImageStyle.Setters.Add(new Setter { Property = WidthRequestProperty, Value = 20d });
            cachedImageStyle.Setters.Add(new Setter { Property = HeightRequestProperty, Value = 20d });
            cachedImageStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, -2) });
            cachedImageStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            settingsStack.Resources.Add(cachedImageStyle);

            var databaseImageStyle = new Style(typeof(DatabaseImage));
            databaseImageStyle.Setters.Add(new Setter { Property = WidthRequestProperty, Value = 20d });
            databaseImageStyle.Setters.Add(new Setter { Property = HeightRequestProperty, Value = 20d });
            databaseImageStyle.Setters.Add(new Setter { Property = DatabaseImage.ForcedImageHeightProperty, Value = 20d });
            databaseImageStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, -2) });
            databaseImageStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            settingsStack.Resources.Add(databaseImageStyle);

            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12d });
            labelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            settingsStack.Resources.Add(labelStyle);

            var segmentedControlStyle = new Style(typeof(SegmentedControl));
            segmentedControlStyle.Setters.Add(new Setter { Property = SegmentedControl.FontSizeProperty, Value = 14d });
            segmentedControlStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            settingsStack.Resources.Add(segmentedControlStyle);

            var pickerStyle = new Style(typeof(Picker));
            pickerStyle.Setters.Add(new Setter { Property = Picker.FontSizeProperty, Value = 14d });
            pickerStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            settingsStack.Resources.Add(pickerStyle);

            var switchStyle = new Style(typeof(Switch));
            switchStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            settingsStack.Resources.Add(switchStyle);

            var titleLabel = new Label { Text = Translate("Popup_Settings_Title") };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "LightTextColor");
            titleLabel.HorizontalOptions = LayoutOptions.Center;
            titleLabel.Margin = new Thickness(10, 5, 10, 0);
            titleLabel.FontSize = 18;
            titleLabel.FontAttributes = FontAttributes.Bold;
            titleLabel.LineBreakMode = LineBreakMode.TailTruncation;
            settingsStack.Children.Add(titleLabel);

            var titleSeparator = new BoxView();
            titleSeparator.SetDynamicResource(BackgroundColorProperty, "LightTextColor");
            titleSeparator.HeightRequest = 1;
            titleSeparator.Margin = new Thickness(60, 0);
            settingsStack.Children.Add(titleSeparator);

            var generalLabel = new Label { Text = Translate("Popup_Settings_General") };
            generalLabel.SetDynamicResource(Label.TextColorProperty, "LightTextColor");
            generalLabel.FontAttributes = FontAttributes.Bold;
            generalLabel.Margin = new Thickness(0, 16, 0, 0);
            settingsStack.Children.Add(generalLabel);

            var generalSeparator = new BoxView();
            generalSeparator.SetDynamicResource(BackgroundColorProperty, "LightTextColor");
            generalSeparator.HeightRequest = 1;
            generalSeparator.Margin = new Thickness(0, 0, 0, 4);
            settingsStack.Children.Add(generalSeparator);

            var sortOrderGrid = new Grid
            {
                WidthRequest = 340,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            CompressedLayout.SetIsHeadless(sortOrderGrid, true);

            var sortOrderImage = new EmbeddedResourceImage { ResolveImageType = true };
            sortOrderImage.SetValue(EmbeddedResourceImage.EmbeddedResourcePathProperty, "sort_order");
            sortOrderGrid.Children.Add(sortOrderImage, 0, 0);

            var sortOrderLabel = new Label
            {
                Text = Translate("FilterEntry_Settings_SortOrder"),
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.Center
            };
            sortOrderGrid.Children.Add(sortOrderLabel, 1, 0);

            var sortOrderControl = new SegmentedControl();
            sortOrderControl.SetBinding(SegmentedControl.SelectedSegmentProperty, "SortOrderIndex", BindingMode.TwoWay);
            sortOrderControl.VerticalOptions = LayoutOptions.Center;
            sortOrderControl.Children.Add(new SegmentedControlOption { Text = Translate("FilterEntry_Settings_SortOrder_Ascending") });
            sortOrderControl.Children.Add(new SegmentedControlOption { Text = Translate("FilterEntry_Settings_SortOrder_Descending") });
            sortOrderGrid.Children.Add(sortOrderControl, 2, 0);

            settingsStack.Children.Add(sortOrderGrid);

            var buttonGrid = new Grid
            {
                Margin = new Thickness(0, 20, 0, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var resetButton = new Button { Text = Translate("Popup_Settings_Button_Reset") };
            resetButton.SetBinding(Button.CommandProperty, "ResetSettingsCommand");
            resetButton.HeightRequest = 40;
            resetButton.Padding = new Thickness(8);
            resetButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            resetButton.BackgroundColor = FindAppResource<Color>("DarkerBackgroundColor");
            buttonGrid.Children.Add(resetButton, 0, 0);

            var closeButton = new Button { Text = Translate("Popup_Settings_Button_Close") };
            closeButton.SetBinding(Button.CommandProperty, "HideSettingsCommand");
            closeButton.HeightRequest = 40;
            closeButton.Padding = new Thickness(8);
            closeButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            closeButton.BackgroundColor = FindAppResource<Color>("DarkerBackgroundColor");
            buttonGrid.Children.Add(closeButton, 1, 0);

            settingsStack.Children.Add(buttonGrid);

            filterPopupScrollView.Content = settingsStack;
            popupGrid.Children.Add(filterPopupScrollView);

            var settingsPopupCloseButton = new CommandGrid
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(8)
            };
            SettingsPopupCloseButton = settingsPopupCloseButton;
            settingsPopupCloseButton.SetBinding(CommandGrid.CommandProperty, "HideSettingsCommand");

            var closeImage = new TintedImage();
            closeImage.SetValue(TintedImage.SourceProperty, "Close.png");
            closeImage.SetDynamicResource(TintedImage.ForegroundProperty, "DefaultTextColor");
            closeImage.WidthRequest = 24;
            closeImage.HeightRequest = 24;
            settingsPopupCloseButton.Children.Add(closeImage);

            popupGrid.Children.Add(settingsPopupCloseButton);

            settingsPopupFrame.Content = popupGrid;
            settingsOverlay.Children.Add(settingsPopupFrame);
            rootGrid.Children.Add(settingsOverlay);

            var adMobGrid = new Grid();
            AdMobGrid = adMobGrid;
            Grid.SetRow(adMobGrid, 2);
            adMobGrid.SetDynamicResource(BackgroundColorProperty, "DarkerBackgroundColor");
            adMobGrid.VerticalOptions = LayoutOptions.FillAndExpand;
            adMobGrid.HorizontalOptions = LayoutOptions.FillAndExpand;

            var adMobView = new AdMobView();
            AdMobView = adMobView;

            var loadingLabel = new Label();
            loadingLabel.SetBinding(Label.TextProperty, new Binding("LoadingMessage", source: adMobView));
            loadingLabel.SetBinding(View.MarginProperty, new Binding("Margin", source: adMobView));
            loadingLabel.SetBinding(HeightRequestProperty, new Binding("HeightRequest", source: adMobView));
            loadingLabel.VerticalTextAlignment = TextAlignment.Center;
            loadingLabel.HorizontalTextAlignment = TextAlignment.Center;
            loadingLabel.LineBreakMode = LineBreakMode.WordWrap;
            loadingLabel.MaxLines = 2;
            loadingLabel.FontSize = 12;
            loadingLabel.FontAttributes = FontAttributes.Bold;
            loadingLabel.Padding = new Thickness(10);
            adMobGrid.Children.Add(loadingLabel);

            adMobView.HorizontalOptions = LayoutOptions.FillAndExpand;
            adMobGrid.Children.Add(adMobView);

            rootGrid.Children.Add(adMobGrid);

            Content = rootGrid;
        }

        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static T FindAppResource<T>(string key)
        {
            // Read once, so later theme changes don't apply, unlike SetDynamicResource.
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Loader of the item template: the card of <see cref="LoadDataTemplate"/>.
        /// </summary>
        private sealed class ItemTemplateLoader
        {
            internal ItemListPage root;
            internal object[] parentValues;

            /// <summary>
            /// The DataTemplate built in InitializeComponent invokes this. That template is also
            /// stored in the page resources as ItemTemplate and used as the flow column template.
            /// </summary>
            internal object LoadDataTemplate() => root.LoadDataTemplate();
        }
    }

}
