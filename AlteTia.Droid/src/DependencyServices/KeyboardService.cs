using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;
using Plugin.CurrentActivity;
using Resources = Android.Content.Res.Resources;

namespace AlteTia.Droid.DependencyServices
{
  /// <summary>
  /// This service is used for observing whether the Android soft keyboard is displayed.
  /// As there is no native API for this in Android, the GlobalLayoutListener is being used.
  /// It provides information on whether the keyboard is displayed or hidden.
  /// 
  /// Note that this class is most likely not perfect, and there might be edge cases where it does not work.
  /// </summary>
  public class KeyboardService : Core.DependencyServices.IKeyboardService
    {
        /// <summary>
        /// Listener, that observes changes to the global Android layout.
        /// We need this to detect keyboard appearance/disappearance. 
        /// </summary>
        private GlobalLayoutListener _globalLayoutListener;

        /// <summary>
        /// Decor view the listener was registered on.
        /// </summary>
        private View _decorView;

        /// <summary>
        /// Changed only through IsVisible, so IsVisibleChanged fires once per actual change.
        /// </summary>
        private bool _isVisible;

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    IsVisibleChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler IsVisibleChanged;

        public event EventHandler IsShown;
        public event EventHandler IsHidden;
      
        /// <summary>
        /// Calling this again while already observing has no effect, so only one listener is ever
        /// registered.
        /// </summary>
        public void StartObserving()
        {
            if (_globalLayoutListener != null)
                return;
            
            var activity = CrossCurrentActivity.Current.Activity;
            _globalLayoutListener = new GlobalLayoutListener(activity, this);
            _decorView = activity.Window.DecorView;
            _decorView.ViewTreeObserver.AddOnGlobalLayoutListener(
                _globalLayoutListener);
        }

        /// <summary>
        /// The listener is removed from the view tree it was registered on in StartObserving,
        /// even if the activity changed since then.
        /// </summary>
        public void StopObserving()
        {
            if (_globalLayoutListener == null)
                return;
         
            _decorView.ViewTreeObserver.RemoveOnGlobalLayoutListener(
                _globalLayoutListener);
            _globalLayoutListener.Dispose();
            _globalLayoutListener = null;
            _decorView = null;
        }

        /// <summary>
        /// IsShown fires only on a hidden-to-visible transition, and always after IsVisibleChanged.
        /// </summary>
        internal void InvokeKeyboardShow()
        {
            if (!IsVisible)
            {
                IsVisible = true;
                IsShown?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void InvokeKeyboardHide()
        {
            if (IsVisible)
            {
                IsVisible = false;
                IsHidden?.Invoke(this, EventArgs.Empty);
            }
        }

        private void SubscribeEvents(Activity activity)
        {
        }

        internal class GlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {
            /// <summary>
            /// Static, so it is shared by every listener instance. The most recent listener's
            /// lookup overwrites it.
            /// </summary>
            private static InputMethodManager _inputManager;
            private readonly Context _context;
            private readonly KeyboardService _keyboardService;

            public GlobalLayoutListener(Activity activity, KeyboardService keyboardService)
            {
                // Uses the application context so that the listener does not hold on to the
                // activity.
                _context = activity.ApplicationContext;
                _keyboardService = keyboardService;

                ObtainInputManager(_context);
            }

            public void OnGlobalLayout()
            {
                // The managed wrapper can outlive its Java object. A zero handle means the Java
                // side is gone, so the manager is fetched again.
                if(_inputManager.Handle == IntPtr.Zero)
                {
                    ObtainInputManager(_context);
                }
                if (_inputManager.IsAcceptingText)
                {
                    _keyboardService.InvokeKeyboardShow();
                }
                else
                {
                    _keyboardService.InvokeKeyboardHide();
                }
            }

            private void ObtainInputManager(Context context)
            {
                _inputManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
            }
        }
    }
}
