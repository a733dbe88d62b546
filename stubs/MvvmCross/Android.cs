// Stand-in for MvvmCross's Android setup, splash screen and Forms activity: the splash builds the setup and runs the app start,
// the Forms activity loads the Forms application the setup made.
using System.Threading.Tasks;
using Android.OS;
using MvvmCross.Core;
using MvvmCross.Forms.Core;
using MvvmCross.Forms.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace MvvmCross.Core
{
    public static class MvxSetupExtensions
    {
        public static void RegisterSetupType<TSetup>(this object platformApplication) where TSetup : MvxSetup
            => MvxSetup.RegisterSetupType(typeof(TSetup));
    }
}

namespace MvvmCross.Forms.Platforms.Android.Core
{
    public class MvxFormsAndroidSetup<TApplication, TFormsApplication> : MvxFormsSetup<TApplication, TFormsApplication>
        where TApplication : class, IMvxApplication, new()
        where TFormsApplication : Application, new()
    {
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    public abstract class MvxSplashScreenActivity : global::Android.App.Activity
    {
        protected MvxSplashScreenActivity(int resourceId) { }

        /// <summary>Builds the setup (the app calls Forms.Init before), then runs the app start.</summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            MvxSetup.EnsureInitialized();
            Start(bundle);
        }

        private async void Start(Bundle bundle) => await RunAppStartAsync(bundle);

        protected virtual async Task RunAppStartAsync(Bundle bundle)
        {
            if (Mvx.IoCProvider.TryResolve(out IMvxAppStart appStart) && !appStart.IsStarted)
                await appStart.StartAsync();
        }
    }
}

namespace MvvmCross.Forms.Platforms.Android.Views
{
    public class MvxFormsAppCompatActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            MvxSetup.EnsureInitialized();
            LoadApplication(Mvx.IoCProvider.Resolve<IMvxFormsPagePresenter>().FormsApplication);
        }
    }
}
