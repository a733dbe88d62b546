/*
 * A tabbed page for SponsorRootViewModel that MvvmCross shows in the detail area of a
 * master-detail layout, wrapped in a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    public partial class SponsorRootPage : MvxTabbedPage<SponsorRootViewModel>
    {
        public SponsorRootPage()
        {
            // Only on Android are the tabs moved to the bottom; other platforms keep their default
            // tab placement.
            if (Device.RuntimePlatform == "Android")
            {
                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetToolbarPlacement(On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
            }
            // Runs after the placement call, so the page's XAML is loaded with the bottom
            // placement already set.
            InitializeComponent();
        }
    }
}
