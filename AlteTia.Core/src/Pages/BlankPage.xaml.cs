/*
 * Code-behind for an MvvmCross Forms page typed to BlankViewModel.
 */
using MvvmCross.Forms.Views;
using AlteTia.Core.ViewModels;

namespace AlteTia.Core.Pages
{
    public partial class BlankPage : MvxContentPage<BlankViewModel>
    {
        public BlankPage()
        {
            // Builds the page from its XAML before any controls are used.
            InitializeComponent();
        }
    }
}
