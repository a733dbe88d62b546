// Stand-in for what Android draws above the app on the screen: dialogs (shown by the dialog stand-ins, answered by the next command),
// and one-time lines: what was opened (browser, launcher, share, e-mail, clipboard), toasts and errors. Callable from any thread.
using System;
using System.Collections.Generic;

namespace Android.Headless
{
    public sealed class OverlayDialog
    {
        public string Title;
        public string Message;
        public IList<string> Buttons = new List<string>();
        public Action<string> OnButton;
    }

    public static class Overlay
    {
        static readonly object Gate = new object();
        static readonly List<OverlayDialog> OpenDialogs = new List<OverlayDialog>();
        static readonly List<string> Notes = new List<string>();

        public static IReadOnlyList<OverlayDialog> Dialogs { get { lock (Gate) return OpenDialogs.ToArray(); } }

        public static void ShowDialog(OverlayDialog dialog) { lock (Gate) OpenDialogs.Add(dialog); }
        public static void CloseDialog(OverlayDialog dialog) { lock (Gate) OpenDialogs.Remove(dialog); }
        public static void Opened(string what) => Note("opened: " + what);
        internal static void Toast(string text) => Note("toast: " + text);

        internal static void Note(string line) { lock (Gate) Notes.Add(line); }

        internal static string[] TakeNotes()
        {
            lock (Gate)
            {
                var notes = Notes.ToArray();
                Notes.Clear();
                return notes;
            }
        }
    }
}
