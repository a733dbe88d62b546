/*
 * Builds the side-menu entries and turns a menu selection into navigation. BuildMenu asks the
 * content repositories and the version service which entries should appear. It runs again when the
 * messenger reports a data reset, changed push data or changed downloaded maps, and each time it
 * replaces Menu as a whole. GetMenuItem gives each entry a navigation delegate; if the view model
 * is locked by default and not bought, it swaps in a locked description and a route to the in-app
 * purchasing page. Setting SelectedMenuItem runs OnSelectedChangedCommand, which clears the
 * selection, closes the flyout and navigates unless the target is already showing.
 */
using JetBrains.Annotations;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;
using AlteTia.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
    public class MasterViewModel : MvxViewModel
    {
        private readonly IAppSettings _settings;
        private readonly IMvxNavigationService _navigationService;
        private readonly IVersionService _versionService;
        private readonly IMapDatabaseRepository _mapDatabaseRepository;
        private readonly ICollectableGroupsDatabaseRepository _collectableGroupsDatabaseRepository;
        private readonly IEnemyDatabaseRepository _enemyDatabaseRepository;
        private readonly IGuideDatabaseRepository _guideDatabaseRepository;
        private readonly ISpeedrunCategoryDatabaseRepository _speedrunCategoryDatabaseRepository;
        private readonly ISpeedrunStepDatabaseRepository _speedrunStepDatabaseRepository;
        private readonly ITipsAndTricksDatabaseRepository _tipsAndTricksDatabaseRepository;
        private readonly IPushDataFileRepository _pushDataFileRepository;
        /// <summary>
        /// Names of view model classes that start locked, filled once in the constructor from
        /// Metadata; GetMenuItem checks them against purchased unlocks, and later BuildMenu runs
        /// reuse the same set.
        /// </summary>
        private readonly HashSet<string> _defaultLockedViewModels;
        private MenuItem[] _menu;
        private MenuItem _selectedMenuItem;

        public MenuItem[] Menu
        {
            get => _menu;
            set
            {
                // Arrays compare by reference, and BuildMenu makes a new array on every run, so
                // each rebuild raises a change even when the entries are identical.
                if (Equals(Menu, value))
                {
                    return;
                }

                _menu = value;
                RaisePropertyChanged(() => Menu);
            }
        }

        public MenuItem SelectedMenuItem
        {
            get => _selectedMenuItem;
            set
            {
                if (Equals(_selectedMenuItem, value))
                {
                    return;
                }

                // The command runs only when the value really changed. The command sets this
                // property back to null, which re-enters this setter and runs the command with
                // null, where it returns at once.
                if (SetProperty(ref _selectedMenuItem, value))
                {
                    OnSelectedChangedCommand.Execute(value);
                }
            }
        }
        
        /// <summary>
        /// Executed by the SelectedMenuItem setter with the newly selected item; a null item does
        /// nothing.
        /// </summary>
        public MvxAsyncCommand<MenuItem> OnSelectedChangedCommand { get; }

        public MasterViewModel(
            [NotNull] IMvxMessenger messenger,
            [NotNull] IAppSettings settings,
            [NotNull] IMvxNavigationService navigationService,
            [NotNull] IVersionService versionService,
            [NotNull] IMapDatabaseRepository mapDatabaseRepository,
            [NotNull] ICollectableGroupsDatabaseRepository collectableGroupsDatabaseRepository,
            [NotNull] IEnemyDatabaseRepository enemyDatabaseRepository,
            [NotNull] IGuideDatabaseRepository guideDatabaseRepository,
            [NotNull] ISpeedrunCategoryDatabaseRepository speedrunCategoryDatabaseRepository,
            [NotNull] ISpeedrunStepDatabaseRepository speedrunStepDatabaseRepository,
            [NotNull] ITipsAndTricksDatabaseRepository tipsAndTricksDatabaseRepository,
            [NotNull] IPushDataFileRepository pushDataFileRepository)
        {
            _settings = settings;
            _navigationService = navigationService;
            _versionService = versionService;
            _mapDatabaseRepository = mapDatabaseRepository;
            _collectableGroupsDatabaseRepository = collectableGroupsDatabaseRepository;
            _enemyDatabaseRepository = enemyDatabaseRepository;
            _guideDatabaseRepository = guideDatabaseRepository;
            _speedrunCategoryDatabaseRepository = speedrunCategoryDatabaseRepository;
            _speedrunStepDatabaseRepository = speedrunStepDatabaseRepository;
            _tipsAndTricksDatabaseRepository = tipsAndTricksDatabaseRepository;
            _pushDataFileRepository = pushDataFileRepository;

            // Must be read before BuildMenu, because GetMenuItem uses it to decide which entries
            // are locked.
            _defaultLockedViewModels = Metadata.GetDefaultLockedViewModels();

            // Fills Menu once at construction; later rebuilds come from the AppEvent subscription
            // below.
            BuildMenu();

            OnSelectedChangedCommand = new MvxAsyncCommand<MenuItem>(async (item) =>
            {
                // Only perform navigation on valid menu items
                if (item == null)
                {
                    return;
                }

                // If a menu item, that opens a map, is selected, 
                // we want to be able to click on it again after we've selected another one inbetween this time.
                SelectedMenuItem = null;

                // Minimize the menu to open the active viewmodel, that is already opened if it is already the correct one
                var mainPage = Application.Current.MainPage;
                // Closes the flyout whether it is the main page itself or the current page inside
                // a wrapping NavigationPage; any other main page is left as it is.
                switch (mainPage)
                {
                    case FlyoutPage masterPage:
                        masterPage.IsPresented = false;
                        break;
                    case NavigationPage navPage when navPage.CurrentPage is FlyoutPage masterPage:
                        masterPage.IsPresented = false;
                        break;
                }

                // The view model currently shown decides whether navigation is skipped below.
                var activeModel = FormsApp.GetCurrentActiveViewModel();

                // Special case for map: we look at the key, but we got to compare if both are maps
                if (item.ViewModelType == typeof(MapViewModel) && activeModel is MapViewModel m)
                {
                    // only open new map if it's not the current one
                    if (m.SelectedMap == item.AdditionalData)
                    {
                        // The same map is already open, so nothing happens; a different map falls
                        // through to navigation.
                        return;
                    }
                }

                else if (activeModel.GetType() == item.ViewModelType)
                {
                    // Do not open the view model if it is already active
                    return;
                }

                // Example: choosing the statistics entry while statistics is active returns above,
                // but choosing it from the settings page reaches this call. The call runs the
                // entry's delegate, which is the default navigation to ViewModelType or, for a
                // locked entry, the purchasing page.
                await item.NavigationFunction(item);
            });

            // MvxReference.Strong makes the messenger hold the handler strongly, so the lambda is
            // not collected while subscribed.
            messenger.Subscribe<AppEvent>(e =>
            {
                // Only these three events rebuild the menu; any other AppEvent is ignored.
                if (e.Event is AppEvent.OccuredEvent.DataReset or AppEvent.OccuredEvent.PushDataChanged or AppEvent.OccuredEvent.DownloadedMapsChanged)
                {
                    BuildMenu();
                }
            }, MvxReference.Strong);
        }

        /// <summary>
        /// Builds a fresh list in a fixed order and assigns it to Menu, which raises
        /// PropertyChanged for the bound view. Database-backed entries appear only when their
        /// repository reports at least one entry; equipment, statistics, settings, help and
        /// information are added unconditionally.
        /// </summary>
        private void BuildMenu()
        {
            var menuList = new List<MenuItem>();

            if (_collectableGroupsDatabaseRepository.GetEntryCount() > 0)
            {
                menuList.Add(GetMenuItem<CollectableRootViewModel>("Checklist.png", AppResources.CollectableRootPage_Title));
            }

            menuList.Add(GetMenuItem<EquipmentRootViewModel>("Equipment.png", AppResources.EquipmentRootPage_Title));

            if (_enemyDatabaseRepository.GetEntryCount() > 0)
            {
                menuList.Add(GetMenuItem<EnemyRootViewModel>("Enemy.png", AppResources.EnemyRootPage_Title));
            }

            if (_guideDatabaseRepository.Count() > 0)
            {
                menuList.Add(GetMenuItem<GuideSelectionViewModel>("Guide.png", AppResources.GuideSelectionPage_Title));
            }

            // Materialized once so that the count check and the key projection below reuse the
            // same result.
            var categories = _speedrunCategoryDatabaseRepository
                .GetAll()
                .ToList();

            if (categories.Count > 0)
            {
                // The speedrun page needs at least one step across all category keys, while the
                // leaderboard only needs a category. Example: two categories with zero steps give
                // the leaderboard entry but not the speedrun entry.
                if (_speedrunStepDatabaseRepository.StepCountForCategories(categories.Select(c => c.Key).ToArray()) > 0)
                {
                    menuList.Add(GetMenuItem<SpeedrunViewModel>("Speedrun.png", AppResources.SpeedrunPage_Title));
                }

                menuList.Add(GetMenuItem<SpeedrunLeaderboardRootViewModel>("SpeedrunLeaderboard.png", AppResources.SpeedrunLeaderboardRootPage_Title));
            }

            if (_tipsAndTricksDatabaseRepository.GetEntryCount() > 0)
            {
                menuList.Add(GetMenuItem<TipsAndTricksViewModel>("Tips.png", AppResources.TipsAndTricksPage_Title));
            }

            menuList.Add(GetMenuItem<StatisticViewModel>("Statistics.png", AppResources.StatisticPage_Title));

            if (_pushDataFileRepository.Count() > 0)
            {
                menuList.Add(GetMenuItem<PushMessageHistoryViewModel>("Push.png", AppResources.PushMessageHistoryPage_Title));
            }

            menuList.Add(GetMenuItem<SettingsViewModel>("Settings.png", AppResources.SettingsPage_Title));

            // Purchase and sponsor entries are added only where the version service allows in-app
            // purchases.
            if (_versionService.CanUseInAppPurchases())
            {
                menuList.Add(GetMenuItem<InAppPurchasingRootViewModel>("InAppPurchasing.png", AppResources.InAppPurchasingPage_Title));
                menuList.Add(GetMenuItem<SponsorRootViewModel>("Sponsor.png", AppResources.SponsorRootPage_Title));
            }

            menuList.Add(GetMenuItem<HelpViewModel>("Help.png", AppResources.HelpPage_Title));
            // The app version string becomes this entry's description, so it is still shown after
            // the lock prefix if the information page is locked.
            menuList.Add(GetMenuItem<InformationViewModel>("Info.png", AppResources.InformationPage_Title, _versionService.GetAppVersion()));
            
            Menu = menuList.ToArray();
        }

        /// <summary>
        /// Creates one entry for TViewModel. Without a navigationFunction it uses a default that
        /// navigates to the ViewModelType of the item it receives at call time, which here is
        /// TViewModel.
        /// </summary>
        private MenuItem GetMenuItem<TViewModel>(string icon, string title, string description = null, Func<MenuItem, Task> navigationFunction = null)
        {
#pragma warning disable RCS1118 // Unused initial static value. Mark local variable as const.
            if (navigationFunction == null)
#pragma warning restore RCS1118 // Unused initial static value. Mark local variable as const.
            {
                navigationFunction = async (item) =>
                {
                    await _navigationService.Navigate(item.ViewModelType);
                };
            }

            var viewModelName = typeof(TViewModel).Name;

            // Check if menu viewmodel is unlocked
            var viewModelAccessAllowed = !_defaultLockedViewModels.Contains(viewModelName) || _settings.PurchasedUnlocks.Any(u => u == "viewModel:" + viewModelName);

            // A locked entry keeps its icon, title and type, but its description gets a lock
            // symbol and the localized locked text in front. Its delegate ignores
            // navigationFunction and opens the in-app purchasing page. Example: the version
            // description becomes lock, label, colon, version; a null or empty description leaves
            // just lock and label.
            return viewModelAccessAllowed
                ? new MenuItem
                {
                    Icon = icon,
                    Title = title,
                    Description = description,
                    ViewModelType = typeof(TViewModel),
                    NavigationFunction = navigationFunction
                }

                : new MenuItem
                {
                    Icon = icon,
                    Title = title,
                    Description = !string.IsNullOrEmpty(description)
                        ? "🔒 " + AppResources.MasterViewModel_Locked + ": " + description
                        : "🔒 " + AppResources.MasterViewModel_Locked,
                    ViewModelType = typeof(TViewModel),
                    NavigationFunction = item => _navigationService.Navigate<InAppPurchasingRootViewModel>()
                };
        }
    }

    /// <summary>
    /// Plain data for one menu entry. The MasterViewModel command compares ViewModelType with the
    /// active view model, and AdditionalData with the shown map, before calling NavigationFunction.
    /// </summary>
    public class MenuItem
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public Type ViewModelType { get; set; }
        public Func<MenuItem, Task> NavigationFunction { get; set; }
        /// <summary>
        /// Compared with MapViewModel.SelectedMap to tell map entries apart, since map entries
        /// share one view model type.
        /// </summary>
        public string AdditionalData { get; set; }
    }
}
