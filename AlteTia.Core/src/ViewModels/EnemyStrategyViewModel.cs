/*
 * Shows the list of enemy strategies with a text filter. Initialize caches every strategy from the
 * repository once and then runs SearchCommand. Each search rebuilds Strategies from that cache, so
 * searching never goes back to the database. The search runs when the command is executed, or on
 * its own when Filter is cleared.
 */
#region Using Directives

using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;
using AlteTia.Core.Services;
using Xamarin.Forms;

#endregion

namespace AlteTia.Core.ViewModels
{
    public class EnemyStrategyViewModel : MvxViewModel
    {
        #region Private Data Members

        private readonly IProgressDialog _progressDialog;
        private readonly IEnemyStrategyDatabaseRepository _databaseRepository;
        private EnemyStrategy[] _allStrategies;
        private string _filter;
        private EnemyStrategy[] _strategies;

        #endregion

        #region Public Properties

        /// <summary>
        /// Only a change to null or empty text runs the search at once; a non-empty filter waits
        /// until SearchCommand is executed.
        /// </summary>
        public string Filter
        {
            get => this._filter;
            set
            {
                if (this._filter != value)
                {
                    this._filter = value;
                    RaisePropertyChanged(() => this.Filter);

                    if (string.IsNullOrEmpty(this._filter))
                    {
                        this.SearchCommand.Execute();
                    }
                }
            }
        }

        public EnemyStrategy[] Strategies
        {
            get => this._strategies;
            private set
            {
                // Equals here compares array references, so any new array from a search raises the
                // change even when its contents are the same.
                if (Equals(this.Strategies, value))
                {
                    return;
                }

                this._strategies = value;
                RaisePropertyChanged(() => this.Strategies);
            }
        }

        public MvxAsyncCommand SearchCommand { get; }

        #endregion

        #region Ctors

        public EnemyStrategyViewModel(
            IUserDialogs userDialogs,
            IEnemyStrategyDatabaseRepository databaseRepository)
        {
            this._databaseRepository = databaseRepository;
            // The dialog is created once, indeterminate and hidden; each search shows and hides
            // it.
            this._progressDialog = userDialogs.Progress(new ProgressDialogConfig
            {
                Title = AppResources.ProgressDialog_Loading,
                IsDeterministic = false,
                AutoShow = false
            });

            this.SearchCommand = new MvxAsyncCommand(this.OnSearchCommandExecute);
        }

        #endregion

        public override async Task Initialize()
        {
            await base.Initialize();

            // The cache must be filled before the first search, since the search reads
            // _allStrategies.
            this._allStrategies = (await this._databaseRepository.GetAllAsync()).ToArray();

            await this.SearchCommand.ExecuteAsync(null);
        }

        /// <summary>
        /// The work is synchronous and ends with an already completed task, so the finally block
        /// hides the dialog before the command's task completes.
        /// </summary>
        private Task OnSearchCommandExecute()
        {
            try
            {
                // The dialog is shown only once FormsApp reports the application as loaded.
                if (FormsApp.ApplicationLoaded)
                {
                    this._progressDialog.Show();
                }

                // Only non-empty filters are sent to analytics.
                if (!string.IsNullOrEmpty(this.Filter))
                {
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Search request",
                        new System.Collections.Generic.Dictionary<string, string>
                        {
                            {"type", nameof(EnemyStrategy)},
                            {"filter", this.Filter}
                        });
                }

                this.Strategies = this._allStrategies.Where(d => d.DoesMatch(this.Filter)).ToArray();

                return Task.CompletedTask;
            }
            finally
            {
                if (this._progressDialog.IsShowing)
                {
                    this._progressDialog.Hide();
                }
            }
        }
    }
}
