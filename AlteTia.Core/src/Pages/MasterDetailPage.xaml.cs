/*
 * Hosts the root master-detail page, shown without history or a navigation wrapper, and turns off
 * the swipe gesture on iOS before the XAML loads.
 */
using MvvmCross.Forms.Views;
using AlteTia.Core.ViewModels;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;

namespace AlteTia.Core.Pages
{
    [MvxMasterDetailPagePresentation(WrapInNavigationPage = false, Position = MasterDetailPosition.Root, NoHistory = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailPage : MvxMasterDetailPage<MasterDetailViewModel>
    {
        public MasterDetailPage()
        {
            // The &= leaves the gesture on only if it was already on and the platform is not iOS,
            // so on iOS it always ends up false.
            IsGestureEnabled &= Device.RuntimePlatform != Device.iOS; // Needed for master-page navigation

            InitializeComponent();
        }
    }
}
