/*
 * Code-behind for a page shown in the detail area of a master-detail layout, wrapped in a
 * navigation page, with a legal-content view model.
 */
using MvvmCross.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using AlteTia.Core.ViewModels;

using MvvmCross;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class LegalContentPage : MvxContentPage<LegalContentViewModel>
    {
        public LegalContentPage()
        {
            // Builds the controls declared in this page's XAML, which the class attribute marks
            // for compilation.
            InitializeComponent();
        }
    }
}
