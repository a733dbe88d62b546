using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    /// <summary>
    /// The terms of service, shown until they are accepted.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(WrapInNavigationPage = false)]
    public partial class TermsOfServicePage : MvxContentPage<TermsOfServiceViewModel>
    {
        public TermsOfServicePage()
        {
            InitializeComponent();
        }
    }
}
