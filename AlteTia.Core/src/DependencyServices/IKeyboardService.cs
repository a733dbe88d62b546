/*
 * Tracks on-screen keyboard visibility between StartObserving and StopObserving, exposing it as
 * IsVisible and three events.
 */
using System;

namespace AlteTia.Core.DependencyServices {
    public interface IKeyboardService {
        void StartObserving();
        void StopObserving();

        bool IsVisible { get; }

        event EventHandler IsVisibleChanged;
        event EventHandler IsShown;
        event EventHandler IsHidden;
    }
}
