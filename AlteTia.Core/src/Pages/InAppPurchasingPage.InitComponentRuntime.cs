/*
 * Loads the page's XAML layout at runtime, then attaches two named elements from it to the page's
 * fields.
 */
using AlteTia.Core.ViewModels;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    public partial class InAppPurchasingPage : MvxContentPage<InAppPurchasingViewModel>
    {
        private void __InitComponentRuntime()
        {
            this.LoadFromXaml(typeof(InAppPurchasingPage));
            // These lookups must come after LoadFromXaml, because the named elements exist only
            // once the XAML has been loaded.
            ContentGrid = this.FindByName<Grid>("ContentGrid");
            SponsorCheckbox = this.FindByName<CheckBox>("SponsorCheckbox");
        }
    }
}
