/*
 * Shows one tab of enemies of a single kind, grouped by category and filterable by text. The
 * navigation parameter gives the kind and the enemies. Prepare stores them and derives the tab
 * title and icon, and Initialize then runs the first search. Each search filters the stored
 * enemies, groups them by category and publishes the groups in Data. ShowEntry lets the root view
 * model ask the page to scroll to a given enemy through the ScrollToEnemy event.
 */
#region Using Directives

using System;
using System.Collections.Generic;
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
    public class EnemyViewModel : MvxViewModel<(EnemyKind, Enemy[])>
    {
        #region Private Data Members

        private readonly IProgressDialog _progressDialog;
        /// <summary>
        /// All enemies passed in by navigation; searches filter this array and never change it.
        /// </summary>
        private Enemy[] _allData;
        private EnemyKind _kind;
        private string _filter;
        private string _title;
        private string _icon;
        private EnemyGroup[] _data;

        #endregion

        #region Public Properties

        /// <summary>
        /// Raised by ShowEntry with the matching instance from _allData; nothing happens if no
        /// handler is attached.
        /// </summary>
        public event ScrollToEnemyHandler ScrollToEnemy;

        public EnemyKind Kind
        {
            get => this._kind;
            private set
            {
                if (this._kind == value)
                {
                    return;
                }

                this._kind = value;
                RaisePropertyChanged(() => this.Kind);
            }
        }

        public string Filter
        {
            get => this._filter;
            set
            {
                if (this._filter != value)
                {
                    this._filter = value;
                    RaisePropertyChanged(() => this.Filter);

                    // Clearing the filter reruns the search at once; other values wait until
                    // SearchCommand is executed.
                    if (string.IsNullOrEmpty(this._filter))
                    {
                        this.SearchCommand.Execute();
                    }
                }
            }
        }

        public string Title
        {
            get => this._title;
            private set
            {
                if (string.Equals(this._title, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._title = value;
                RaisePropertyChanged(() => this.Title);
            }
        }

        public string Icon
        {
            get => this._icon;
            private set
            {
                if (string.Equals(this._icon, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._icon = value;
                RaisePropertyChanged(() => this.Icon);
            }
        }

        public EnemyGroup[] Data
        {
            get => this._data;
            private set
            {
                // Reference comparison: each search builds a new array, so Data raises a change
                // after every search.
                if (Equals(this.Data, value))
                {
                    return;
                }

                this._data = value;
                RaisePropertyChanged(() => this.Data);
            }
        }

        public MvxAsyncCommand SearchCommand { get; }

        #endregion

        #region Ctors

        public EnemyViewModel(IUserDialogs userDialogs)
        {
            this._progressDialog = userDialogs.Progress(new ProgressDialogConfig
            {
                Title = AppResources.ProgressDialog_Loading,
                IsDeterministic = false,
                AutoShow = false
            });

            this.SearchCommand = new MvxAsyncCommand(this.OnSearchCommandExecute);
        }

        #endregion

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so _allData and Kind are set before the first
        /// search. For kind Boss the title is read from the resource key EnemyPage_Boss_Title and
        /// the icon becomes Tab_Boss.png.
        /// </summary>
        public override void Prepare((EnemyKind, Enemy[]) parameter)
        {
            this._allData = parameter.Item2;
            this.Kind = parameter.Item1;
            this.Title = AppResources.ResourceManager.GetString($"EnemyPage_{parameter.Item1}_Title");
            this.Icon = $@"Tab_{parameter.Item1}.png";
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            await this.SearchCommand.ExecuteAsync(null);
        }

        /// <summary>
        /// Matches by Key against the full data rather than the filtered groups, so an enemy hidden
        /// by the current filter is still passed to the event. The event carries this view model's
        /// own instance, not the one passed in.
        /// </summary>
        public void ShowEntry(Enemy entry)
        {
            var target = this._allData.FirstOrDefault(d => d.Key == entry.Key);

            if (target != null)
            {
                ScrollToEnemy?.Invoke(this, target);
            }
        }

        private Task OnSearchCommandExecute()
        {
            try
            {
                // The dialog is shown only once FormsApp reports the application as loaded.
                if (FormsApp.ApplicationLoaded)
                {
                    this._progressDialog.Show();
                }

                if (!string.IsNullOrEmpty(this.Filter))
                {
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Search request",
                        new System.Collections.Generic.Dictionary<string, string>
                        {
                            {"type", nameof(Enemy)},
                            {"filter", this.Filter}
                        });
                }

                // The array is built in full before the finally block hides the dialog. GroupData
                // returns groups in the order their categories first appear, and they are then
                // sorted by CategoryOrder. OrderBy is stable, so groups with equal CategoryOrder
                // keep that first-appearance order, and items keep their incoming order inside
                // each group.
                this.Data = GroupData(this._allData.Where(d => d.DoesMatch(this.Filter)))
                    .OrderBy(e => e.CategoryOrder).ToArray();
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

        /// <summary>
        /// A lazy iterator: nothing is grouped until the caller enumerates it. Each category yields
        /// one EnemyGroup, filled in the order its items appear.
        /// </summary>
        private IEnumerable<EnemyGroup> GroupData(IEnumerable<Enemy> data)
        {
            foreach (IGrouping<string, Enemy> group in data.GroupBy(e => e.Category))
            {
                EnemyGroup groupData = new EnemyGroup();

                foreach (Enemy item in group)
                {
                    groupData.Add(item);
                }

                yield return groupData;
            }
        }
    }
}
