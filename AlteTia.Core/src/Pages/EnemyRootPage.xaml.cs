/*
 * Tabbed page for EnemyRootViewModel that MvvmCross shows as the detail pane of a master-detail
 * layout inside a navigation page, with tabs at the bottom on Android.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.ViewModels;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class EnemyRootPage : MvxTabbedPage<EnemyRootViewModel>
    {
        public EnemyRootPage()
        {
            // Other platforms keep their default tab placement.
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
            {
                On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
            }
            // Comes after the placement call because Xamarin.Forms accepts an Android toolbar
            // placement only before the page has tab children, which the XAML adds here.
            InitializeComponent();
        }
    }
}
