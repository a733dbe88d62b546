/*
 * Lists the guides and opens the one the user picks, sending locked guides to the in-app
 * purchasing screen instead.
 */
#region Using Directives

using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories;

#endregion

namespace AlteTia.Core.ViewModels
{
    public class GuideSelectionViewModel : MvxViewModel
    {
        #region Private Data Members

        private readonly IMvxNavigationService _navigationService;
        private readonly IGuideDatabaseRepository _guideDatabaseRepository;
        private Guide[] _guides;

        #endregion
        #region Public Properties

        /// <summary>
        /// Equals compares array references, and each reload creates a new array, so the list
        /// raises a change on every appearance.
        /// </summary>
        public Guide[] Guides
        {
            get => this._guides;
            set
            {
                if (Equals(this.Guides, value))
                {
                    return;
                }

                this._guides = value;
                RaisePropertyChanged(() => this.Guides);
            }
        }

        public MvxAsyncCommand<Guide> NavigateToGuideCommand { get; }

        #endregion
        #region Ctors

        public GuideSelectionViewModel(
            IMvxNavigationService navigationService,
            IGuideDatabaseRepository guideDatabaseRepository)
        {
            this._navigationService = navigationService;
            this._guideDatabaseRepository = guideDatabaseRepository;
            this.NavigateToGuideCommand = new MvxAsyncCommand<Guide>(this.OnNavigateToGuideCommandExecute);
        }

        #endregion

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // Reloaded from the repository on every appearance, so changes stored since the last
            // visit show up when the user returns.
            this.Guides = this._guideDatabaseRepository.GetAll().ToArray();
        }

        /// <summary>
        /// An unlocked Guide is handed to GuideViewModel as its navigation parameter; a locked
        /// guide navigates to purchasing without any parameter.
        /// </summary>
        private async Task OnNavigateToGuideCommandExecute(Guide guide)
        {
            if (guide.IsLocked)
            {
                await this._navigationService.Navigate<InAppPurchasingRootViewModel>();
            }
            else
            {
                await this._navigationService.Navigate<GuideViewModel, Guide>(guide);
            }
        }
    }
}
