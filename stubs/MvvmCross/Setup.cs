// Stand-in for MvvmCross setup (platform-neutral part): builds the IoC container and the app's services, application and Forms application.
using System;
using Microsoft.Extensions.Logging;
using MvvmCross.Base;
using MvvmCross.Forms.Presenters;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Core
{
    public abstract class MvxSetup
    {
        private static Type _setupType;
        private static MvxSetup _instance;

        public static void RegisterSetupType(Type setupType) => _setupType = setupType;

        /// <summary>Creates and initializes the registered setup once per process; call on the main thread after Forms.Init.</summary>
        public static void EnsureInitialized()
        {
            if (_instance == null)
                ((MvxSetup)Activator.CreateInstance(_setupType)).Initialize();
        }

        /// <summary>Builds everything afresh (a new container); this setup counts as the initialized one.</summary>
        public void Initialize()
        {
            _instance = this;
            var iocProvider = new MvxIoCProvider();
            Mvx.IoCProvider = iocProvider;
            InitializeFirstChance(iocProvider);
            iocProvider.LazyConstructAndRegisterSingleton<IMvxMessenger, MvxMessengerHub>();
            iocProvider.LazyConstructAndRegisterSingleton<IMvxViewModelLoader, MvxViewModelLoader>();
            iocProvider.LazyConstructAndRegisterSingleton<IMvxNavigationService, MvxNavigationService>();
            InitializeLastChance(iocProvider);
        }

        protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider) { }

        protected virtual void InitializeLastChance(IMvxIoCProvider iocProvider) { }

        /// <summary>Overridden by the app; no logging is set up here.</summary>
        protected virtual ILoggerProvider CreateLogProvider() => null;

        protected virtual ILoggerFactory CreateLogFactory() => null;
    }
}

namespace MvvmCross.Forms.Core
{
    public class MvxFormsApplication : Application
    {
        protected MvxFormsApplication() { }
    }

    public class MvxFormsSetup<TApplication, TFormsApplication> : MvvmCross.Core.MvxSetup
        where TApplication : class, IMvxApplication, new()
        where TFormsApplication : Application, new()
    {
        /// <summary>Registers the presenter, runs the application's Initialize(), then creates the Forms application on the main thread.</summary>
        protected override void InitializeLastChance(IMvxIoCProvider iocProvider)
        {
            var presenter = new MvxFormsPagePresenter(iocProvider.Resolve<IMvxViewModelLoader>());
            iocProvider.RegisterSingleton<IMvxFormsPagePresenter>(presenter);
            var application = new TApplication();
            iocProvider.RegisterSingleton<IMvxApplication>(application);
            application.Initialize();
            MvxMainThread.Run(() => presenter.FormsApplication = new TFormsApplication());
        }
    }
}
