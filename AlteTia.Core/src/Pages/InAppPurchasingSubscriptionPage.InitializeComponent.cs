/*
 * Builds the in-app subscription page's view tree in code and wires its bindings to the view model
 * by property name. A root grid holds two layers. The first is a scrolling grid with a restore
 * button, a separator, a templated list of subscriptions and a manage-subscriptions button. The
 * second is a dimmed overlay with a terms popup, which starts hidden. Four elements are registered
 * by name in the page's name scope and also kept in fields. Both the background tap and the cancel
 * button run HideInfoCommand; nothing here makes the overlay visible.
 */
using AlteTia.Core.Controls;
using AlteTia.Core.Extensions;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
	public partial class InAppPurchasingSubscriptionPage : global::MvvmCross.Forms.Views.MvxContentPage<InAppPurchasingSubscriptionViewModel>
	{
		private InAppPurchasingSubscriptionPage ContentPage;
		private Grid ContentGrid;
		private Grid SubscriptionTermsBackground;
		private StackLayout SubscriptionTermsPopup;

		[global::System.CodeDom.Compiler.GeneratedCode ("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		void InitializeComponent ()
		{
			// Builds a TranslateExtension for the key and calls ProvideValue with no service
			// provider, then casts the result to string; all page and button texts go through
			// this.
			string Translate (string key) => (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue (null);

			var rootGrid = new Grid ();
			var contentScroll = new ScrollView ();
			var contentGrid = new Grid ();
			var restoreButton = new Button ();
			var separator = new BoxView ();
			var subscriptionList = new ItemsStack ();
			var subscriptionTemplate = new DataTemplate ();
			var manageSubscriptionsButton = new Button ();
			var termsBackground = new Grid ();
			var hideInfoTap = new TapGestureRecognizer ();
			var termsScroll = new ScrollView ();
			var termsPopup = new StackLayout ();
			var termsFrame = new Frame ();
			var termsLabel = new Label ();
			var termsOfServiceButton = new Button ();
			var privacyPolicyButton = new Button ();
			var cancelButton = new Button ();

			// Reuses the page's existing name scope when one is attached, otherwise creates one
			// and attaches it, so the names below are resolvable through the page.
			var nameScope = NameScope.GetNameScope (this) ?? new NameScope ();
			NameScope.SetNameScope (this, nameScope);
			nameScope.RegisterName ("ContentPage", this);
			// StyleId is only filled in when unset, so a value assigned earlier is kept.
			if (StyleId == null)
				StyleId = "ContentPage";
			nameScope.RegisterName ("ContentGrid", contentGrid);
			if (contentGrid.StyleId == null)
				contentGrid.StyleId = "ContentGrid";
			nameScope.RegisterName ("SubscriptionTermsBackground", termsBackground);
			if (termsBackground.StyleId == null)
				termsBackground.StyleId = "SubscriptionTermsBackground";
			nameScope.RegisterName ("SubscriptionTermsPopup", termsPopup);
			if (termsPopup.StyleId == null)
				termsPopup.StyleId = "SubscriptionTermsPopup";
			// The fields give code-behind direct references to these elements without looking them
			// up by name.
			ContentPage = this;
			ContentGrid = contentGrid;
			SubscriptionTermsBackground = termsBackground;
			SubscriptionTermsPopup = termsPopup;

			Title = Translate ("InAppPurchasingPage_Label_Subscriptions");
			// A dynamic resource is looked up by key in the resource dictionaries and re-applied
			// if that resource changes later.
			this.SetDynamicResource (BackgroundColorProperty, "DarkBackgroundColor");
			IconImageSource = "Tab_Subscription.png";

			// Each of the three rows is Auto, so it is as tall as its content, and with RowSpacing
			// 0 the gaps between rows come only from the children's margins.
			contentGrid.Margin = new Thickness (10, 15);
			contentGrid.RowSpacing = 0;
			contentGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			contentGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			contentGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

			Grid.SetRow (restoreButton, 0);
			restoreButton.Text = Translate ("InAppPurchasingPage_Button_Restore");
			restoreButton.SetBinding (Button.CommandProperty, "RestoreCommand");
			restoreButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
			restoreButton.Margin = new Thickness (20, 5);
			// With CenterAndExpand the button asks for 420 units and is centred in the row rather
			// than stretched.
			restoreButton.WidthRequest = 420;
			contentGrid.Children.Add (restoreButton);

			Grid.SetRow (separator, 1);
			separator.HorizontalOptions = LayoutOptions.CenterAndExpand;
			separator.Margin = new Thickness (50, 0, 50, 20);
			separator.WidthRequest = 500;
			separator.SetDynamicResource (BackgroundColorProperty, "DefaultTextColor");
			contentGrid.Children.Add (separator);

			subscriptionList.SetValue (Grid.RowProperty, 1);
			subscriptionList.SetBinding (ItemsStack.ItemsSourceProperty, "Subscriptions");
			subscriptionList.SetValue (StackLayout.OrientationProperty, StackOrientation.Vertical);
			subscriptionList.SetValue (StackLayout.SpacingProperty, 2d);
			subscriptionList.SetValue (View.HorizontalOptionsProperty, LayoutOptions.CenterAndExpand);
			subscriptionList.SetValue (View.MarginProperty, new Thickness (10, 0, 10, 20));
			subscriptionList.SetValue (VisualElement.WidthRequestProperty, 580d);
			subscriptionList.SetValue (VisualElement.BackgroundColorProperty, Color.Transparent);
			// The item template has no inline content; each item view is produced by calling
			// templateLoader.LoadDataTemplate, which is given the ancestor chain from the template
			// outward to the page, plus the page as root.
			var templateLoader = new SubscriptionTemplate ();
			templateLoader.parentValues = new object[] { subscriptionTemplate, subscriptionList, contentGrid, contentScroll, rootGrid, this };
			templateLoader.root = this;
			((IDataTemplate)subscriptionTemplate).LoadTemplate = templateLoader.LoadDataTemplate;
			subscriptionList.SetValue (ItemsStack.ItemTemplateProperty, subscriptionTemplate);
			contentGrid.Children.Add (subscriptionList);

			Grid.SetRow (manageSubscriptionsButton, 2);
			manageSubscriptionsButton.Text = Translate ("InAppPurchasingPage_Button_ManageSubs");
			manageSubscriptionsButton.SetBinding (Button.CommandProperty, "ManageSubscriptionsCommand");
			manageSubscriptionsButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
			manageSubscriptionsButton.Margin = new Thickness (20, 0, 20, 20);
			manageSubscriptionsButton.WidthRequest = 420;
			contentGrid.Children.Add (manageSubscriptionsButton);

			// Wrapping the grid in a ScrollView lets the content scroll when it is taller than the
			// screen.
			contentScroll.Content = contentGrid;
			rootGrid.Children.Add (contentScroll);

			// The overlay is added to rootGrid after contentScroll and both sit in the default
			// cell, so when shown it draws on top and dims the content. An alpha of about 0.67
			// gives two-thirds opaque black.
			termsBackground.IsVisible = false;
			termsBackground.BackgroundColor = new Color (0, 0, 0, 0.6666666865348816);
			termsBackground.Margin = new Thickness (0);
			termsBackground.Padding = new Thickness (0);
			// Tapping the dimmed area runs HideInfoCommand, the same command as the cancel button.
			hideInfoTap.SetBinding (TapGestureRecognizer.CommandProperty, "HideInfoCommand");
			termsBackground.GestureRecognizers.Add (hideInfoTap);

			// EndAndExpand places the popup's scroll area toward the bottom of the overlay.
			termsScroll.VerticalOptions = LayoutOptions.EndAndExpand;

			termsPopup.Orientation = StackOrientation.Vertical;
			termsPopup.Padding = new Thickness (10);
			termsPopup.Margin = new Thickness (10, 0);
			termsPopup.Spacing = 8;
			termsPopup.WidthRequest = 620;
			termsPopup.HorizontalOptions = LayoutOptions.Center;

			termsFrame.SetDynamicResource (BackgroundColorProperty, "DarkerBackgroundColor");
			termsFrame.CornerRadius = 5f;
			termsFrame.SetDynamicResource (Frame.BorderColorProperty, "DefaultTextColor");
			// Frame padding depends on the platform. iOS gets 16 on every side, Android gets 16
			// with a bottom of 8, and any other platform gets zero padding.
			if (Device.RuntimePlatform == Device.iOS)
				termsFrame.Padding = new Thickness (16);
			else if (Device.RuntimePlatform == Device.Android)
				termsFrame.Padding = new Thickness (16, 16, 16, 8);
			else
				termsFrame.Padding = default (Thickness);
			termsLabel.SetBinding (Label.TextProperty, "SubscriptionTerms");
			// The bound SubscriptionTerms text is rendered as HTML rather than shown as plain
			// text.
			termsLabel.TextType = TextType.Html;
			termsLabel.SetDynamicResource (Label.TextColorProperty, "DefaultTextColor");
			termsFrame.Content = termsLabel;
			termsPopup.Children.Add (termsFrame);

			termsOfServiceButton.Text = Translate ("ViewCell_TermsOfService");
			termsOfServiceButton.SetBinding (Button.CommandProperty, "ShowTermsOfServiceCommand");
			termsOfServiceButton.CornerRadius = 5;
			termsOfServiceButton.SetDynamicResource (Button.BorderColorProperty, "DefaultTextColor");
			termsOfServiceButton.BorderWidth = 1;
			termsPopup.Children.Add (termsOfServiceButton);

			privacyPolicyButton.Text = Translate ("ViewCell_PrivacyPolicy");
			privacyPolicyButton.SetBinding (Button.CommandProperty, "ShowPrivacyPolicyCommand");
			privacyPolicyButton.CornerRadius = 5;
			privacyPolicyButton.SetDynamicResource (Button.BorderColorProperty, "DefaultTextColor");
			privacyPolicyButton.BorderWidth = 1;
			termsPopup.Children.Add (privacyPolicyButton);

			cancelButton.Text = Translate ("AlertDialog_Action_Cancel");
			cancelButton.SetBinding (Button.CommandProperty, "HideInfoCommand");
			// The top margin of 16 separates the cancel action from the two link buttons above it,
			// on top of the popup's spacing of 8.
			cancelButton.Margin = new Thickness (0, 16, 0, 0);
			cancelButton.CornerRadius = 5;
			cancelButton.SetDynamicResource (Button.BorderColorProperty, "DefaultTextColor");
			cancelButton.BorderWidth = 1;
			cancelButton.BackgroundColor = Color.IndianRed;
			cancelButton.TextColor = Color.White;
			termsPopup.Children.Add (cancelButton);

			termsScroll.Content = termsPopup;
			termsBackground.Children.Add (termsScroll);
			rootGrid.Children.Add (termsBackground);

			// Content is assigned last, once the whole tree is built.
			Content = rootGrid;
		}
	}
}
