// Stand-in for MvvmCross.Commands: sync and async commands with a CanExecute gate; async ones never run twice at once.
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Base;

namespace MvvmCross.Commands
{
    public abstract class MvxCommandBase : ICommand
    {
        private readonly Func<object, bool> _canExecute;

        protected MvxCommandBase(Func<object, bool> canExecute)
        {
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public abstract void Execute(object parameter);

        public void Execute() => Execute(null);

        public void RaiseCanExecuteChanged() => MvxMainThread.Run(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));

        /// <summary>null gives default(T); another type is converted (enums from their name).</summary>
        protected static T Cast<T>(object parameter)
        {
            if (parameter is T value)
                return value;
            if (parameter == null)
                return default;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type.IsEnum ? Enum.Parse(type, parameter.ToString()) : Convert.ChangeType(parameter, type, CultureInfo.InvariantCulture));
        }
    }

    public class MvxCommand : MvxCommandBase
    {
        private readonly Action _execute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
            : base(canExecute == null ? null : new Func<object, bool>(_ => canExecute()))
        {
            _execute = execute;
        }

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute();
        }
    }

    public class MvxCommand<T> : MvxCommandBase
    {
        private readonly Action<T> _execute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
            : base(canExecute == null ? null : new Func<object, bool>(p => canExecute(Cast<T>(p))))
        {
            _execute = execute;
        }

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute(Cast<T>(parameter));
        }

        public void Execute(T parameter) => Execute((object)parameter);
    }

    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly Func<object, Task> _execute;
        private bool _isRunning;

        protected MvxAsyncCommandBase(Func<object, Task> execute) : base(null)
        {
            _execute = execute;
        }

        public override bool CanExecute(object parameter) => !_isRunning && base.CanExecute(parameter);

        public override void Execute(object parameter) => _ = ExecuteAsync(parameter);

        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecute(parameter))
                return;
            _isRunning = true;
            RaiseCanExecuteChanged();
            try
            {
                await _execute(parameter);
            }
            finally
            {
                _isRunning = false;
                RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase
    {
        /// <summary>
        /// Unlike the MvvmCross async command, which also takes a canExecute delegate and a flag
        /// that allows concurrent runs, this one takes only the delegate; CanExecute is false only
        /// while a run is in progress.
        /// </summary>
        public MvxAsyncCommand(Func<Task> execute) : base(_ => execute()) { }
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase
    {
        public MvxAsyncCommand(Func<T, Task> execute) : base(p => execute(Cast<T>(p))) { }

        public Task ExecuteAsync(T parameter) => ExecuteAsync((object)parameter);
    }
}
