/*
 * Connects the settings page's buttons to commands on its SettingsViewModel through MvvmCross data
 * binding. The bindings are built once the view model is attached to the page.
 */
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using AlteTia.Core.ViewModels;

namespace AlteTia.Core.Pages
{
    public partial class SettingsPage : MvxContentPage<SettingsViewModel>
    {
        /// <summary>
        /// MvvmCross calls this after the view model is assigned, so the bindings set up here have
        /// a source object to bind to.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // The binding set only collects the button-to-command descriptions, and none of them
            // take effect until Apply runs.
            var set = this.CreateBindingSet<SettingsPage, SettingsViewModel>();
            set.Bind(RestorePurchaseButton).For(v => v.Command).To(vm => vm.RestorePurchasesCommand);
            set.Bind(DeleteMapDataButton).For(v => v.Command).To(vm => vm.DeleteMapDataCommand);
            set.Bind(DeleteUserMarkersButton).For(v => v.Command).To(vm => vm.DeleteUserMarkersCommand);
            set.Bind(DeleteProgressDataButton).For(v => v.Command).To(vm => vm.DeleteProgressDataCommand);
            set.Bind(DataPrivacyButton).For(v => v.Command).To(vm => vm.ShowDataPrivacySettingsCommand);         
            set.Bind(AboutDeveloperButton).For(v => v.Command).To(vm => vm.ShowContactCommand);
            set.Bind(UsedSoftwareButton).For(v => v.Command).To(vm => vm.ShowUsedSoftwareCommand);
            set.Bind(AgreementTermsButton).For(v => v.Command).To(vm => vm.ShowTermsOfServiceCommand);
            set.Bind(PrivacyPolicyButton).For(v => v.Command).To(vm => vm.ShowPrivacyPolicyCommand);
            set.Bind(LegalButton).For(v => v.Command).To(vm => vm.ShowImprintCommand);
            // Apply activates every binding collected in the set. Without this call, the buttons
            // would keep no command and would do nothing when tapped.
            set.Apply();
        }
    }
}
