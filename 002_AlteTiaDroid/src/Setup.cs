using Android.Content;
using Android.Gms.Common;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Forms.Platforms.Android.Core;
using MvvmCross.IoC;
using AlteTia.Core.DependencyServices;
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
        }

        protected override ILoggerProvider CreateLogProvider()
        {
            return null;
        }

        protected override ILoggerFactory CreateLogFactory()
        {
            return null;
        }
    }
}
