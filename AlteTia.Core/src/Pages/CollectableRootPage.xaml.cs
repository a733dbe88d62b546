/*
 * Shows tabs in the detail area of a master-detail layout, wrapped in a navigation page, and
 * passes each selected tab's view model to the root view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using AlteTia.Core.Controls;
using AlteTia.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;

namespace AlteTia.Core.Pages
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollectableRootPage : MvxTabbedPage<CollectableRootViewModel>
    {
        public CollectableRootPage()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // Placement has to be set before InitializeComponent adds the tab children, so
                // this call stays above it.
                On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
            }
            
            InitializeComponent();
        }

        void OnCurrentPageChanged(object sender, EventArgs e)
        {
            // Selecting a tab that is not an MvxContentPage leaves the root view model uninformed.
            if (CurrentPage is MvxContentPage page)
            {
                ViewModel.SetCurrentTabViewModel(page.ViewModel);
            }
        }
    }
}
