using System.Windows.Input;
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    /// <summary>
    /// A Grid View that allows for commands
    /// </summary>
    public class CommandGrid : Grid
    {
        /// <summary>
        /// The property for the command
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CommandGrid), null, BindingMode.OneWay, null, OnCommandPropertyChanged);

        /// <summary>
        /// The property for the command parameter
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CommandGrid), null, BindingMode.OneWay, null, OnCommandPropertyChanged);

        /// <summary>
        /// The property for active background color
        /// </summary>
        public static readonly BindableProperty ActiveColorProperty = BindableProperty.Create(nameof(ActiveColor), typeof(Color), typeof(CommandGrid), default(Color), BindingMode.OneWay, null, OnColorPropertyChanged);

        /// <summary>
        /// The property for the inactive background color
        /// </summary>
        public static readonly BindableProperty InactiveColorProperty = BindableProperty.Create(nameof(InactiveColor), typeof(Color), typeof(CommandGrid), default(Color), BindingMode.OneWay, null, OnColorPropertyChanged);

        /// <summary>
        /// The command on grid click
        /// </summary>
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set
            {
                if (Equals(Command, value))
                {
                    return;
                }

                SetValue(CommandProperty, value);
                OnPropertyChanged(nameof(CurrentContentColor));
                OnPropertyChanged(nameof(CurrentContentOpacity));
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
                OnPropertyChanged(nameof(CurrentContentColor));
                OnPropertyChanged(nameof(CurrentContentOpacity));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The active color when the command is enabled
        /// </summary>
        public Color ActiveColor
        {
            get => (Color) GetValue(ActiveColorProperty);
            set
            {
                if (ActiveColor == value)
                {
                    return;
                }
                SetValue(ActiveColorProperty, value);
                OnPropertyChanged(nameof(CurrentContentColor));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The inactive color when the command is disabled
        /// </summary>
        public Color InactiveColor
        {
            get => (Color)GetValue(InactiveColorProperty);
            set
            {
                if (InactiveColor == value)
                {
                    return;
                }
                SetValue(InactiveColorProperty, value);
                OnPropertyChanged(nameof(CurrentContentColor));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The calculated selection color
        /// </summary>
        public Color CurrentContentColor
        {
            get
            {
                var result = InactiveColor;
                // A null command counts as unavailable, so the grid shows InactiveColor and dims.
                if (Command?.CanExecute(CommandParameter) ?? false)
                {
                    result = ActiveColor;
                }

                return result;
            }
        }

        /// <summary>
        /// The opacity of when the grid is active or not. 0.8 on inactive, else 1
        /// </summary>
        public double CurrentContentOpacity
        {
            get
            {
                if (Command?.CanExecute(CommandParameter) ?? false)
                {
                    return 1d;
                }

                // Inactive grids stay visible but dimmed to 80 percent; available ones are fully
                // opaque.
                return 0.8d;
            }
        }

        /// <summary>
        /// Called for both Command and CommandParameter, since CanExecute depends on the parameter
        /// and the derived colour and opacity must be re-read.
        /// </summary>
        private static void OnCommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Checks that the bindable is a command grid
            if (!(bindable is CommandGrid cg))
            {
                return;
            }

            // Creates a clean slate
            // Clear up any tapgesturerecognizer holed up on
            cg.GestureRecognizers.Clear();
            // Clearing removes every recognizer on the grid, including ones added in markup, so
            // exactly one tap recognizer carries the current command and parameter.
            cg.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = cg.Command,
                CommandParameter = cg.CommandParameter
            });

            if (!ReferenceEquals(cg._subscribedCommand, cg.Command))
            {
                if (cg._subscribedCommand != null)
                {
                    cg._subscribedCommand.CanExecuteChanged -= cg.OnCanExecuteChanged;
                }

                cg._subscribedCommand = cg.Command;
                if (cg._subscribedCommand != null)
                {
                    cg._subscribedCommand.CanExecuteChanged += cg.OnCanExecuteChanged;
                }
            }

            // The derived properties have no bindable backing, so bindings only refresh when these
            // notifications are raised here.
            cg.OnPropertyChanged(nameof(CurrentContentColor));
            cg.OnPropertyChanged(nameof(CurrentContentOpacity));
        }

        private ICommand _subscribedCommand;

        private void OnCanExecuteChanged(object sender, System.EventArgs e)
        {
            OnPropertyChanged(nameof(CurrentContentColor));
            OnPropertyChanged(nameof(CurrentContentOpacity));
        }

        /// <summary>
        /// Opacity does not depend on the colours, but is notified together with colour so both
        /// refresh as a pair.
        /// </summary>
        private static void OnColorPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Checks that the bindable is a command grid
            if (!(bindable is CommandGrid cg))
            {
                return;
            }

            cg.OnPropertyChanged(nameof(CurrentContentColor));
            cg.OnPropertyChanged(nameof(CurrentContentOpacity));
        }

    }
}
