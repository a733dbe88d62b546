using Acr.UserDialogs;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Localization;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Services;
using AlteTia.Core.Services.Interfaces;
using AlteTia.Core.ViewModels;
using AlteTia.Prism;
using AlteTia.Prism.Enum;
using AlteTia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages {
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InAppPurchasingSubscriptionPage : MvxContentPage<InAppPurchasingSubscriptionViewModel> {
    }
}
