// Stand-in for Acr.UserDialogs: alerts, confirms, action sheets and progress dialogs are shown on the headless screen
// (Android.Headless.Overlay) and answered when the user taps one of their buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Headless;

namespace Acr.UserDialogs
{
    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public Action<bool> OnAction { get; set; }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null) { Text = text; Action = action; }

        public string Text { get; }
        public Action Action { get; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public IList<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
    }

    public class ProgressDialogConfig
    {
        public string Title { get; set; }
        public bool IsDeterministic { get; set; }
        public bool AutoShow { get; set; } = true;
        public string CancelText { get; set; }
        public Action OnCancel { get; set; }
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        int PercentComplete { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        IDisposable Confirm(ConfirmConfig config);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        IDisposable ActionSheet(ActionSheetConfig config);
        IProgressDialog Progress(ProgressDialogConfig config);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogs();

        /// <summary>
        /// Does nothing in this stub, whereas on Android Acr.UserDialogs keeps the given activity
        /// to show its dialogs on.
        /// </summary>
        public static void Init(Activity activity) { }

        public static void Init(Func<Activity> topActivityFactory) { }

        public IDisposable Alert(string message, string title = null, string okText = null) => Show(title, message, new[] { okText ?? "OK" }, null);

        /// <summary>
        /// The cancelToken is ignored in this stub, whereas Acr.UserDialogs closes the dialog when
        /// the token is cancelled.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            var done = new TaskCompletionSource<bool>();
            Show(title, message, new[] { okText ?? "OK" }, _ => MainLoop.Post(() => done.TrySetResult(true)));
            return done.Task;
        }

        public IDisposable Confirm(ConfirmConfig config) => Confirm(config, null);

        /// <summary>
        /// Here too the cancelToken is ignored, unlike Acr.UserDialogs, which closes the confirm
        /// dialog when the token is cancelled.
        /// </summary>
        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            var done = new TaskCompletionSource<bool>();
            Confirm(config, ok => MainLoop.Post(() => done.TrySetResult(ok)));
            return done.Task;
        }

        static IDisposable Confirm(ConfirmConfig config, Action<bool> then)
        {
            var ok = config.OkText ?? "OK";
            return Show(config.Title, config.Message, new[] { ok, config.CancelText ?? "Cancel" }, b =>
            {
                config.OnAction?.Invoke(b == ok);
                then?.Invoke(b == ok);
            });
        }

        public IDisposable ActionSheet(ActionSheetConfig config) =>
            Show(config.Title, config.Message, config.Options.Select(o => o.Text).ToList(), b => config.Options.First(o => o.Text == b).Action?.Invoke());

        public IProgressDialog Progress(ProgressDialogConfig config)
        {
            var progress = new ProgressDialog(config);
            if (config.AutoShow)
                progress.Show();
            return progress;
        }

        static IDisposable Show(string title, string message, IList<string> buttons, Action<string> onButton)
        {
            var dialog = new OverlayDialog { Title = title, Message = message, Buttons = buttons, OnButton = onButton };
            Overlay.ShowDialog(dialog);
            return new Closer(dialog);
        }

        sealed class Closer : IDisposable
        {
            readonly OverlayDialog _dialog;

            public Closer(OverlayDialog dialog) { _dialog = dialog; }

            public void Dispose() => Overlay.CloseDialog(_dialog);
        }

        sealed class ProgressDialog : IProgressDialog
        {
            readonly ProgressDialogConfig _config;
            readonly OverlayDialog _dialog = new OverlayDialog();
            int _percent;

            public ProgressDialog(ProgressDialogConfig config)
            {
                _config = config;
                Title = config.Title;
                PercentComplete = 0;
                if (config.CancelText != null || config.OnCancel != null)
                {
                    _dialog.Buttons = new List<string> { config.CancelText ?? "Cancel" };
                    _dialog.OnButton = _ =>
                    {
                        config.OnCancel?.Invoke();
                        Hide();
                    };
                }
            }

            public string Title { get => _dialog.Title; set => _dialog.Title = value; }

            /// <summary>Shown as "N %" when the dialog is deterministic (otherwise it is a spinner).</summary>
            public int PercentComplete
            {
                get => _percent;
                set
                {
                    _percent = value;
                    _dialog.Message = _config.IsDeterministic ? value + " %" : null;
                }
            }

            public bool IsShowing { get; private set; }

            public void Show()
            {
                if (!IsShowing)
                    Overlay.ShowDialog(_dialog);
                IsShowing = true;
            }

            public void Hide()
            {
                Overlay.CloseDialog(_dialog);
                IsShowing = false;
            }

            public void Dispose() => Hide();
        }
    }
}
