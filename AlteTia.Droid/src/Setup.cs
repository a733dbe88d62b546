/*
 * Registers the Android implementations of the app's core service interfaces in the MvvmCross IoC
 * container during first-chance initialization. The base setup runs first. The localize service is
 * then created at once, while every other service is only registered and is built on its first
 * resolve, after which that one instance is shared.
 */
using Android.Content;
using Android.Gms.Common;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Forms.Platforms.Android.Core;
using MvvmCross.IoC;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Services;
using AlteTia.Droid.DependencyServices;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;

namespace AlteTia.Droid
{
    public class Setup : MvxFormsAndroidSetup<Core.MvxApp, Core.FormsApp>
    {
        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            base.InitializeFirstChance(iocProvider);

			iocProvider.RegisterSingleton<ILocalizeService>(new LocalizeService());
            // A lazily built singleton gets its constructor arguments from the container when it
            // is first resolved, so these services can depend on each other whatever their order
            // in this list.
            iocProvider.LazyConstructAndRegisterSingleton<ISQLiteService, SQLiteService>();
            iocProvider.LazyConstructAndRegisterSingleton<ICoreService, CoreService>();
            iocProvider.LazyConstructAndRegisterSingleton<IHttpClientService, HttpClientService>();
            iocProvider.LazyConstructAndRegisterSingleton<IFileDownloadService, FileDownloadService>();
            iocProvider.LazyConstructAndRegisterSingleton<ICloudSyncService, CloudSyncService>();
            iocProvider.LazyConstructAndRegisterSingleton<IMigrationService, MigrationService>();
            iocProvider.LazyConstructAndRegisterSingleton<IKeyboardService, KeyboardService>();
            iocProvider.LazyConstructAndRegisterSingleton<IInAppBillingVerifyPurchaseEx, InAppBillingVerifyPurchase>();
            iocProvider.LazyConstructAndRegisterSingleton<IThemeService, ThemeService>();
            iocProvider.LazyConstructAndRegisterSingleton<IVersionService, VersionService>();
            iocProvider.LazyConstructAndRegisterSingleton<IDeviceInfoService, DeviceInfoService>();
            iocProvider.LazyConstructAndRegisterSingleton<IAppResourceService, AppResourceService>();
        }

        protected override ILoggerProvider CreateLogProvider()
        {
            // No log provider or factory is supplied.
            return null;
        }

        protected override ILoggerFactory CreateLogFactory()
        {
            return null;
        }
    }
}
