/*
 * Declares a content page bound to InAppPurchasingSubscriptionViewModel, with its XAML compiled at
 * build time and presented as a tab that has no navigation page of its own.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(Position = TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class InAppPurchasingSubscriptionPage : MvxContentPage<InAppPurchasingSubscriptionViewModel>
    {
        public InAppPurchasingSubscriptionPage()
        {
            // Builds the controls declared in this page's XAML, so any code that uses named
            // elements must come after this call.
            InitializeComponent();
        }
    }
}
