using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    /// <summary>
    /// The flyout menu; selecting an entry runs its navigation.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Master)]
    public partial class MasterPage : MvxContentPage<MasterViewModel>
    {
        public MasterPage()
        {
            InitializeComponent();
        }
    }
}
