/*
 * Each method touches events, properties and constructors of Android widgets and MvvmCross types,
 * so the Xamarin linker sees those members as used and keeps them. Data binding reaches those
 * members only through reflection. The handler bodies serve only to read and write the member that
 * a binding would use.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MvvmCross.Binding.BindingContext;
using MvvmCross.IoC;
using MvvmCross.Logging;
using CompoundButton = Android.Widget.CompoundButton;

namespace AlteTia.Droid
{
    public class LinkerPleaseInclude
    {
        public void Include(Android.Widget.Button button)
        {
            // Reads and writes Text inside the Click handler, keeping both the event and the
            // property.
            button.Click += (s, e) => { button.Text = button.Text + ""; };
        }

        public void Include(Android.Widget.CheckBox checkBox)
        {
            // Referencing CheckedChange together with Checked keeps the pair that two-way binding
            // of the checked state relies on.
            checkBox.CheckedChange += (sender, args) => { checkBox.Checked = !checkBox.Checked; };
        }

        public void Include(Android.Widget.Switch @switch)
        {
            @switch.CheckedChange += (sender, args) => { @switch.Checked = !@switch.Checked; };
        }

        public void Include(View view)
        {
            view.Click += (s, e) =>
            {
                // ReSharper disable once UseStringInterpolation
                view.ContentDescription = view.ContentDescription + "";
            };
        }

        public void Include(TextView text)
        {
            text.AfterTextChanged += (sender, args) => { text.Text = text.Text + ""; };
            // Hint is kept by a direct read and write, outside any handler.
            text.Hint = text.Hint + "";
        }

        public void Include(CheckedTextView text)
        {
            text.AfterTextChanged += (sender, args) => { text.Text = text.Text + ""; };
            text.Hint = text.Hint + "";
        }

        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, args) => { cb.Checked = !cb.Checked; };
        }

        public void Include(SeekBar sb)
        {
            sb.ProgressChanged += (sender, args) =>
            {
                // Keeps both Progress and ProgressChanged.
                sb.Progress = sb.Progress + 1;
            };
        }

        public void Include(RadioGroup radioGroup)
        {
            // References Check and the event's CheckedId, the members a radio group binding needs.
            radioGroup.CheckedChange += (sender, args) => { radioGroup.Check(args.CheckedId); };
        }

        public void Include(RadioButton radioButton)
        {
            radioButton.CheckedChange += (sender, args) => { radioButton.Checked = args.IsChecked; };
        }

        public void Include(RatingBar ratingBar)
        {
            ratingBar.RatingBarChange += (sender, args) => { ratingBar.Rating = 0 + ratingBar.Rating; };
        }

        public void Include(Activity act)
        {
            act.Title = act.Title + "";
        }

        public void Include(INotifyCollectionChanged changed)
        {
            // The interpolation reads every NotifyCollectionChangedEventArgs property, so none of
            // them is trimmed.
            changed.CollectionChanged += (s, e) =>
            {
                // ReSharper disable once UnusedVariable
#pragma warning disable 168
                var foo = $"{e.Action}{e.NewItems}{e.NewStartingIndex}{e.OldItems}{e.OldStartingIndex}";
#pragma warning restore 168
            };
        }

        public void Include(ICommand command)
        {
            command.CanExecuteChanged += (s, e) =>
            {
                // Keeps CanExecuteChanged, CanExecute and Execute, the three members that command
                // binding uses.
                if (command.CanExecute(null))
                    command.Execute(null);
            };
        }

        public void Include(INotifyPropertyChanged changed)
        {
            changed.PropertyChanged += (sender, e) =>
            {
                // ReSharper disable once UnusedVariable
                // ReSharper disable once RedundantAssignment
#pragma warning disable 168
                var test = e.PropertyName;

#pragma warning restore 168
            };
        }

        public void Include(MvxTaskBasedBindingContext context)
        {
            // Keeps both Dispose and the parameterless constructor of the binding context.
            context.Dispose();
            // ReSharper disable once ObjectCreationAsStatement
            new MvxTaskBasedBindingContext().Dispose();
        }

        public void Include(MvxPropertyInjector injector)
        {
            // Only the constructor reference matters; the assigned parameter is never read.
            injector = new MvxPropertyInjector();
        }
    }
}
