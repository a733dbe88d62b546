/*
 * Tabbed root page that MvvmCross shows as the detail pane of a master-detail layout, wrapped in a
 * navigation page. On Android it moves the tab bar to the bottom before the XAML builds the tabs.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentRootPage : MvxTabbedPage<EquipmentRootViewModel>
    {
        public EquipmentRootPage()
        {        
            // Other platforms keep their default tab placement.
            if(Device.RuntimePlatform == "Android")
                this.On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);

            // Runs after the placement call, so the tab children from the XAML are added once the
            // bottom placement is already set.
            InitializeComponent();
        }
    }
}
