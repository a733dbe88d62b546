using Acr.UserDialogs;
using MvvmCross.Forms.Presenters;
using MvvmCross.Navigation;
using AlteTia.Core.Model.Settings;

namespace AlteTia.Core.ViewModels
{
    /// <summary>
    /// Grouped category page in the overflow tab; it puts the overflow list back when another tab
    /// is selected.
    /// </summary>
    public class CollectableGroupingMoreViewModel : CollectableGroupingViewModel
    {
        private readonly IMvxFormsPagePresenter _formsPagePresenter;

        public CollectableGroupingMoreViewModel(IMvxFormsPagePresenter formsPagePresenter, IUserDialogs userDialogs, IAppSettings appSettings, IMvxNavigationService navigationService) : base(userDialogs, appSettings, navigationService)
        {
            _formsPagePresenter = formsPagePresenter;
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            CollectableMoreViewModel.WatchTabChange(_formsPagePresenter, this);
        }
    }
}
