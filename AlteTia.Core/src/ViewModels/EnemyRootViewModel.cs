/*
 * Builds the enemy section as tabs and lets callers jump to a specific enemy. Initialize loads
 * every enemy once and splits them by kind into a Normal and a Boss EnemyViewModel, each sorted by
 * name. It adds the strategy tab only when strategies exist, and then sets the static IsLoaded
 * flag. ShowEntryWhenLoaded, which Init calls, waits on that flag before selecting the tab for a
 * kind and asking that tab's view model to scroll to an enemy.
 */
#region Using Directives

using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories;
using AlteTia.Core.Services;
using Xamarin.Forms;

#endregion

namespace AlteTia.Core.ViewModels
{
    public class EnemyRootViewModel : MvxViewModel
    {
        #region Private Data Members

        private readonly MvvmCross.Navigation.IMvxNavigationService _navigationService;
        private readonly IEnemyDatabaseRepository _enemyDatabaseRepository;
        private readonly IEnemyStrategyDatabaseRepository _strategyDatabaseRepository;

        /// <summary>
        /// Static, so every instance and the static ShowEntryWhenLoaded share it. Each new instance
        /// resets it to false in its constructor, and Initialize sets it to true once all tabs have
        /// been navigated to.
        /// </summary>
        internal static bool IsLoaded { get; private set; }

        #endregion

        public EnemyRootViewModel(
            MvvmCross.Navigation.IMvxNavigationService navigationService,
            IEnemyDatabaseRepository enemyDatabaseRepository,
            IEnemyStrategyDatabaseRepository strategyDatabaseRepository)
        {
            IsLoaded = false;

            this._navigationService = navigationService;
            this._enemyDatabaseRepository = enemyDatabaseRepository;
            this._strategyDatabaseRepository = strategyDatabaseRepository;
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Show ViewModel", new System.Collections.Generic.Dictionary<string, string>
            {
                {"viewModel", this.GetType().Name}
            });
        }

        /// <summary>
        /// Both arguments are optional text, and an empty kind means Normal. A non-empty kind must
        /// be an EnemyKind name, because Enum.Parse throws otherwise. The enemy is looked up by its
        /// Type. The task returned by ShowEntryWhenLoaded is not awaited, so Init returns before
        /// the tab switch happens.
        /// </summary>
        public void Init(string kind, string type)
        {
            EnemyKind enemyKind = EnemyKind.Normal;
            Enemy enemy = null;

            if (!string.IsNullOrEmpty(kind))
            {
                enemyKind = (EnemyKind)Enum.Parse(typeof(EnemyKind), kind);
            }

            if (!string.IsNullOrEmpty(type))
            {
                enemy = !string.IsNullOrEmpty(type)
                    ? this._enemyDatabaseRepository.GetFilteredFirst(e => e.Type == type)
                    : null;
            }

            ShowEntryWhenLoaded(enemyKind, enemy);
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            var data = (await this._enemyDatabaseRepository.GetAllAsync()).ToArray();

            await Task.Delay(100);
            // Each Navigate call passes its kind together with an array holding only that kind's
            // enemies sorted by Name, which EnemyViewModel receives in Prepare.
            await this._navigationService.Navigate<EnemyViewModel,
                    (EnemyKind, Enemy[])>((EnemyKind.Normal, data.Where(e => e.Kind == EnemyKind.Normal)
                        .OrderBy(e => e.Name)
                        .ToArray()))
                ;

            await this._navigationService.Navigate<EnemyViewModel, (EnemyKind, Enemy[])>((EnemyKind.Boss, data
                .Where(e => e.Kind == EnemyKind.Boss)
                .OrderBy(e => e.Name)
                .ToArray()));

            // The strategy tab is skipped when the repository reports zero entries.
            if (this._strategyDatabaseRepository.GetEntryCount() > 0)
            {
                await this._navigationService.Navigate<EnemyStrategyViewModel>();
            }

            IsLoaded = true;
        }

        internal static async Task ShowEntryWhenLoaded(EnemyKind kind, Enemy enemy)
        {
            Xamarin.Forms.Page targetPage;

            // The do-while waits at least 250 ms even when IsLoaded is already true, then keeps
            // polling every 250 ms until it is.
            do
            {
                await Task.Delay(250);
            } while (!IsLoaded);

            // Nothing happens unless the active page is a TabbedPage. The current tab is the
            // fallback target, and the first child whose EnemyViewModel has the requested kind
            // replaces it.
            if (FormsApp.GetCurrentActivePage<Xamarin.Forms.TabbedPage>() is TabbedPage tabbedPage)
            {
                targetPage = tabbedPage.CurrentPage;
                var targetViewModel = ((MvvmCross.Forms.Views.MvxContentPage) targetPage).ViewModel as EnemyViewModel;

                foreach (MvvmCross.Forms.Views.MvxContentPage page in tabbedPage.Children.Cast<MvvmCross.Forms.Views.MvxContentPage>())
                {
                    if (page.ViewModel is EnemyViewModel viewModel && viewModel.Kind == kind)
                    {
                        targetPage = page;
                        targetViewModel = viewModel;
                        break;
                    }
                }

                // The tab switch is queued on the main thread, while ShowEntry below runs on the
                // calling thread without waiting for that switch.
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => tabbedPage.CurrentPage = targetPage);

                if (enemy != null)
                {
                    targetViewModel?.ShowEntry(enemy);
                }
            }
        }
    }
}
