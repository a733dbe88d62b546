/*
 * Launcher entry point, fixed to portrait. It registers the MvvmCross Setup, falls back to English
 * when the device language is unsupported, and during app start opens FormsApplicationActivity
 * with the incoming intent's data. NoHistory keeps the splash off the back stack. The dynamic
 * shortcuts built in FormsApplicationActivity also target this activity, so their links take the
 * same path.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using MvvmCross.Core;
using MvvmCross.Forms.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AlteTia.Droid
{
	[Activity(Label = "AlteTia", Theme = "@style/AppTheme.Splash", Name = "com.ZalvaVex.AlteTia.SplashScreen", Exported = true, MainLauncher = true, NoHistory = true, Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher_round", ScreenOrientation = ScreenOrientation.Portrait)]
    [MetaData("android.app.shortcuts", Resource = "@xml/shortcuts")]
    public class SplashScreen : MvxSplashScreenActivity
	{
		public SplashScreen()
            : base(Resource.Layout.splashscreen)
		{
            // Setup is registered in the constructor so that it is known before the base starts up
            // in OnCreate.
            this.RegisterSetupType<Setup>();
        }

        protected override void OnCreate(Bundle bundle)
        {
            if (!Forms.IsInitialized)
            {
                Forms.SetFlags(new [] {"SwipeView_Experimental", "RadioButton_Experimental"});
                Forms.Init(this, bundle);
            }
            
            // A device language whose two-letter code is not in SupportedLanguages gets "en" for
            // every thread default and for the current thread, so resources load in English.
            if(!AlteTia.Resources.Metadata.SupportedLanguages.Contains(CultureInfo.CurrentCulture.TwoLetterISOLanguageName))
            {
                var newCulture = new CultureInfo("en");
                CultureInfo.DefaultThreadCurrentCulture = newCulture;
                CultureInfo.DefaultThreadCurrentUICulture = newCulture;
                CultureInfo.CurrentCulture = newCulture;
                CultureInfo.CurrentUICulture = newCulture;

                Thread.CurrentThread.CurrentCulture = newCulture;
                Thread.CurrentThread.CurrentUICulture = newCulture;
            }
            
            base.OnCreate(bundle);
            
            Platform.Init(this, bundle);
        }

        protected override async Task RunAppStartAsync(Bundle bundle)
        {     
            // Guarded again with the same flags as in OnCreate, so Forms is initialised only once
            // whichever path runs first.
            if (!Forms.IsInitialized)
            {
                Forms.SetFlags(new [] {"SwipeView_Experimental", "RadioButton_Experimental"} );
                Forms.Init(this, bundle);
            }
            
            Acr.UserDialogs.UserDialogs.Init(this);
            // Intent.Data is passed on unchanged; FormsApplicationActivity reads it in its
            // OnCreate to route shortcut and mvx links.
            StartActivity(new Intent(Intent.ActionView, Intent?.Data, Android.App.Application.Context, typeof(FormsApplicationActivity)));        
			await base.RunAppStartAsync(bundle);
		}
    }
}
