using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;

namespace AlteTia.Core.ViewModels
{
    /// <summary>
    /// Represents the view model for a speedrun leaderboard
    /// </summary>
    public class SpeedrunLeaderboardViewModel : MvxViewModel<SpeedrunCategory>
    {
        #region Fields

        private readonly ISpeedrunApiRepository _speedrunApi;

        private bool _isLoading;
        private bool _showMessage;
        private string _message;
        private SpeedrunCategory _category;
        private SpeedrunEntryWrapperViewModel[] _entries;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the boolean indicating whether the view model is loading
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            private set
            {
                if (_isLoading == value) return;

                _isLoading = value;

                // ShowInfo is derived from IsLoading and ShowMessage, so both setters must raise
                // it or bindings to it go stale.
                RaisePropertyChanged(() => ShowInfo);
                RaisePropertyChanged(() => IsLoading);
            }
        }

        /// <summary>
        /// Gets a boolean indicating whether a message should be displayed
        /// </summary>
        public bool ShowMessage
        {
            get => _showMessage;
            private set
            {
                if (_showMessage == value) return;

                _showMessage = value;

                RaisePropertyChanged(() => ShowInfo);
                RaisePropertyChanged(() => ShowMessage);
            }
        }

        /// <summary>
        /// Gets a boolean indicating whether any info should be displayed
        /// </summary>
        public bool ShowInfo => IsLoading || ShowMessage;

        /// <summary>
        /// Gets the message to display 
        /// </summary>
        public string Message
        {
            get => _message;
            private set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal)) return;

                _message = value;

                RaisePropertyChanged(() => Message);
            }
        }

        /// <summary>
        /// Gets the category to display leaderboard entries for
        /// </summary>
        public SpeedrunCategory Category
        {
            get => _category;
            private set
            {
                if (Equals(_category, value)) return;

                _category = value;

                RaisePropertyChanged(() => Category);
            }
        }

        /// <summary>
        /// Gets a collection of leaderboard entries
        /// </summary>
        public SpeedrunEntryWrapperViewModel[] Entries
        {
            get => _entries;
            private set
            {
                // Arrays compare by reference, so a freshly built array always raises a change
                // even with identical contents.
                if (Equals(Entries, value)) return;

                _entries = value;

                RaisePropertyChanged(() => Entries);
            }
        }

        /// <summary>
        /// Raised when the leaderboard entries should be updated
        /// </summary>
        public MvxAsyncCommand UpdateEntriesCommand { get; }

        /// <summary>
        /// Raised when an entry should be shown
        /// </summary>
        public MvxAsyncCommand<SpeedrunEntry> ShowEntryCommand { get; }

        #endregion

        #region Constructors

        public SpeedrunLeaderboardViewModel(
            ISpeedrunApiRepository speedrunApi)
        {
            _speedrunApi = speedrunApi;

            UpdateEntriesCommand = new MvxAsyncCommand(OnUpdateEntriesCommandExecute);
            ShowEntryCommand = new MvxAsyncCommand<SpeedrunEntry>(OnShowEntryCommandExecute);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Prepares the view model to be run
        /// </summary>
        /// <param name="category">The category to display leaderboards for</param>
        public override void Prepare(SpeedrunCategory category)
        {
            Category = category;

            // The returned task is not awaited, so Prepare returns immediately and loading
            // continues in the background; failures are caught inside the handler.
            UpdateEntriesCommand.ExecuteAsync();
        }

        /// <summary>
        /// Raised when the leaderboard entries should be updated
        /// </summary>
        private async Task OnUpdateEntriesCommandExecute()
        {
            try
            {
                // The loading message is shown before the request so the info area is visible
                // while it runs.
                IsLoading = true;
                ShowMessage = true;
                Message = AppResources.ProgressDialog_Loading;

                // After ConfigureAwait(false) the remaining property setters may run off the UI
                // thread.
                var entries = await _speedrunApi.GetEntriesAsync(Category)
                    .ConfigureAwait(false);

                Entries = entries.Select(e => new SpeedrunEntryWrapperViewModel(e)).ToArray();

                // ShowMessage is cleared only on success; on failure it stays true so the
                // exception text set below remains visible.
                ShowMessage = false;
            }
            catch (Exception ex)
            {
                Message = ex.Message;
            }
            finally
            {
                // IsLoading resets on both paths, leaving ShowInfo true only when an error message
                // remains.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Raised when an entry should be shown
        /// </summary>
        /// <param name="entry">The entry to show</param>
        private async Task OnShowEntryCommandExecute(SpeedrunEntry entry)
        {
            // A run with a video opens the video; otherwise the run page is built from the
            // category's game ID and the entry ID.
            var uri = !string.IsNullOrEmpty(entry.Video)
                ? entry.Video
                : $"https://www.speedrun.com/{Category.GameID}/run/{entry.ID}";

            var options = new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = (System.Drawing.Color)(Color)Application.Current.Resources["PrimaryDarkColor"],
                PreferredControlColor = (System.Drawing.Color)(Color)Application.Current.Resources["DefaultTextColor"]
            };

            await Browser.OpenAsync(uri, options);
        }

        #endregion
    }
}
