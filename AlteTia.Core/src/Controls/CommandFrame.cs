using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    /// <summary>
    /// A Frame View that allows for commands
    /// </summary>
    public class CommandFrame : Frame
    {
        /// <summary>
        /// The property for the command
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CommandFrame), null, BindingMode.OneWay, null, OnCommandPropertyChanged);

        /// <summary>
        /// The property for the command parameter
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CommandFrame), null, BindingMode.OneWay, null, OnCommandPropertyChanged);

        /// <summary>
        /// The command on frame click
        /// </summary>
        public ICommand Command
        {
            // The setter below is skipped when XAML bindings write the property; they go through
            // SetValue, so OnCommandPropertyChanged is what keeps the tap recognizer in sync.
            get => (ICommand) GetValue(CommandProperty);
            set
            {
                if (Equals(Command, value))
                {
                    return;
                }

                SetValue(CommandProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The command parameter being passed to the command
        /// </summary>
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set
            {
                if (Equals(CommandParameter, value))
                {
                    return;
                }

                SetValue(CommandParameterProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Runs for both Command and CommandParameter changes. When a recognizer already holds the
        /// current command but a stale parameter, only the parameter is updated in place; any other
        /// change rebuilds the recognizers.
        /// </summary>
        private static void OnCommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Checks that the bindable is a command frame
            if (!(bindable is CommandFrame frame))
            {
                return;
            }

            // Only change up command stuff if it was actually changed
            if (frame.GestureRecognizers.Where(g => g is TapGestureRecognizer).Cast<TapGestureRecognizer>().Where(g => g.Command == frame.Command).Any(g => g.CommandParameter != frame.CommandParameter))
            {
                // We change the parameters only

                // Catches the tap and the click gesture recognizers
                foreach (var item in frame.GestureRecognizers)
                {
                    // Click recognizers are updated too so their parameter stays consistent with
                    // the tap recognizer.
                    if (item is TapGestureRecognizer tg)
                    {
                        tg.CommandParameter = frame.CommandParameter;
                    }
                    else if (item is ClickGestureRecognizer ck)
                    {
                        ck.CommandParameter = frame.CommandParameter;
                    }
                }

                return;
            }

            // Else we create a clean slate
            // Clear up any tapgesturerecognizer holed up on
            frame.GestureRecognizers.Clear();
            // Clearing first means only one tap recognizer exists afterwards; recognizers added
            // elsewhere on this frame are removed as well.
            frame.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = frame.Command,
                CommandParameter = frame.CommandParameter
            });
        }
    }
}
