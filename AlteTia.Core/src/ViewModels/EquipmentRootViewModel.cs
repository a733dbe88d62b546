/*
 * Opens the equipment section's two tabs, the equipment view and the item list, the first time the
 * root view appears.
 */
#region Using Directives

using System;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

#endregion

namespace AlteTia.Core.ViewModels
{
    public class EquipmentRootViewModel : MvxViewModel
    {
        #region Private Data Members

        private readonly IMvxNavigationService _navigationService;

        private bool _viewModelIsLoaded;

        #endregion

        #region Ctors

        public EquipmentRootViewModel(IMvxNavigationService navigationService)
        {
            this._navigationService = navigationService;
        }

        #endregion

        /// <inheritdoc />
        public override async void ViewAppearing()
        {
            // ViewAppearing is async void, so the framework does not wait for it. Both navigations
            // run concurrently, and the flag is set only after both finish, so later appearances
            // skip them. On the first appearance, base.ViewAppearing runs only after that.
            if (!this._viewModelIsLoaded)
            {
                await ShowTabViewModels();
                this._viewModelIsLoaded = true;
            }

            base.ViewAppearing();
        }

        #region Private Helpers

        private async Task ShowTabViewModels()
        {
            await Task.WhenAll(
                this._navigationService.Navigate<EquipmentMainViewModel>(),
                this._navigationService.Navigate<ItemListViewModel>());
        }

        #endregion
    }
}
