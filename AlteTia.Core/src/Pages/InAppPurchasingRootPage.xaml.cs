/*
 * Shows a tabbed page for the in-app purchasing view model in the detail area of a master-detail
 * layout, wrapped in a navigation page, with Android tabs moved to the bottom.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Extensions;
using AlteTia.Core.Model.Data;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class InAppPurchasingRootPage : MvxTabbedPage<InAppPurchasingRootViewModel>
    {
        public InAppPurchasingRootPage()
        {
            // Only Android gets this; other platforms keep their default tab placement.
            if (Device.RuntimePlatform == Device.Android)
            {
                On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
            }

            // Runs after the placement call, so the placement is set before the XAML adds the tab
            // pages.
            InitializeComponent();
        }
    }

    
}
