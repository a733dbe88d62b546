/*
 * Sets up the Android process. On creation it registers itself for activity lifecycle callbacks,
 * initialises the current-activity plugin and sets the AndroidPlaystoreAudit prompt thresholds. Of
 * the callbacks, only creation and start do anything: they record the activity as current, so code
 * such as the dialog factory in FormsApplicationActivity reaches the visible activity.
 */
using System;

using Android.App;
using Android.OS;
using Android.Runtime;
using Plugin.CurrentActivity;

namespace AlteTia.Droid
{
    //You can specify additional application information in this attribute
    [Application(Debuggable=false)]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Xamarin.Android calls this constructor when the Java side creates the application
        /// object.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public override void OnCreate()
        {
            base.OnCreate();
            
            RegisterActivityLifecycleCallbacks(this);
            CrossCurrentActivity.Current.Init(this);

            AuditApp.Android.AndroidPlaystoreAudit.Instance.TimeUntilPrompt = new TimeSpan(3, 0, 0, 0); //3 days, 0 hours, 0 minutes, 0 seconds
            AuditApp.Android.AndroidPlaystoreAudit.Instance.UsesUntilPrompt = 5; //5 uses of the app
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }
        
        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            // Start updates the current activity as well as creation does, so a reused activity
            // that comes back into view becomes current again.
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }
}
