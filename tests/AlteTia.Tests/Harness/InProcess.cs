using System;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using Android.App;
using Android.Runtime;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;

namespace AlteTia.Tests.Harness
{
    /// <summary>
    /// The app's own classes in this test process: the Android context and Forms started, settings, the IoC container.
    /// </summary>
    public static class InProcess
    {
        public static void StartAndroid()
        {
            if (Application.Context == null)
                new Application(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            Xamarin.Forms.Forms.Init(Application.Context, null);
        }

        /// <summary>Settings with the first mode as default, kept in HOME.</summary>
        public static AppSettings Settings(IMvxMessenger messenger = null)
        {
            var settings = new AppSettings(messenger ?? new MvxMessengerHub(), null);
            settings.Init(new Mode { Key = "First" });
            return settings;
        }

        /// <summary>A fresh IoC container holding new settings, which it returns.</summary>
        public static AppSettings Register()
        {
            var setup = new Setup();
            setup.Initialize();
            return setup.Settings;
        }

        sealed class Setup : MvxSetup
        {
            internal readonly AppSettings Settings = InProcess.Settings();

            protected override void InitializeFirstChance(IMvxIoCProvider ioc) => ioc.RegisterSingleton<IAppSettings>(Settings);
        }
    }
}
