using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.Services;

namespace AlteTia.Core
{
    /// <summary>
    /// Registers the repositories, services, dialogs and settings, and AppStart as the app start.
    /// The platform services come from the platform's setup before this runs.
    /// </summary>
    public class MvxApp : MvxApplication
    {
        public override void Initialize()
        {
            var iocProvider = Mvx.IoCProvider;
            CreatableTypes().EndingWith("Repository").AsInterfaces().RegisterAsLazySingleton();
            iocProvider.LazyConstructAndRegisterSingleton<IInAppPurchaseService, InAppPurchaseService>();
            iocProvider.RegisterSingleton<IUserDialogs>(UserDialogs.Instance);

            // The settings are registered before Init reads the default mode, because opening the
            // data database reads the settings.
            var settings = (AppSettings)iocProvider.IoCConstruct(typeof(AppSettings));
            iocProvider.RegisterSingleton<IAppSettings>(settings);
            settings.Init(iocProvider.Resolve<IModeDatabaseRepository>().GetDefault());

            RegisterAppStart<AppStart>();
        }
    }
}
