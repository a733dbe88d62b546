/*
 * Runs a speedrun timer page. Initialize loads the categories, SelectRunCommand loads the ordered
 * steps of the selected category, and NextStepCommand moves through them while a Stopwatch
 * measures the run. A BackgroundWorker loop wakes every 100 ms and writes the formatted elapsed
 * time to the active step and to TotalTime. Each step change pushes a closure that reverses it
 * onto an undo stack, and UndoCommand pops it. While a run is timing, navigation away from the
 * page is held back until the user confirms it. SpeedrunStepWrapperViewModel wraps each step with
 * active, done and time state, and a colour and opacity that follow from that state.
 */
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
    public class SpeedrunViewModel : MvxViewModel, IInterceptNavigationViewModel
    {
        /// <summary>
        /// Its DoWork loop keeps refreshing times while _runIsActive is true. IsBusy is also the
        /// "run in progress" test used by step toggling, CanUndo and play/pause.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker();
        private readonly IUserDialogs _userDialogs;
        private readonly IAppSettings _settings;
        private readonly ICoreService _coreService;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Supplies every elapsed time shown. Stopping it pauses the run without ending the worker
        /// loop. It is reset only when a new run starts in OnNextStepCommandExecute.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private readonly ISpeedrunCategoryDatabaseRepository _categoryDatabaseRepository;
        private readonly ISpeedrunStepDatabaseRepository _stepDatabaseRepository;

        //The following buffers the history for undo operations
        private Stack<Action> _undoStack = new Stack<Action>();
        /// <summary>
        /// Holds the new-page navigation that opened the confirm dialog. It is replayed on Yes and
        /// dropped on No. Requests that arrive while that dialog is open are not queued.
        /// </summary>
        private readonly Queue<IMvxNavigateEventArgs> _navigationStackIntercepted = new Queue<IMvxNavigateEventArgs>();

        //Flag for ensuring, that we are not going pages and stuff
        //while the run page is busy
        private bool _runIsActive = false;
        /// <summary>
        /// Set again each time the view appears and cleared when the user agrees to leave, so the
        /// replayed navigation or the close call is not prompted a second time.
        /// </summary>
        private bool _isDirty = true;
        /// <summary>
        /// Keeps a second confirm dialog from opening while one is still shown.
        /// </summary>
        private bool _isNavigationInterceptionPending = false;
        /// <summary>
        /// Equals what GetCurrentTimeElapsed produces at zero elapsed time. It is also the starting
        /// Time of every step wrapper.
        /// </summary>
        internal const string DEFAULT_TIME = "0:00.0";

        private SpeedrunCategory[] availableCategories;
        private SpeedrunCategory selectedCategory;
        private bool speedrunIsSelected;
        private SpeedrunStepWrapperViewModel[] steps;
        private string totalTime = DEFAULT_TIME;
        private string nextStepText = AppResources.SpeedrunViewModel_NextStepText_StartRun;
        private string playPauseIcon = "Pause.png";
        private string playPauseText = AppResources.SpeedrunViewModel_PlayPauseText_Pause;

        /// <summary>
        /// All available categories for example: "Any%", "all Collectibles".
        /// </summary>
        public SpeedrunCategory[] AvailableCategories
        {
            get => availableCategories;

            private set
            {
                // Equals compares array references, so assigning a new array always raises the
                // change, even when its contents are the same.
                if (Equals(AvailableCategories, value)) return;

                availableCategories = value;
                RaisePropertyChanged(() => AvailableCategories);
            }
        }

        /// <summary>
        /// Indicates, the currently displayed category for example: "Any%".
        /// </summary>
        public SpeedrunCategory SelectedCategory
        {
            get => selectedCategory;

            set
            {
                if (Equals(selectedCategory, value)) return;

                selectedCategory = value;
                RaisePropertyChanged(() => SelectedCategory);
            }
        }

        /// <summary>
        /// Indicates, if a speedrun category (<see cref="SelectedCategory"/>) was 
        /// selected and the steps are beeing displayed.
        /// </summary>
        public bool SpeedrunIsSelected
        {
            get => speedrunIsSelected;

            private set
            {
                if (speedrunIsSelected == value) return;

                speedrunIsSelected = value;
                RaisePropertyChanged(() => SpeedrunIsSelected);
            }
        }

        /// <summary>
        /// The speedrun steps to display as ordered collection.
        /// </summary>
        public SpeedrunStepWrapperViewModel[] Steps
        {
            get => steps;

            private set
            {
                if (Equals(Steps, value)) return;

                steps = value;
                RaisePropertyChanged(() => Steps);
            }
        }

        /// <summary>
        /// Contains the total time for the current run formatted as string.
        /// </summary>
        public string TotalTime
        {
            get => totalTime;
            set
            {
                // The worker writes the same string every 100 ms while the stopwatch is paused;
                // the ordinal check keeps those writes from raising change events.
                if (string.Equals(totalTime, value, StringComparison.Ordinal)) return;

                totalTime = value;
                RaisePropertyChanged(() => TotalTime);
            }
        }

        /// <summary>
        /// Gets an indicating text, when the next step selection will happen,
        /// 
        ///  >>>> Start run -> Start run -> Next Step -> Next step -> Finalize -> Reset <<<<
        /// </summary>
        public string NextStepText
        {
            get => nextStepText;

            private set
            {
                if (string.Equals(nextStepText, value, StringComparison.Ordinal)) return;

                nextStepText = value;
                RaisePropertyChanged(() => NextStepText);
            }
        }

        /// <summary>
        /// Gets the current play/pause icon text.
        /// </summary>
        public string PlayPauseIcon
        {
            get => playPauseIcon;

            private set
            {
                if (string.Equals(playPauseIcon, value, StringComparison.Ordinal)) return;

                playPauseIcon = value;
                RaisePropertyChanged(() => PlayPauseIcon);
            }
        }

        /// <summary>
        /// Gets the current play/pause button text.
        /// </summary>
        public string PlayPauseText
        {
            get => playPauseText;

            private set
            {
                if (string.Equals(playPauseText, value, StringComparison.Ordinal)) return;

                playPauseText = value;
                RaisePropertyChanged(() => PlayPauseText);
            }
        }

        /// <summary>
        /// Gets a value, indicating if there are any undo operations on the <see cref="_undoStack"/>
        /// and if the current run is running.
        /// </summary>
        public bool CanUndo => _undoStack.Any() && _backgroundWorker.IsBusy;

        /// <summary>
        /// Indicating, that this class intends to intercept any navigation to new pages.
        /// </summary>
        public bool InterceptNewPageNavigation => true;

        /// <summary>
        /// Indicating, that this class intends to intercept any back navigation.
        /// </summary>
        public bool InterceptBackNavigation => true;

        /// <summary>
        /// Gets a value, indicating, that the current speedrun was selected
        /// and steps have been completed. But there might have been a return 
        /// to the start page, which resulted in restoring the selected speedrun values.
        /// </summary>
        public bool IsDirty => _isDirty && _stopwatch.IsRunning;

        /// <summary>
        /// Selects a run by id and prepares the speedrun collection,
        /// for iteration.
        /// </summary>
        public MvxAsyncCommand SelectRunCommand { get; }

        /// <summary>
        /// Steps to the upcoming step.
        /// </summary>
        public MvxCommand NextStepCommand { get; }

        /// <summary>
        /// Toggles the given speedrun step state.
        /// </summary>
        public MvxCommand<SpeedrunStepWrapperViewModel> ToggleStepStateCommand { get; }

        /// <summary>
        /// Exectues any undo operation on the <see cref="_undoStack"/>.
        /// </summary>
        public MvxCommand UndoCommand { get; }

        /// <summary>
        /// Pauses or continues the speedrun timer.
        /// </summary>
        public MvxCommand PlayPauseCommand { get; }

        /// <summary>
        /// Raised with the step the view should bring into view: the first step after loading, the
        /// newly active step after advancing, and the restored step after an undo.
        /// </summary>
        public event ScrollToStepHandler ScrollToStep;

        public SpeedrunViewModel(
            IUserDialogs userDialogs, IAppSettings settings,
            ICoreService coreService, IMvxNavigationService navigationService,
            ISpeedrunCategoryDatabaseRepository categoryDatabaseRepository,
            ISpeedrunStepDatabaseRepository stepDatabaseRepository)
        {
            _userDialogs = userDialogs;
            _settings = settings;
            _coreService = coreService;
            _navigationService = navigationService;

            _categoryDatabaseRepository = categoryDatabaseRepository;
            _stepDatabaseRepository = stepDatabaseRepository;

            // Runs off the UI thread until _runIsActive is cleared, either after the last step or
            // by confirmed back navigation. Each pass stamps the current elapsed time on the
            // active step and on the total.
            _backgroundWorker.DoWork += (sender, e) =>
            {
                while (_runIsActive)
                {
                    var currentRunTime = GetCurrentTimeElapsed();
                    var currentStep = Steps.FirstOrDefault(s => s.IsActive);

                    if (currentStep != null)
                    {
                        currentStep.Time = currentRunTime;

                        // Once the text reads Finalize this check is skipped. Before that, the
                        // text switches when every step except the active one is done. For
                        // example, with steps A, B and C, if A and B are done and C is active, the
                        // next press will finish the run.
                        if (NextStepText != AppResources.SpeedrunViewModel_NextStepText_Finalize)
                        {
                            if (Steps.Except(new[] { currentStep }).All(s => s.IsDone))
                            {
                                this.NextStepText =
                                    AppResources.SpeedrunViewModel_NextStepText_Finalize;
                            }
                        }
                    }

                    TotalTime = currentRunTime;
                    // A 100 ms pause matches the single tenths digit in the formatted time.
                    System.Threading.Thread.Sleep(100);
                }
            };

            // Fires after the loop exits. Refreshing every binding and showing the reset text
            // prepares the next NextStepCommand press to restart the run.
            _backgroundWorker.RunWorkerCompleted += (sender, e) =>
            {
                RaiseAllPropertiesChanged();
                this.NextStepText = AppResources.SpeedrunViewModel_NextStepText_ResetRun;
            };

            SelectRunCommand = new MvxAsyncCommand(OnSelectRunCommandExecute);
            NextStepCommand = new MvxCommand(OnNextStepCommandExecute);
            ToggleStepStateCommand = new MvxCommand<SpeedrunStepWrapperViewModel>(OnToggleStepStateCommandExecute);
            // Its can-execute test checks only the stack, unlike CanUndo, which also requires a
            // running worker.
            UndoCommand = new MvxCommand(OnUndoCommandExecute, () => _undoStack.Any());
            PlayPauseCommand = new MvxCommand(OnPlayPauseCommandExecute);
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Because of ConfigureAwait(false), the assignments below may run off the original
            // synchronization context.
            var availableCategories = await _categoryDatabaseRepository.GetAllAsync()
                .ConfigureAwait(false);
            this.AvailableCategories = availableCategories.ToArray();
            // Null when the repository returns no categories.
            this.SelectedCategory = this.AvailableCategories.FirstOrDefault();
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // Keeps the screen awake while a run's steps are shown. Leaving the page restores the
            // user's setting.
            if (this.SpeedrunIsSelected) _coreService.DisableSleepmode(true);
            // Coming back to the page makes navigation prompts active again after an earlier
            // confirmation cleared the flag.
            _isDirty = true;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            _coreService.DisableSleepmode(_settings.KeepScreenActive);
        }

        public void ShouldNavigateNewPage(IMvxNavigateEventArgs args)
        {
            // A prompt appears only while the flag is set, the stopwatch is running (not paused or
            // finished), and no dialog is open. Otherwise the method returns without queueing
            // anything.
            if (this.IsDirty && !_isNavigationInterceptionPending)
            {
                //Queue the intercepted NewPage navigation events.
                this._navigationStackIntercepted.Enqueue(args);
                _isNavigationInterceptionPending = true;

                _userDialogs.Confirm(new ConfirmConfig
                {
                    Title = AppResources.AlertDialog_Title_SecurityQuestion,
                    Message = AppResources.SpeedrunViewModel_ShouldNavigateNewPage_WarningMessage,
                    OkText = AppResources.AlertDialog_Action_Yes,
                    CancelText = AppResources.AlertDialog_Action_No,
                    OnAction = (result) =>
                    {
                        _isNavigationInterceptionPending = false;
                        if (result)
                        {
                            // Clearing the flag first makes IsDirty false, so each replayed
                            // navigation passes back through this method without another prompt.
                            this._isDirty = false;
                            //Dequeue all 
                            while (this._navigationStackIntercepted.Any())
                            {
                                _navigationService.Navigate(this._navigationStackIntercepted
                                    .Dequeue().ViewModel);
                            }
                        }
                        else
                        {
                            _navigationStackIntercepted.Clear();
                        }
                    }
                });
            }
        }

        public void ShouldNavigateBack()
        {
            if (this.IsDirty && !_isNavigationInterceptionPending)
            {
                _isNavigationInterceptionPending = true;

                _userDialogs.Confirm(new ConfirmConfig
                {
                    Title = AppResources.AlertDialog_Title_SecurityQuestion,
                    Message = AppResources.SpeedrunViewModel_ShouldNavigateBack_WarningMessage,
                    OkText = AppResources.AlertDialog_Action_Yes,
                    CancelText = AppResources.AlertDialog_Action_No,
                    OnAction = (result) =>
                    {
                        _isNavigationInterceptionPending = false;
                        if (result)
                        {
                            this._isDirty = false;
                            // Ends the worker loop before the page closes, so the timer does not
                            // keep writing to a closed view model.
                            _runIsActive = false;
                            _navigationService.Close(this);
                        }
                    }
                });
            }
        }

        private async Task OnSelectRunCommandExecute()
        {
            this.SpeedrunIsSelected = true;

            var steps = await _stepDatabaseRepository.GetAllAsync().ConfigureAwait(false);

            // Keeps only steps of the selected category, sorted by Order. Each step gets a fresh
            // wrapper, which is not active, not done and shows DEFAULT_TIME, so reloading also
            // wipes the state of the last run.
            this.Steps = steps
                .Where(s => s.CategoryKey == SelectedCategory.Key)
                .OrderBy(s => s.Order)
                .Select(s => new SpeedrunStepWrapperViewModel(s))
                .ToArray();

            if (this.Steps.Any())
            {
                this.ScrollToStep?.Invoke(this, this.Steps.First());
            }
        }

        /// <summary>
        /// Example with steps A, B and C. The first press activates A and starts the timer. The
        /// second marks A done and activates B. The third does the same for C. The fourth marks C
        /// done, finds no next step and stops the run. The next press sees every step done and
        /// reloads. An empty step list also counts as all done.
        /// </summary>
        private void OnNextStepCommandExecute()
        {
            //Check if the last run was completed, and if so
            //clear step state and just refetch all steps (aka restarting the run)
            if (Steps.All(s => s.IsDone))
            {
                // Not awaited, so Steps is replaced whenever the reload finishes, and the lines
                // below can still see the finished array.
                SelectRunCommand.ExecuteAsync();

                _undoStack.Clear();
                TotalTime = DEFAULT_TIME;
                NextStepText = AppResources.SpeedrunViewModel_NextStepText_StartRun;

                PlayPauseIcon = "Pause.png";
                PlayPauseText = AppResources.SpeedrunViewModel_PlayPauseText_Pause;

                RaiseAllPropertiesChanged();
            }

            var activeStep = Steps.FirstOrDefault(s => s.IsActive);
            // Read before the active step changes. Since active steps are excluded, this is the
            // first step that is neither active nor done.
            var nextStep = Steps.FirstOrDefault(s => !s.IsActive && !s.IsDone);

            if (activeStep != null)
            {
                activeStep.IsActive = false;
                activeStep.IsDone = true;
            }

            if (nextStep != null)
            {
                nextStep.IsActive = true;
                //Raise the scroll event for this step
                ScrollToStep?.Invoke(this, nextStep);
            }

            // Only a hand-over between two steps is undoable. Starting the first step and
            // finishing the last push nothing.
            if (activeStep != null && nextStep != null)
            {
                PushToUndoStack(() =>
                {
                    nextStep.IsActive = false;
                    activeStep.IsActive = true;
                    activeStep.IsDone = false;

                    ScrollToStep?.Invoke(this, activeStep);
                });
            }

            // A new run starts only when no worker is running and a step was just activated.
            // Resetting first makes its times count from zero.
            if (!_backgroundWorker.IsBusy && nextStep != null)
            {
                _stopwatch.Reset();
                _runIsActive = true;

                _stopwatch.Start();
                _backgroundWorker.RunWorkerAsync();
                this.NextStepText = AppResources.SpeedrunViewModel_NextStepText_NextStep;
            }
            else if (_backgroundWorker.IsBusy && nextStep == null)
            {
                //Stop the timer and do not close the loop (_undoStack)
                //just yet...
                _stopwatch.Stop();
                // The loop in DoWork sees this and exits, which fires RunWorkerCompleted. The undo
                // stack stays filled until the run restarts.
                _runIsActive = false;
            }
        }

        /// <summary>
        /// Marks an open step done, stamping the current time on it, or reopens a done step,
        /// resetting its time. Each change pushes its reversal onto the undo stack.
        /// </summary>
        private void OnToggleStepStateCommandExecute(SpeedrunStepWrapperViewModel step)
        {
            //Do not allow updating steps if the run is not active
            if (!_backgroundWorker.IsBusy) return;

            if (!step.IsDone)
            {
                step.IsActive = false;
                step.IsDone = true;

                // Uses the same stopwatch reading as the worker loop, so a step ticked out of
                // order records the time at which it was ticked.
                step.Time = GetCurrentTimeElapsed();

                //This is only possible if this step is part of the last phase of the run
                //where just a single or few steps are left
                if (Steps.All(s => !s.IsActive))
                {
                    //Make the next undone step currently active
                    var nextStep = Steps.FirstOrDefault(s => !s.IsActive && !s.IsDone);
                    // If no undone step remains, nothing becomes active and no undo entry is
                    // pushed, but the stopwatch keeps running.
                    if (nextStep != null)
                    {
                        nextStep.IsActive = true;
                        //Raise the scroll event for this step
                        ScrollToStep?.Invoke(this, nextStep);
                    }

                    //Push to undo stack
                    if (nextStep != null)
                    {
                        // Undo gives the active role back to the toggled step and reopens it. The
                        // worker then overwrites its stamped time on its next pass.
                        this.PushToUndoStack(() =>
                        {
                            nextStep.IsActive = false;
                            step.IsActive = true;
                            step.IsDone = false;

                            //Raise the scroll event for this step
                            ScrollToStep?.Invoke(this, step);
                        });
                    }
                }
                //Push to undo stack
                else this.PushToUndoStack(() =>
                {
                    // Another step is still active here, so undoing only reopens this step and
                    // clears its time.
                    step.IsDone = false;
                    step.Time = DEFAULT_TIME;
                });
            }
            else
            {
                // The time is captured before it is reset, so the undo can restore the step
                // exactly.
                var currentTime = step.Time;

                //Push to undo stack
                this.PushToUndoStack(() =>
                {
                    step.IsDone = true;
                    step.Time = currentTime;
                });

                //Then actually perform the action
                step.IsDone = false;
                step.Time = DEFAULT_TIME;
            }
        }

        private void OnUndoCommandExecute()
        {
            if (_undoStack.Any())
            {
                // Pops the most recent change and runs its reversal, so changes are undone in
                // reverse order.
                _undoStack.Pop()();
            }

            this.RaisePropertyChanged(() => this.CanUndo);
        }

        /// <summary>
        /// Pauses a timing run, or resumes a paused one while the worker is busy. With no run in
        /// progress nothing happens.
        /// </summary>
        private void OnPlayPauseCommandExecute()
        {
            if (_stopwatch.IsRunning)
            {
                _stopwatch.Stop();
                PlayPauseIcon = "Play.png";
                PlayPauseText = AppResources.SpeedrunViewModel_PlayPauseText_Continue;
            }
            else if (_backgroundWorker.IsBusy)
            {
                // Start continues from the elapsed time at which it stopped, so paused time is not
                // counted.
                _stopwatch.Start();
                PlayPauseIcon = "Pause.png";
                PlayPauseText = AppResources.SpeedrunViewModel_PlayPauseText_Pause;
            }
        }

        private void PushToUndoStack(Action action)
        {
            _undoStack.Push(action);
            // CanUndo is computed, so its change must be raised by hand for bindings to refresh.
            RaisePropertyChanged(() => this.CanUndo);
        }

        private string GetCurrentTimeElapsed()
        {
            var ts = _stopwatch.Elapsed;
            // Pads milliseconds to three digits and keeps the first one, giving tenths. For
            // example, 45 ms gives "045", so "0", and 987 ms gives "9".
            var tenth = String.Format("{0:D3}", ts.Milliseconds).Substring(0, 1);
            string currentTime;

            // The comparisons are strict, so exactly one hour falls to the minutes branch as
            // "60:00.0". Examples: 75.4 s gives "1:15.4", 1 h 2 min 3.4 s gives "1:02:03.4", and 1
            // day 2 h gives "1.02:00:00.0".
            if (ts.TotalDays > 1)
            {
                currentTime = String.Format(
                    "{0}.{1:D2}:{2:D2}:{3:D2}.{4}", (int)ts.TotalDays,
                    ts.Hours, ts.Minutes, ts.Seconds, tenth);
            }
            else if (ts.TotalHours > 1)
            {
                currentTime = String.Format(
                    "{0}:{1:D2}:{2:D2}.{3}", (int)ts.TotalHours,
                    ts.Minutes, ts.Seconds, tenth);
            }
            else
            {
                currentTime = String.Format(
                    "{0}:{1:D2}.{2}", (int)ts.TotalMinutes,
                    ts.Seconds, tenth);
            }

            return currentTime;
        }
    }

    /// <summary>
    /// Adds the run state to one SpeedrunStep. Each setter raises changes for the derived colour
    /// and opacity as well as for itself.
    /// </summary>
    public class SpeedrunStepWrapperViewModel : INotifyPropertyChanged
    {
        private bool isActive;
        private bool isDone;
        private string time = SpeedrunViewModel.DEFAULT_TIME;

        public SpeedrunStep Step { get; }

        public bool IsDone
        {
            get => isDone;
            set
            {
                if (isDone == value) return;

                isDone = value;
                // BackgroundColor depends on IsDone, so it must be re-read whenever IsDone
                // changes.
                this.OnPropertyChanged(nameof(BackgroundColor));
                this.OnPropertyChanged(nameof(IsDone));
            }
        }

        public bool IsActive
        {
            get => isActive;
            set
            {
                if (isActive == value) return;

                isActive = value;
                this.OnPropertyChanged(nameof(BackgroundColor));
                // IsActive feeds both BackgroundColor and Opacity, so both are raised along with
                // it.
                this.OnPropertyChanged(nameof(Opacity));
                this.OnPropertyChanged(nameof(IsActive));
            }
        }

        public string Time
        {
            get => time;

            set
            {
                if (string.Equals(time, value, StringComparison.Ordinal)) return;

                time = value;
                this.OnPropertyChanged(nameof(Time));
            }
        }


        public Color BackgroundColor
        {
            get
            {
                // Read from the application resources on every get. Active and done steps share
                // the highlight colour and are told apart only by opacity.
                Color backgroundColor = (Color)Application.Current.Resources["DarkerBackgroundColor"];
                if (IsActive || IsDone)
                {
                    backgroundColor = (Color)Application.Current.Resources["ActiveColor"];
                }

                return backgroundColor;
            }
        }

        public float Opacity
        {
            get
            {
                // Only the active step is fully opaque. Done and pending steps are dimmed to 0.6.
                if (IsActive)
                {
                    return 1.0f;
                }
                else
                {
                    return 0.6f;
                }
            }
        }

        public SpeedrunStepWrapperViewModel(SpeedrunStep step)
        {
            this.Step = step;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
