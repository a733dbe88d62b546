using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Settings;

namespace AlteTia.Core.ViewModels
{
    /// <summary>
    /// Closing marks the tutorial as shown, so it opens only until the user has closed it once.
    /// </summary>
    public class AndroidNavigationTutorialViewModel : MvxViewModel
    {
        public MvxCommand CloseCommand { get; }

        public AndroidNavigationTutorialViewModel(IAppSettings settings, IMvxNavigationService navigationService)
        {
            CloseCommand = new MvxCommand(() =>
            {
                settings.AndroidNavigationTutorialShown = true;
                navigationService.Close(this);
            });
        }
    }
}
