/*
 * Drives the interactive map screen. It works out which map to show for the active mode, loads
 * that map's markers, labels, entries and lines from the repositories, applies done-state progress
 * and the user's filter settings, and exposes the result as bindable properties and commands.
 * Prepare or Init picks the map through SetEssentialData, ViewAppeared loads markers and calls
 * UpdateMapEntries, and NavigateToMap repeats that cycle when the user changes map or level.
 * Done-state flows both ways: LoadProgress copies it from the progress JSON in settings onto
 * entries, and OnEntryPropertyChanged writes user toggles back through StoreProgress, with
 * _isProgressLoading keeping the first from triggering the second. The view is driven through the
 * NavigateToMapPosition and UpdateLayerForType events and through messenger messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Extensions;
using AlteTia.Core.Helpers;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
    /// <summary>
    /// The navigation parameter is a map key, handled by Prepare. MapEntries is null before the
    /// first load and again while UpdateMapEntries rebuilds it, and several methods poll for it to
    /// become non-null, so null means "not loaded yet" rather than "no entries".
    /// </summary>
    public class MapViewModel : MvxViewModel<string>
    {
        #region Private Fields

        /// <summary>
        /// Settings hold the active mode, the progress JSON, the filter values, the stored
        /// positions per map and the display switches read by the Show... properties.
        /// </summary>
        private readonly IAppSettings _settings;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxMessenger _messenger;
        private readonly IMvxNavigationService _navigationService;

        private readonly ISQLiteService _databaseService;
        private readonly IModeDatabaseRepository _modeDatabaseRepository;
        private readonly IMapEntryDatabaseRepository _mapEntryDatabaseRepository;
        private readonly IMapLineDatabaseRepository _mapLineDatabaseRepository;
        private readonly IMapLabelDatabaseRepository _mapLabelDatabaseRepository;
        private readonly IMapMarkerDatabaseRepository _mapMarkerDatabaseRepository;
        private readonly IMapDatabaseRepository _mapDatabaseRepository;
        private readonly IMapFilterGroupingDatabaseRepository _mapFilterGroupingDatabaseRepository;
        private readonly IRegionFilterDatabaseRepository _regionFilterDatabaseRepository;
        private readonly ICollectableGroupsDatabaseRepository _collectableGroupsDatabaseRepository;
        private readonly ICollectableGroupsDisplayDatabaseRepository _collectableGroupsDisplayDatabaseRepository;

        /// <summary>
        /// Key of the map actually shown. SetEssentialData can replace the requested key with an
        /// extension target, so this may differ from the key that was passed in.
        /// </summary>
        private String _selectedMap;
        private string _filter;

        /// <summary>
        /// Full set of filter groupings with their current values. MapFilterGroupings exposes only
        /// the groups relevant to the current map, but it reuses the same entry objects, so values
        /// edited in the filter popup are also visible here and are what
        /// OnHideMapFilterCommandExecute saves.
        /// </summary>
        private MapFilterGrouping[] _mapFilterGroupings;

        /// <summary>
        /// Held so UnregisterProgressChangedSubscription can detach the handler; it is set to null
        /// after unsubscribing, so repeated unregister calls do nothing.
        /// </summary>
        private MvxSubscriptionToken _progressChangedSubscriptionToken;
        /// <summary>
        /// Kept so ViewDisappeared can unsubscribe the sleep handler registered in ViewAppeared.
        /// </summary>
        private MvxSubscriptionToken _sleepModeSubscriptionToken;

        /// <summary>
        /// True while OnEntryPropertyChanged is attached to SelectedEntry directly, separate from
        /// the per-entry subscription on MapEntries. The flag keeps the handler from being attached
        /// twice or detached when it was never attached.
        /// </summary>
        private Boolean _selectedEntryEventRegistered = false;
        /// <summary>
        /// True while LoadProgress or LoadSingleProgress writes IsDone. OnEntryPropertyChanged and
        /// StoreProgress return early while it is set, so applying stored progress is not written
        /// back as a user change.
        /// </summary>
        private Boolean _isProgressLoading = false;

        private String TitleProperty = AppResources.MapPage_Title;
        private String AddUserMarkerTooltipProperty;
        private MapCoreSetup MapCoreSetupProperty;
        private MapLabel[] MapLabelsProperty;
        private MapMarker[] MapMarkersProperty;
        private MapEntry[] MapEntriesProperty;
        private MapLine[] MapLinesProperty;
        private UserMarkerType UserMarkerTypeToPlaceProperty;
        private MapEntry SelectedEntryProperty;
        private Boolean IsCollectableProperty;
        private Boolean ShowEntryPopupProperty;
        private MapEntry[] MapEntrySelectionProperty;
        private Boolean ShowEntrySelectionPopupProperty;
        private RegionFilter[] RegionFiltersProperty;
        private MapFilterGrouping[] MapFilterGroupingsProperty;
        private Boolean ShowMapFilterPopupProperty;
        private MapEntry[] SearchResultsProperty = new MapEntry[0];
        private MapLevel[] MapLevelsProperty;
        private Boolean IsLoadedInstanceProperty;
        #endregion

        #region Public Properties

        /// <summary>
        /// StoreMapPosition saves MapPosition.NewInstance() under the current map key. Apart from
        /// its initializer, nothing in this class assigns this property.
        /// </summary>
        public MapSettings.Position MapPosition {get;set;} = new MapSettings.Position();

        public String Title
        {
            get
            {
                return TitleProperty; 
            }
            private set
            {
                if (String.Equals(this.TitleProperty, value, StringComparison.Ordinal))
                    return;

                this.TitleProperty = value;
                this.RaisePropertyChanged(() => this.Title);
            }
        }
        internal String SelectedMap { get { return _selectedMap;} }
        public String AddUserMarkerTooltip
        {
            get
            {
                return AddUserMarkerTooltipProperty;
            }
            private set
            {
                if (String.Equals(this.AddUserMarkerTooltipProperty, value, StringComparison.Ordinal))
                    return;

                this.AddUserMarkerTooltipProperty = value;
                this.RaisePropertyChanged(() => this.AddUserMarkerTooltip);
            }
        }
        /// <summary>
        /// Clearing the text runs SearchCommand, which for an empty filter sets SearchResults to
        /// null and hides the result list. Entering text alone does not search; that waits for
        /// SearchCommand.
        /// </summary>
        public String Filter
        {
            get { return _filter; }
            set
            {
                if (String.Equals(_filter, value, StringComparison.Ordinal))
                    return;

                _filter = value;
                this.RaisePropertyChanged(() => this.Filter);

                if (String.IsNullOrEmpty(_filter))
                {
                    this.SearchCommand.Execute();
                }
            }
        }

        /// <summary>
        /// The setter also notifies the three level flags and NavigateLevelCommand, because
        /// ShowMapLevelIcon and ShowMapLevelButtons read MapCoreSetup.HasLevelNavigation.
        /// </summary>
        public MapCoreSetup MapCoreSetup
        {
            get
            {
                return MapCoreSetupProperty;
            }
            private set
            {
                if (Object.Equals(this.MapCoreSetupProperty, value))
                    return;

                this.MapCoreSetupProperty = value;
                this.RaisePropertyChanged(() => this.ShowMapLevelIcon);
                this.RaisePropertyChanged(() => this.ShowMapLevel);
                this.RaisePropertyChanged(() => this.ShowMapLevelButtons);

                this.RaisePropertyChanged(() => this.NavigateLevelCommand);
                this.RaisePropertyChanged(() => this.MapCoreSetup);
            }
        }

        /// <summary>
        /// Object.Equals compares array references, so assigning a newly built array always raises
        /// PropertyChanged, even when its contents match the old one. The other array properties
        /// behave the same way.
        /// </summary>
        public MapLabel[] MapLabels
        {
            get
            {
                return MapLabelsProperty;
            }
            private set
            {
                if (Object.Equals(this.MapLabels, value))
                    return;

                this.MapLabelsProperty = value;
                this.RaisePropertyChanged(() => this.MapLabels);
            }
        }

        public MapMarker[] MapMarkers
        {
            get
            {
                return MapMarkersProperty;
            }
            private set
            {
                if (Object.Equals(this.MapMarkers, value))
                    return;

                this.MapMarkersProperty = value;
                this.RaisePropertyChanged(() => this.MapMarkers);
            }
        }

        public MapEntry[] MapEntries
        {
            get
            {
                return MapEntriesProperty;
            }
            private set
            {
                if (Object.Equals(this.MapEntries, value))
                    return;

                this.MapEntriesProperty = value;
                this.RaisePropertyChanged(() => this.MapEntries);
            }
        }

        public MapLine[] MapLines
        {
            get
            {
                return MapLinesProperty;
            }
            private set
            {
                if (Object.Equals(this.MapLines, value))
                    return;

                this.MapLinesProperty = value;
                this.RaisePropertyChanged(() => this.MapLines);
            }
        }

        public UserMarkerType UserMarkerTypeToPlace
        {
            get
            {
                return UserMarkerTypeToPlaceProperty;
            }
            private set
            {
                if (this.UserMarkerTypeToPlaceProperty == value)
                    return;

                this.UserMarkerTypeToPlaceProperty = value;
                this.RaisePropertyChanged(() => this.UserMarkerTypeToPlace);
            }
        }

        public MapEntry SelectedEntry
        {
            get
            {
                return SelectedEntryProperty;
            }
            private set
            {
                if (Object.Equals(this.SelectedEntry, value))
                    return;

                this.SelectedEntryProperty = value;
                this.RaisePropertyChanged(() => this.SelectedEntry);
            }
        }
        public Boolean IsCollectable
        {
            get
            {
                return IsCollectableProperty;
            }
            private set
            {
                if (this.IsCollectableProperty == value)
                    return;

                this.IsCollectableProperty = value;
                this.RaisePropertyChanged(() => this.IsCollectable);
            }
        }
        public Boolean ShowEntryPopup
        {
            get
            {
                return ShowEntryPopupProperty;
            }
            private set
            {
                if (this.ShowEntryPopupProperty == value)
                    return;

                this.ShowEntryPopupProperty = value;
                this.RaisePropertyChanged(() => this.ShowEntryPopup);
            }
        }

        public MapEntry[] MapEntrySelection
        {
            get
            {
                return MapEntrySelectionProperty;
            }
            private set
            {
                if (Object.Equals(MapEntrySelection, value))
                    return;

                this.MapEntrySelectionProperty = value;
                this.RaisePropertyChanged(() => this.MapEntrySelection);
            }
        }
        public Boolean ShowEntrySelectionPopup
        {
            get
            {
                return ShowEntrySelectionPopupProperty;
            }
            private set
            {
                if (this.ShowEntrySelectionPopupProperty == value)
                    return;

                this.ShowEntrySelectionPopupProperty = value;
                this.RaisePropertyChanged(() => this.ShowEntrySelectionPopup);
            }
        }

        public RegionFilter[] RegionFilters
        {
            get
            {
                return RegionFiltersProperty;
            }
            private set
            {
                if (Object.Equals(this.RegionFilters, value))
                    return;

                this.RegionFiltersProperty = value;
                this.RaisePropertyChanged(() => this.RegionFilters);
            }
        }
        public MapFilterGrouping[] MapFilterGroupings
        {
            get
            {
                return MapFilterGroupingsProperty;
            }
            private set
            {
                if (Object.Equals(this.MapFilterGroupings, value))
                    return;

                this.MapFilterGroupingsProperty = value;
                this.RaisePropertyChanged(() => this.MapFilterGroupings);
            }
        }
        public Boolean ShowMapFilterPopup
        {
            get
            {
                return ShowMapFilterPopupProperty;
            }
            private set
            {
                if (this.ShowMapFilterPopupProperty == value)
                    return;

                this.ShowMapFilterPopupProperty = value;
                this.RaisePropertyChanged(() => this.ShowMapFilterPopup);
            }
        }

        /// <summary>
        /// ShowSearchResults is derived from this value, so it is notified as well. Both null and
        /// an empty array make it false, which is why hiding and selecting use different values
        /// with the same effect.
        /// </summary>
        public MapEntry[] SearchResults
        {
            get
            {
                return SearchResultsProperty;
            }
            private set
            {
                if (Object.Equals(SearchResults, value))
                    return;

                this.SearchResultsProperty = value;
                this.RaisePropertyChanged(() => this.ShowSearchResults);
                this.RaisePropertyChanged(() => this.SearchResults);
            }
        }
        public Boolean ShowSearchResults { get { return SearchResults != null && SearchResults.Any(); } }

        public MapLevel[] MapLevels
        {
            get
            {
                return MapLevelsProperty;
            }
            private set
            {
                if (Object.Equals(this.MapLevels, value))
                    return;

                this.MapLevelsProperty = value;
                this.RaisePropertyChanged(() => this.MapLevels);
            }
        }

        /// <summary>
        /// The mode is looked up in the repository on every read, so it reflects the current
        /// ActiveMode setting.
        /// </summary>
        public string CurrentActiveMode { get { return _modeDatabaseRepository.GetByKey(_settings.ActiveMode).Name; } }

        /// <summary>
        /// Both flags it combines require MapCoreSetup, so reading any of these level flags before
        /// SetEssentialData has run dereferences null.
        /// </summary>
        public Boolean ShowMapLevel { get { return ShowMapLevelIcon || ShowMapLevelButtons; } }
        /// <summary>
        /// MapLevelSelector is a flag set. For example, Icon|Right shows the icon on the right side
        /// and hides the buttons, because the Buttons bit is not set.
        /// </summary>
        public Boolean ShowMapLevelIcon { get { return (_settings.MapLevelSelector & MapLevelSelector.Icon) == MapLevelSelector.Icon && MapCoreSetup.HasLevelNavigation; } }
        public Boolean ShowMapLevelButtons { get { return (_settings.MapLevelSelector & MapLevelSelector.Buttons) == MapLevelSelector.Buttons && MapCoreSetup.HasLevelNavigation; } }
        public Boolean MapLevelOrientationRight { get { return (_settings.MapLevelSelector & MapLevelSelector.Right) == MapLevelSelector.Right; } }
        /// <summary>
        /// These pass the settings through without caching. ViewAppeared re-raises them when
        /// markers are already loaded, so changes made elsewhere reach the bound view.
        /// </summary>
        public Boolean ShowMapSearch { get { return _settings.ShowMapSearch; } }
        public Boolean ShowAddUserMarker { get { return _settings.ShowAddUserMarker; } }
        public Boolean ShowMapZoomSlider { get { return _settings.ShowMapZoomSlider; } }
        public Boolean ShowActiveQuestOnMap { get { return _settings.ShowActiveQuestOnMap; } }

        /// <summary>
        /// Property indicating, if an instance of the viewmodel is already loaded.
        /// May be used for defering actions to be executed after page load
        /// </summary>
        internal static Boolean IsLoaded { get; private set; }

        /// <summary>
        /// Property indincating, if the current instance has loaded
        /// May be used for defering actions to be executed after page load
        /// </summary>
        public Boolean IsLoadedInstance
        {
            get
            {
                return IsLoadedInstanceProperty;
            }
            private set
            {
                if (this.IsLoadedInstanceProperty == value)
                    return;

                this.IsLoadedInstanceProperty = value;
                this.RaisePropertyChanged(() => this.IsLoadedInstance);
            }
        }

        #endregion

        #region Commands

        public MvxAsyncCommand SearchCommand { get; }
        public MvxAsyncCommand<MapEntry> SelectSearchResultCommand { get; }
        public MvxCommand HideSearchResultCommand { get; }

        /// <summary>
        /// Takes the key of the level to switch to. SetEssentialData raises CanExecuteChanged after
        /// each map change.
        /// </summary>
        public MvxCommand<string> NavigateLevelCommand { get; }

        public MvxAsyncCommand<IList<MapEntry>> MapEntryTappedCommand { get; }
        public MvxAsyncCommand<MapEntry> OpenGuideCommand { get; }
        public MvxAsyncCommand<MapEntry> OpenChecklistCommand { get; }
        public MvxCommand HideMapEntryCommand { get; }
        public MvxAsyncCommand<MapEntry> MapEntrySelectedCommand { get; }
        public MvxCommand HideMapEntrySelectionCommand { get; }

        public MvxCommand ShowMapFilterCommand { get; }
        public MvxAsyncCommand ResetMapFilterCommand { get; }
        public MvxAsyncCommand HideMapFilterCommand { get; }

        public MvxCommand<UserMarkerType> PlaceUserMarkerCommand { get; }
        public MvxCommand<MapEntry> UpdateUserMarkerCommand { get; }
        public MvxCommand<MapEntry> DeleteUserEntryCommand { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Both loaded flags are cleared first. The static IsLoaded is shared by every instance,
        /// and it would otherwise still report true from an earlier map page until ViewAppeared
        /// finishes.
        /// </summary>
        public MapViewModel(IAppSettings settings,
                            IUserDialogs userDialogs,
                            IMvxMessenger messenger,
                            IMvxNavigationService navigationService,
                            ISQLiteService databaseService,
                            IModeDatabaseRepository modeDatabaseRepository,
                            IMapEntryDatabaseRepository mapEntryDatabaseRepository,
                            IMapLineDatabaseRepository mapLineDatabaseRepository,
                            IMapLabelDatabaseRepository mapLabelDatabaseRepository,
                            IMapMarkerDatabaseRepository mapMarkerDatabaseRepository,
                            IMapDatabaseRepository mapDatabaseRepository,
                            IMapFilterGroupingDatabaseRepository mapFilterGroupingDatabaseRepository,
                            IRegionFilterDatabaseRepository regionFilterDatabaseRepository,
                            ICollectableGroupsDatabaseRepository collectableGroupsDatabaseRepository,
                            ICollectableGroupsDisplayDatabaseRepository collectableGroupsDisplayDatabaseRepository)
        {
            
            MapViewModel.IsLoaded = this.IsLoadedInstance = false;
            _settings = settings;
            _userDialogs = userDialogs;
            _messenger = messenger;
            _navigationService = navigationService;

            _databaseService = databaseService;
            _modeDatabaseRepository = modeDatabaseRepository;
            _mapEntryDatabaseRepository = mapEntryDatabaseRepository;
            _mapLineDatabaseRepository = mapLineDatabaseRepository;
            _mapLabelDatabaseRepository = mapLabelDatabaseRepository;
            _mapMarkerDatabaseRepository = mapMarkerDatabaseRepository;
            _mapDatabaseRepository = mapDatabaseRepository;
            _mapFilterGroupingDatabaseRepository = mapFilterGroupingDatabaseRepository;
            _regionFilterDatabaseRepository = regionFilterDatabaseRepository;
            _collectableGroupsDatabaseRepository = collectableGroupsDatabaseRepository;
            _collectableGroupsDisplayDatabaseRepository = collectableGroupsDisplayDatabaseRepository;

            this.SearchCommand = new MvxAsyncCommand(this.OnSearchCommandExecute); 
            this.SelectSearchResultCommand = new MvxAsyncCommand<MapEntry>(this.OnSelectSearchResultCommandExecute);
            this.HideSearchResultCommand = new MvxCommand(() => this.SearchResults = null);

            // MvxCommand takes a synchronous action, so the async lambda runs fire-and-forget. The
            // CanExecute check turns down null or empty keys.
            this.NavigateLevelCommand = new MvxCommand<String>(async (String map) =>
            {
                await NavigateToMap(map);
            }, (String map) =>
            {
                return !String.IsNullOrEmpty(map);
            });

            this.MapEntryTappedCommand = new MvxAsyncCommand<IList<MapEntry>>(this.OnMapEntryTappedCommandExecute);
            this.OpenGuideCommand = new MvxAsyncCommand<MapEntry>(this.OnOpenGuideCommandExecute);
            this.OpenChecklistCommand = new MvxAsyncCommand<MapEntry>(this.OnOpenChecklistCommandExecute);
            this.HideMapEntryCommand = new MvxCommand(this.OnHideMapEntryCommandExecute);
            this.MapEntrySelectedCommand = new MvxAsyncCommand<MapEntry>(this.OnMapEntrySelectedCommandExecute);
            this.HideMapEntrySelectionCommand = new MvxCommand(this.OnHideMapEntrySelectionCommandExecute);

            // Toggles the popup. Closing it through this command does not save the filter; only
            // HideMapFilterCommand writes the values and refilters.
            this.ShowMapFilterCommand = new MvxCommand(() => this.ShowMapFilterPopup = !this.ShowMapFilterPopup);
            this.ResetMapFilterCommand = new MvxAsyncCommand(this.OnResetMapFilterCommandExecute);
            this.HideMapFilterCommand = new MvxAsyncCommand(this.OnHideMapFilterCommandExecute);

            PlaceUserMarkerCommand = new MvxCommand<UserMarkerType>(OnPlaceUserMarkerCommandExecute);
            UpdateUserMarkerCommand = new MvxCommand<MapEntry>(OnUpdateUserMarkerCommandExecute);
            DeleteUserEntryCommand = new MvxCommand<MapEntry>(OnDeleteUserEntryCommandExecute);

            // Reports which view model was created to App Center Analytics on every construction.
            Analytics.TrackEvent("Show ViewModel",
               new Dictionary<string, string> { { "viewModel", GetType().Name } }
            );
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised with longitude, latitude and resolution, in that order; the view is expected to
        /// move the map.
        /// </summary>
        public event NavigateToMapPosition NavigateToMapPosition;
        /// <summary>
        /// Raised with an entry type when only the display of that type needs refreshing, for
        /// example after a done toggle that no filter hides.
        /// </summary>
        public event UpdateLayerForType UpdateLayerForType;

        #endregion

        #region Public Methods
        /// <summary>
        /// Accepts a map key and an optional deep-link value. The value is resolved in the
        /// background after the page has loaded, either as an entry ID, as a "longitude:latitude"
        /// pair or as an entry key.
        /// </summary>
        public void Init(String map, string data)
        {
            // Prepare only runs for a non-empty key; otherwise the map chosen earlier stays.
            if (!String.IsNullOrEmpty(map))
            {
                this.Prepare(map);
            }
            if (!String.IsNullOrEmpty(data))
            {
                // Task.Run returns at once, so Init finishes before the deep link is handled.
                Task.Run(async () =>
                {
                    // Polls every 500 ms. The loop continues while the instance is not loaded,
                    // and, once it is loaded, while MapEntries is still null and fewer than 32
                    // rounds have passed in total. If the page loads after 2 rounds and entries
                    // are already set, the wait ends at about 1 second.
                    for (var count = 0; (count < 32 && this.MapEntries == null) || !this.IsLoadedInstance; count++)
                    {
                        await Task.Delay(500);
                    }

                    if (!String.IsNullOrEmpty(data))
                    {
                        // The value arrives URL-encoded, so for example "%3A" becomes ":" before
                        // it is parsed.
                        data = WebUtility.UrlDecode(data);
                    }

                    // A whole number is matched against MapEntry.ID, and only on the map passed to
                    // Init, which is not necessarily the extension target held in _selectedMap.
                    if (data.IsInteger())
                    {

                        var entry = await _mapEntryDatabaseRepository.GetFilteredFirstAsync(
                            (MapEntry e) =>
                            {
                                return e.ID == data.GetInteger() && (e.Map == map);
                            }
                        );

                        if (entry != null)
                        {
                            await this.ShowEntryAsync(entry, true, true);
                        }
                    }
                    else if (data.Contains(":") && data.Split(new char[] {':'}, StringSplitOptions.RemoveEmptyEntries).Length == 2
                             && data.Split(new char[] {':'}, StringSplitOptions.RemoveEmptyEntries).All((d) => d.IsNumeric()))
                    {
                        // Exactly two non-empty colon-separated parts that both pass IsNumeric are
                        // taken as longitude then latitude and shown at the home resolution,
                        // without opening any entry.
                        var loc = data.Split(new char[] {':'}, StringSplitOptions.RemoveEmptyEntries).Select((d) => d.GetNumeric()).ToArray();
                        this.NavigateToMapPosition?.Invoke(this, loc[0], loc[1], MapCoreSetup.HomeResolution);
                    }
                    else
                    {
                        // Any other text is matched against MapEntry.Key on the same map. When
                        // nothing matches, nothing happens.
                        var entry = await _mapEntryDatabaseRepository.GetFilteredFirstAsync(
							(MapEntry e) =>
							{
								return e.Key == data && (e.Map == map);
							}
                        );

                        if (entry != null)
                        {
							await this.ShowEntryAsync(entry, true, true);
						}
                    }
                });
            }
        }

        /// <summary>
        /// Loads the region filters, copies the stored filter values onto the filter entries, then
        /// resolves the map and its title.
        /// </summary>
        public override void Prepare(string parameter)
        {
            this.RegionFilters = _regionFilterDatabaseRepository.GetAll().ToArray();
            var mapFilterGroupings = _mapFilterGroupingDatabaseRepository.GetAll().ToArray();
            // Each stored value goes to the first grouping that contains its key. Keys that no
            // grouping contains are ignored.
            foreach (var currentMapFilterSetting in _settings.MapSettings.Filter)
            {
                var currentGroup = mapFilterGroupings.FirstOrDefault(g => g.Entries.Any(e => e.Key == currentMapFilterSetting.Key));
                if (currentGroup != null)
                    currentGroup.Entries.First(e => e.Key == currentMapFilterSetting.Key).CurrentValue = currentMapFilterSetting.Value;
            }
            _mapFilterGroupings = mapFilterGroupings;

            // SetEssentialData may follow map extensions, so the title below is taken from the map
            // it returns rather than from the parameter.
            var currentMap = this.SetEssentialData(parameter);
            
            // currentMap.Key is dereferenced here, so the parameter must resolve to a map that is
            // available in the active mode. The title text comes from the "MapName_" resource for
            // that key.
            this.Title = AppResources.ResourceManager.GetString("MapName_" + currentMap.Key); 
        }

        /// <summary>
        /// async void, so the caller does not wait for it. The finally block sets both loaded flags
        /// even when the method leaves early for the download page or fails, which ends the wait
        /// loop in Init.
        /// </summary>
        public async override void ViewAppeared()
        {
            try
            {
                base.ViewAppeared();

                // Uses _selectedMap, which already reflects any extension chosen in Prepare.
                var currentMap = await _mapDatabaseRepository.GetFilteredFirstAsync(
                    (Map m) =>
                    {
                        return m.Key == _selectedMap && m.Mode.Contains(_settings.ActiveMode);
                    }
                );

                // When the map file is not in AvailableMaps or its tile database is missing, the
                // user is sent to the download page and none of the loading below happens.
                if (!_settings.MapSettings.AvailableMaps.Contains(currentMap?.File) || !File.Exists(MapCoreSetup.TileDatabase))
                {
                    await _navigationService.Navigate<MapDownloadViewModel>();
                    return;
                }

                // SingleTap is tested first, so a setting that contains both SingleTap and
                // DoubleTap shows the single-tap hint. Anything without either flag falls back to
                // the long-tap text.
                if ((_settings.AddUserMarkerAction & MapInteraction.SingleTap) == MapInteraction.SingleTap)
                {
                    AddUserMarkerTooltip = AppResources.MapPage_PlaceUserMarkerInfo_SingleTap;
                }
                else if ((_settings.AddUserMarkerAction & MapInteraction.DoubleTap) == MapInteraction.DoubleTap)
                {
                    AddUserMarkerTooltip = AppResources.MapPage_PlaceUserMarkerInfo_DoubleTap;
                }
                else
                {
                    AddUserMarkerTooltip = AppResources.MapPage_PlaceUserMarkerInfo_LongTap;
                }

                // Subscribed before entries load, so progress or user-marker changes made
                // elsewhere trigger UpdateMapEntries.
                this.RegisterProgressChangedSubscription();

                // Labels and markers are only fetched when empty, so returning to the page keeps
                // the loaded arrays. On a return visit the settings-driven flags are re-raised
                // instead, because they may have changed while the page was hidden.
                if (this.MapLabels == null || this.MapLabels.Length == 0)
                {
                    this.MapLabels = (await _mapLabelDatabaseRepository.GetAllAsync()).ToArray();
                }

                if (this.MapMarkers == null || this.MapMarkers.Length == 0)
                {
                    this.MapMarkers = (await _mapMarkerDatabaseRepository.GetAllAsync()).ToArray();
                }
                else
                {
                    // Blocks until the four property notifications have completed.
                    Task.WaitAll(this.RaisePropertyChanged(() => this.ShowMapSearch),
                        this.RaisePropertyChanged(() => this.ShowAddUserMarker),
                        this.RaisePropertyChanged(() => this.ShowMapZoomSlider),
                        this.RaisePropertyChanged(() => this.ShowActiveQuestOnMap));
                }
                
                // Remembers the last overworld map. MapSettings is read, changed and assigned back
                // so the change passes through the settings setter.
                if (currentMap?.Type == _mapDatabaseRepository.OverworldTypeKey)
                {
                    var settings = _settings.MapSettings;
                    settings.LastUsedOverworld = currentMap?.File;
                    _settings.MapSettings = settings;
                }

                // true also rebuilds MapFilterGroupings for the entries of this map.
                await this.UpdateMapEntries(true);

                // Saves the position when the app reports it is going to sleep, so it is not lost
                // if the app is closed without ViewDisappeared.
                _sleepModeSubscriptionToken = _messenger.Subscribe<AppStatus>((AppStatus status) => {
                    if(status.Status == AppStatus.StatusChange.Sleep)
                    {
                        this.StoreMapPosition();
                    }
                });
            } finally
            {
                MapViewModel.IsLoaded = this.IsLoadedInstance = true;
            }
        }

        /// <summary>
        /// The position is saved before the subscriptions are removed. StoreMapPosition still sees
        /// the loaded state at this point.
        /// </summary>
        public override void ViewDisappeared()
        {
            this.StoreMapPosition();
            
            this.UnregisterProgressChangedSubscription();
            if (this._sleepModeSubscriptionToken != null)
            {
                _messenger.Unsubscribe<AppStatus>(this._sleepModeSubscriptionToken);
            }

            base.ViewDisappeared();
        }

        /// <summary>
        /// Moves the map to the entry when asked, then selects it and opens its popup. For a marker
        /// type with Navigation set, the entry is treated as a link and the view switches to the
        /// map it points to instead.
        /// </summary>
        public async Task ShowEntryAsync(MapEntry entry, Boolean navigateToEntry = true, Boolean showPopup = true)
        {
            if (navigateToEntry)
            {
                // Half the home resolution gives a closer view than the home view; for example a
                // home resolution of 8 zooms to 4.
                this.NavigateToMapPosition?.Invoke(this, entry.Longitude, entry.Latitude, MapCoreSetup.HomeResolution / 2);
            }

            // Waits up to 32 × 100 ms = 3.2 s for a reload in progress. After that the method
            // continues even if MapEntries is still null.
            if (this.MapEntries == null)
            {
                for (var count = 0; count < 32 && this.MapEntries == null; count++)
                {
                    await Task.Delay(100);
                }
            }

            // Entries whose type has no marker are ignored completely: no selection and no popup.
            var marker = MapMarkers.FirstOrDefault((m) => m.Type == entry.Type);
            if (marker == null)
                return;

            // For a navigation marker, NameKey holds the target map key. If no such map exists in
            // the active mode, the code falls through and shows the entry like any other.
            if (marker.Navigation)
            {
                var targetMap = await _mapDatabaseRepository.GetFilteredFirstAsync(
                        (Map m) =>
                        {
                            return m.Key == entry.NameKey && m.Mode.Contains(_settings.ActiveMode);
                        }
                    );

                if (targetMap != null)
                {
                    // A DescriptionKey that is set and does not start with "DB_" is parsed as JSON
                    // for the position to open the target map at. Otherwise the target map's
                    // default or stored position is used.
                    var position = !String.IsNullOrEmpty(entry.DescriptionKey)
                            && !entry.DescriptionKey.StartsWith("DB_") ? JsonConvert.DeserializeObject<MapSettings.Position>(entry.DescriptionKey) : null;

                    if (_settings.MapSettings.AvailableMaps.Contains(targetMap.File))
                    {
                        // The current map is passed as the previous map, so an overworld target
                        // can start at the entry that leads back.
                        await this.NavigateToMap(entry.NameKey, _selectedMap, position);
                    }
                    else
                    {
                        await _navigationService.Navigate<MapDownloadViewModel>();
                    }

                    return;
                }
            }

            if (MapMarkers.Any((m) => m.Type == entry.Type))
            {
                // Entries with ID 0 are matched by Key instead of ID. Using the instance from
                // MapEntries keeps the selection tied to the object already watched through
                // RegisterMapEntriesPropertyChanged.
                var entryToShow = entry.ID == 0
                    ? this.MapEntries?.FirstOrDefault(d => d.Key == entry.Key)
                    : this.MapEntries?.FirstOrDefault(d => d.ID == entry.ID);

                if (entryToShow != null)
                {
                    // Unregister acts on the current SelectedEntry, so it has to run before the
                    // assignment, or it would detach from the new entry instead of the old one.
                    this.UnregisterSelectedEntryPropertyChanged();
                    this.SelectedEntry = entryToShow;
                }
                else
                {
                    // The entry is not among the loaded entries, for example because a filter
                    // hides it. Its done state is loaded first and only then is it watched
                    // directly, so loading does not count as a toggle.
                    this.UnregisterSelectedEntryPropertyChanged();
                    this.LoadSingleProgress(entry);
                    this.SelectedEntry = entry;
                    this.RegisterSelectedEntryPropertyChanged();
                }

                // The popup uses this flag to offer done-state handling only for collectable
                // types.
                this.IsCollectable = MapMarkers.FirstOrDefault(m => m.Type == entry.Type)?.Collectable ?? false;

                if (showPopup)
                {
                    this.ShowEntryPopup = true;

                    // Other parts of the app are told which entry the popup now shows.
                    _messenger.Publish<MapEntryPopupShown>(new MapEntryPopupShown(this, this.SelectedEntry));
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Switches to another map and moves to a position. The position is chosen from the map
        /// defaults, then the entrance from the previous map, then a stored position, and an
        /// explicit mapPosition argument overrides all of them. When newMap is already shown, only
        /// an explicit position is applied.
        /// </summary>
        private async Task NavigateToMap(String newMap, String previousMap = null, MapSettings.Position mapPosition = null)
        {
            if (_selectedMap != newMap)
            {
                // Must run before SetEssentialData changes _selectedMap, so the position is stored
                // under the map being left.
                this.StoreMapPosition();

                // Clearing both arrays signals a reload in progress to code that polls MapEntries,
                // and keeps the old map's data from being shown under the new map.
                this.MapEntries = null;
                this.MapLines = null;

                var currentMap = this.SetEssentialData(newMap);

                this.Title = AppResources.ResourceManager.GetString("MapName_" + currentMap.Key); 

                await this.UpdateMapEntries(true);    

                var longitudeToNavigateTo = currentMap.StartLongitude;
                var latitudeToNavigateTo = currentMap.StartLatitude;
                var resolutionToNavigateTo = currentMap.StartResolution;

                // On an overworld reached from another map, the view starts at the entry whose
                // NameKey is the map just left, for example a dungeon entrance when coming back
                // out of that dungeon.
                if (currentMap.Type == _mapDatabaseRepository.OverworldTypeKey && !String.IsNullOrEmpty(previousMap))
                {
                    var entry = this.MapEntries.FirstOrDefault(e => e.NameKey == previousMap);
                    if (entry != null)
                    {
                        longitudeToNavigateTo = entry.Longitude;
                        latitudeToNavigateTo = entry.Latitude;
                    }
                }

                try
                {
                    // A stored position takes precedence over the entrance location. A failed
                    // lookup is only reported to Crashes, and the values chosen so far remain.
                    if (_settings.StoreMapPositions)
                    {
                        var storedMapPosition = _settings.MapSettings.Positions[currentMap.Key];
                        if (storedMapPosition != null)
                        {
                            longitudeToNavigateTo = storedMapPosition.Longitude;
                            latitudeToNavigateTo = storedMapPosition.Latitude;
                            resolutionToNavigateTo = storedMapPosition.Resolution;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex, new Dictionary<String, String>
                    {
                        { "Class", nameof(MapViewModel) },
                        { "Method", nameof(NavigateToMap) },
                        { "Section", "StoredMapPosition" }
                    });
                }

                // An explicit position from the caller wins over everything computed above.
                if (mapPosition == null)
                {
                    mapPosition = new MapSettings.Position {Longitude = longitudeToNavigateTo, Latitude = latitudeToNavigateTo, Resolution = resolutionToNavigateTo};
                }
            }

            // Also reached when the map does not change, so a caller can just recenter the current
            // map.
            if (mapPosition != null)
            {
                this.NavigateToMapPosition?.Invoke(this, mapPosition.Longitude, mapPosition.Latitude, mapPosition.Resolution);
            }
        }
        /// <summary>
        /// Resolves the map key to a Map for the active mode, sets _selectedMap, MapLevels and
        /// MapCoreSetup, and returns the Map. It may return null when no map matches.
        /// </summary>
        private Map SetEssentialData(String map)
        {
            _selectedMap = map;
            var maps = _mapDatabaseRepository.GetAll().ToArray();

            var currentMap = maps.FirstOrDefault((m) => m.Key == _selectedMap && m.Mode.Contains(_settings.ActiveMode));
            var currentMapExtension = currentMap?.Extension;
            // Follows extensions while their condition holds. For example, if A extends to B under
            // a satisfied condition and B has no extension, B becomes the selected map. The chain
            // stops when a target is missing from the active mode.
            while (currentMapExtension != null && currentMapExtension.Condition.IsValid(_settings))
            {
                var targetMap = maps.FirstOrDefault(m => m.Key == currentMapExtension.TargetMap && m.Mode.Contains(_settings.ActiveMode));
                if (targetMap != null)
                {
                    _selectedMap = currentMapExtension.TargetMap;
                    currentMap = targetMap;
                    currentMapExtension = targetMap.Extension;
                }
                else
                {
                    break;
                }
            }

            // Called with a null file name when no map matched.
            var databasePath = _databaseService.GetDatabasePath(Database.Map, currentMap?.File);
            var mapLevels = new List<String>();
            // Builds the ordered list of level keys, from the top level down, around the resolved
            // map.
            this.AddMapLevel(mapLevels, currentMap, currentMap, maps);

            var mapLevelViewModels = new List<MapLevel>();
            var mapLevelIndex = mapLevels.IndexOf(_selectedMap);
            // Only stacks with more than one level get icons. The first level uses the top image
            // and every other one the side image, and the selected level is marked active. For
            // [Upper, Ground, Basement] with Ground selected this gives Top(off), Side(on),
            // Side(off); a single level gives an empty list.
            if (mapLevels.Count > 1)
            {
                mapLevelViewModels.Add(new MapLevel("MapLevel_Top.png", mapLevelIndex == 0));
            }
            for (var index = 1; index < mapLevels.Count; index++)
            {
                mapLevelViewModels.Add(new MapLevel("MapLevel_Side.png", mapLevelIndex == index));
            }

            this.MapLevels = mapLevelViewModels.ToArray();

            // The stored position is handed to MapCoreSetup, so the view can open where the user
            // left this map. A failed lookup leaves it null and is only reported.
            MapSettings.Position mapPosition = null;
            try
            {
                if (_settings.StoreMapPositions)
                {
                    mapPosition = _settings.MapSettings.Positions[_selectedMap];
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<String, String>
                {
                    { "Class", nameof(MapViewModel) },
                    { "Method", nameof(SetEssentialData) },
                    { "Section", "StoredMapPosition" }
                });
            }

            this.MapCoreSetup = new MapCoreSetup(databasePath, currentMap, mapPosition);
            // The CanExecute state of NavigateLevelCommand may depend on the newly set map, so it
            // is refreshed here.
            this.NavigateLevelCommand.RaiseCanExecuteChanged();

            // Dungeon maps are announced to other parts of the app through the messenger.
            if (currentMap?.Type == _mapDatabaseRepository.DungeonTypeKey)
            {
                _messenger.Publish<DungeonMapShown>(new DungeonMapShown(this, currentMap));
            }

            return currentMap;
        }

        /// <summary>
        /// Recursively collects level keys in top-to-bottom order: levels above first, then this
        /// map, then levels below. For Ground with LevelUp Upper, where Upper has LevelDown Ground
        /// and Ground has LevelDown Basement, the calls add Upper, then Ground from inside Upper's
        /// call, then Basement, and the duplicate checks stop the walk from going back. The result
        /// is [Upper, Ground, Basement].
        /// </summary>
        private void AddMapLevel(List<String> collection, Map activeMap, Map currentMap, Map[] allMaps)
        {
            if (!String.IsNullOrEmpty(currentMap.LevelUp)
                && collection.All(e => e != currentMap.LevelUp))
            {
                var mapLevelUp = allMaps.FirstOrDefault(m => m.Key == currentMap.LevelUp && m.Mode.Contains(_settings.ActiveMode));
                var extensionLevelUp = mapLevelUp?.Extension;
                // A neighbour whose active extension points back to the active map is skipped,
                // because that neighbour is shown as the active map itself and would otherwise be
                // walked twice.
                if (extensionLevelUp == null || extensionLevelUp.TargetMap != activeMap.Key || !extensionLevelUp.Condition.IsValid(_settings))
                {
                    this.AddMapLevel(collection, activeMap, mapLevelUp, allMaps);
                }
            }

            // Repeated keys are not added again, which also ends cycles between linked levels.
            if (collection.All(e => e != currentMap.Key))
            {
                collection.Add(currentMap.Key);
            }

            if (!String.IsNullOrEmpty(currentMap.LevelDown)
                && collection.All(e => e != currentMap.LevelDown))
            {
                var mapLevelDown = allMaps.FirstOrDefault(m => m.Key == currentMap.LevelDown && m.Mode.Contains(_settings.ActiveMode));
                var extensionLevelDown = mapLevelDown?.Extension;
                if (extensionLevelDown == null || extensionLevelDown.TargetMap != activeMap.Key || !extensionLevelDown.Condition.IsValid(_settings))
                {
                    this.AddMapLevel(collection, activeMap, mapLevelDown, allMaps);
                }
            }
        }

        #region Command Implementation

        /// <summary>
        /// Searches the loaded entries for the Filter text and acts on the number of hits: none
        /// shows an alert, one is opened directly, and two or more fill SearchResults.
        /// </summary>
        private async Task OnSearchCommandExecute()
        {
            if (String.IsNullOrEmpty(Filter))
            {
                this.SearchResults = null;
                return;
            }

            var mapEntries = this.MapEntries as IEnumerable<MapEntry>;
            // The "!done" and "!undone" filters only make sense for collectable entries, so the
            // candidates are narrowed to those first.
            if (Filter == "!done" || Filter == "!undone")
            {
                mapEntries = this.MapEntries.Where(this.MapEntryIsCollectable);
            }

            // Entries where DoesMatch is true are ranked by MatchCount, plus 1 for collectable
            // types. Two hits with 2 matches each rank the collectable one first with a score of
            // 3. At most 64 results are kept.
            var entries = mapEntries.Where((e) =>
            {
                return e.DoesMatch(Filter);
            }).OrderByDescending((e) =>
            {
                return e.MatchCount(Filter) + (this.MapEntryIsCollectable(e) ? 1 : 0);
            }).Take(64).ToArray();

            switch (entries.Length)
            {
                case 0:
                    _userDialogs.Alert(String.Format(AppResources.MapViewModel_OnSearchCommandExecute_NoEntry, Filter), AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
                    break;
                case 1:
                    // A single hit skips the list and is opened through the same path as a picked
                    // result.
                    await this.SelectSearchResultCommand.ExecuteAsync(entries[0]);
                    break;
                default:
                    this.SearchResults = entries;
                    break;
            }
        }

        private async Task OnSelectSearchResultCommandExecute(MapEntry targetEntry)
        {
            // An empty array instead of null also hides the result list, since ShowSearchResults
            // checks for any element.
            this.SearchResults = new MapEntry[0];

            if (targetEntry != null)
            {
                // Opens the entry with the defaults, so the map moves to it and the popup opens.
                await this.ShowEntryAsync(targetEntry);
            }
        }

        /// <summary>
        /// Handles a tap that hit one or more entries. While a user marker is being placed and the
        /// tap gesture is the one that places markers, the tap is left to placement.
        /// </summary>
        private async Task OnMapEntryTappedCommandExecute(IList<MapEntry> entries)
        {
            if (this.UserMarkerTypeToPlace != UserMarkerType.None && _settings.MapInteraction == _settings.AddUserMarkerAction)
            {
                return;
            }

            if (entries.Any())
            {
                // With OnlyTopMapMarker set, the first entry in the list wins even when several
                // were hit. The map is not moved, since the user tapped the entry in place.
                if (entries.Count == 1 || _settings.OnlyTopMapMarker)
                {
                    await this.ShowEntryAsync(entries[0], false, true);
                }
                else
                {
                    // Several hits open a selection popup; the chosen one comes back through
                    // MapEntrySelectedCommand.
                    this.MapEntrySelection = entries.ToArray();
                    this.ShowEntrySelectionPopup = true;
                }
            }
        }

        /// <summary>
        /// Guides whose text starts with "http", which includes "https", open in the system browser
        /// using the app's theme colours. Any other value is passed to the navigation service as a
        /// navigation path.
        /// </summary>
        private async Task OnOpenGuideCommandExecute(MapEntry entry)
        {
            if (entry.Guide.StartsWith("http"))
            {
                await Browser.OpenAsync(entry.Guide, new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                    PreferredToolbarColor = (Color)Application.Current.Resources["PrimaryDarkColor"],
                    PreferredControlColor = (Color)Application.Current.Resources["DefaultTextColor"]
                });
            }
            else
            {
                await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate(entry.Guide);
            }
        }

        /// <summary>
        /// Opens the checklist for the entry's type: from the collectable groups of that type, the
        /// displayed group with the lowest GroupOrder is chosen. An alert is shown instead when no
        /// group or no displayed group exists.
        /// </summary>
        private async Task OnOpenChecklistCommandExecute(MapEntry entry)
        {
            var groups = await _collectableGroupsDatabaseRepository.GetAllAsync();
            var relevantGroups = groups?.Where(g => g.Type == entry.Type).ToArray();

            if (relevantGroups == null || !relevantGroups.Any())
            {
                await _userDialogs.AlertAsync(String.Format(AppResources.MapViewModel_OnOpenChecklistCommandExecute_NoMatchingChecklist, entry.Name), AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
                return;
            }

            var displayGroups = await _collectableGroupsDisplayDatabaseRepository.GetFilteredAsync(
                (CollectableGroupsDisplay g) =>
                {
                    return relevantGroups.Any(d => d.GroupKey == g.GroupKey);
                }
            );
            var relevantGroup = displayGroups?.OrderBy(g => g.GroupOrder).FirstOrDefault();

            if (relevantGroup == null)
            {
                await _userDialogs.AlertAsync(String.Format(AppResources.MapViewModel_OnOpenChecklistCommandExecute_NoMatchingChecklist, entry.Name), AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
                return;
            }

            // The checklist page is navigated to first, and ShowEntryWhenLoaded is given the group
            // and entry to show once that page has loaded.
            await _navigationService.Navigate<CollectableRootViewModel>();

            await CollectableRootViewModel.ShowEntryWhenLoaded(relevantGroup.GroupKey, entry);
        }

        /// <summary>
        /// Closing the popup also saves a user-created entry that was edited, which is when changes
        /// made in the popup are kept.
        /// </summary>
        private void OnHideMapEntryCommandExecute()
        {
            this.ShowEntryPopup = false;
            if (this.SelectedEntry != null && this.SelectedEntry.IsUserGenerated && this.SelectedEntry.IsDirty)
            {
                _mapEntryDatabaseRepository?.StoreUserEntry(this.SelectedEntry);
            }
        }

        /// <summary>
        /// The selection popup closes first, then the chosen entry goes through the tap path as a
        /// one-entry list, which shows it without moving the map.
        /// </summary>
        private async Task OnMapEntrySelectedCommandExecute(MapEntry entry)
        {
            this.HideMapEntrySelectionCommand.Execute();
            await this.MapEntryTappedCommand.ExecuteAsync(new List<MapEntry> {entry});
        }

        private void OnHideMapEntrySelectionCommandExecute()
        {
            this.ShowEntrySelectionPopup = false;
            // Clearing the selection as well as hiding the popup drops the references to the
            // entries that were offered.
            this.MapEntrySelection = null;
        }

        /// <summary>
        /// Clears every stored filter value, reloads the groupings with their defaults from the
        /// repository and rebuilds the groups shown for this map. The map itself is only refiltered
        /// when HideMapFilterCommand runs.
        /// </summary>
        private async Task OnResetMapFilterCommandExecute()
        {
            var settings = _settings.MapSettings;
            settings.Filter.Clear();
            _settings.MapSettings = settings;

            this._mapFilterGroupings = (await _mapFilterGroupingDatabaseRepository.GetAllAsync()).ToArray();

            var mapEntries = (await _mapEntryDatabaseRepository.GetAllAsync()).Where(e => e.Map == _selectedMap).ToList();
            this.UpdateMapFilter(mapEntries);
        }

        /// <summary>
        /// Writes every entry of every grouping back into the stored filter, closes the popup and
        /// refilters the map. false keeps the current list of groups instead of rebuilding it.
        /// </summary>
        private async Task OnHideMapFilterCommandExecute()
        {
            var settings = _settings.MapSettings;
            settings.Filter.Clear();
            foreach (var group in this._mapFilterGroupings)
            {
                foreach (var entry in group.Entries)
                {
                    settings.Filter.Add(entry.Key, entry.CurrentValue);
                }
            }
            _settings.MapSettings = settings;

            this.ShowMapFilterPopup = false;

            await UpdateMapEntries(false);
        }

        /// <summary>
        /// Refuses to start placing once the user has 128 or more markers; otherwise it records the
        /// marker type, which the tap handler then checks.
        /// </summary>
        private void OnPlaceUserMarkerCommandExecute(UserMarkerType type)
        {
            if (_mapEntryDatabaseRepository.GetUserEntries().Count() >= 128)
            {
                this._userDialogs.Alert(String.Format(AppResources.MapViewModel_OnPlaceUserMarkerCommandExecute_LimitExceeded, 128), AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
                return;
            }

            this.UserMarkerTypeToPlace = type;
        }

        /// <summary>
        /// Leaves placement mode, saves the marker, and switches its type back on in the
        /// user-marker filter group when that option is currently off.
        /// </summary>
        private void OnUpdateUserMarkerCommandExecute(MapEntry entry)
        {
            this.UserMarkerTypeToPlace = UserMarkerType.None;

            _mapEntryDatabaseRepository.StoreUserEntry(entry);
            // Looks through the groups currently shown, matching the group TitleKey to
            // "usermarkers" and the filter entry key to the marker type.
            var currentGroup = this.MapFilterGroupings.FirstOrDefault(g => g.TitleKey == "usermarkers");
            var currentFilterSetting = currentGroup?.Entries.FirstOrDefault(e => e.Key == entry.Type);
            if (currentFilterSetting != null && !(Boolean) currentFilterSetting.CurrentValue)
                currentFilterSetting.CurrentValue = true;
        }


        /// <summary>
        /// Deletes the marker and closes its popup. SelectedEntry is cleared so the deleted entry
        /// is no longer selected.
        /// </summary>
        private void OnDeleteUserEntryCommandExecute(MapEntry entry)
        {
            _mapEntryDatabaseRepository.RemoveUserEntry(entry);
            this.ShowEntryPopup = false;
            this.SelectedEntry = null;
        }


        #endregion

        /// <summary>
        /// Reloads the current map's entries and lines, applies stored progress and filters, and
        /// re-attaches the change handlers. updateMapFilter also rebuilds the visible filter
        /// groups.
        /// </summary>
        private async Task UpdateMapEntries(Boolean updateMapFilter = false)
        {
            // Handlers come off before the reload so the old entries cannot write progress. When
            // entries were loaded, MapEntries also becomes null, which is the state other methods
            // wait on.
            this.UnregisterMapEntriesPropertyChanged(true);

            // The line repository is told the current map before its lines are read.
            _mapLineDatabaseRepository.SetCurrentMap(this._selectedMap);
            
            var mapEntries = (await _mapEntryDatabaseRepository.GetAllAsync()).Where(e => e.Map == _selectedMap).ToList();
            var mapLines = (await _mapLineDatabaseRepository.GetAllAsync()).Where(e => e.Map == _selectedMap).ToList();

            if (updateMapFilter)
            {
                this.UpdateMapFilter(mapEntries);
            }

            // Progress is applied before filtering, because the done and undone filters read
            // IsDone.
            var loadedMapEntries = this.LoadProgress(mapEntries, mapLines);
            this.FilterMapEntries(ref loadedMapEntries, ref mapLines);
            // Lines are published before entries, so a view that redraws when MapEntries changes
            // already has the matching lines.
            this.MapLines = mapLines.ToArray();
            this.MapEntries = loadedMapEntries.ToArray();

            this.RegisterMapEntriesPropertyChanged();

            // The selection is switched to the reloaded entry with the same ID, and its separate
            // handler is detached, since that instance is now watched through MapEntries. If the
            // entry is no longer loaded, the old selection and its handler stay.
            if (this.SelectedEntry != null)
            {
                var currentSelectedEntry = this.MapEntries?.FirstOrDefault(entry => entry.ID == this.SelectedEntry.ID);
                if (currentSelectedEntry != null)
                {
                    this.UnregisterSelectedEntryPropertyChanged();
                    this.SelectedEntry = currentSelectedEntry;
                }
            }
        }

        /// <summary>
        /// Builds the groups shown in the filter popup from _mapFilterGroupings, keeping the same
        /// entry objects. Empty groups are left out.
        /// </summary>
        private void UpdateMapFilter(List<MapEntry> mapEntries)
        {
            var mapFilterGroupings = new List<MapFilterGrouping>();
            foreach (var group in this._mapFilterGroupings)
            {
                var entries = new List<MapFilterEntry>();

                // An entry stays if it is special, belongs to the "special" or "usermarkers"
                // group, or matches the type of a map entry. All of these are checked inside
                // mapEntries.Any, so a map with no entries keeps no groups at all.
                foreach (var entry in group.Entries.Where(e => mapEntries.Any(entry => e.IsSpecial || e.Key == entry.Type || group.TitleKey == "special" || group.TitleKey == "usermarkers")))
                {
                    entries.Add(entry);
                }

                if (entries.Any())
                {
                    mapFilterGroupings.Add(new MapFilterGrouping {Title = group.TitleKey, ShowTitle = group.ShowTitle, Entries = entries.ToArray()});
                }
            }

            this.MapFilterGroupings = mapFilterGroupings.ToArray();
        }

        /// <summary>
        /// Saves the current position under _selectedMap. Nothing is saved before the view has
        /// loaded its entries (also not when it went to the download page instead), so a default
        /// MapPosition cannot overwrite a stored one. Errors are only reported.
        /// </summary>
        private void StoreMapPosition()
        {
            try
            {
                if (_settings.StoreMapPositions && this.IsLoadedInstance && this.MapEntries != null)
                {
                    // MapSettings is read, changed and assigned back so the change passes through
                    // the settings setter.
                    var settings = _settings.MapSettings;
                    settings.Positions[_selectedMap] = MapPosition.NewInstance();
                    _settings.MapSettings = settings;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<String, String>
                {
                    { "Class", nameof(MapViewModel) },
                    { "Method", nameof(StoreMapPosition) },
                });
            }
        }

        /// <summary>
        /// Prunes entries and lines in place. It runs the done filter, the region filter, the zoom
        /// filter, the per-type switches and the per-entry rules, in that order. Special filters
        /// have text values, and all other filter entries are treated as Boolean.
        /// </summary>
        private void FilterMapEntries(ref List<MapEntry> entries, ref List<MapLine> lines)
        {
            // Every entry's CurrentValue is cast to Boolean unless the entry is special, so a
            // non-special entry must hold a Boolean.
            var specialFilter = new Dictionary<String, String>();
            var filter = new Dictionary<String, Boolean>();
            foreach (var group in this._mapFilterGroupings)
            {
                foreach (var entry in group.Entries.Where(e => e.IsSpecial))
                {
                    specialFilter.Add(entry.Key, entry.CurrentValue.ToString());
                }
                foreach (var entry in group.Entries.Where(e => !e.IsSpecial))
                {
                    filter.Add(entry.Key, (Boolean) entry.CurrentValue);
                }
            }

            /* Filter for DONE */
            if (specialFilter.ContainsKey("show_done"))
            {
                // Lambdas cannot capture ref parameters, so the list is copied into a local first.
                // The copy points to the same list.
                var localEntries = entries;
                // Only "Undone" and "Done" remove anything; any other value, such as "All", keeps
                // everything.
                switch (specialFilter["show_done"])
                {
                    case "Undone":
                        // Lines are removed against the entries as they were before this filter,
                        // so a line disappears when its collectable entry with the same key is
                        // hidden. Entries whose type has a label are never removed, which keeps
                        // place names visible.
                        lines.RemoveAll(l =>
                            localEntries.Any(e => e.Key == l.Key && e.IsDone && this.MapMarkers.Any(m => m.Type == e.Type && m.Collectable)));
                        entries.RemoveAll((e) =>
                            this.MapLabels.All(l => l.Type != e.Type) && e.IsDone);
                        break;
                    case "Done":
                        lines.RemoveAll(l =>
                            localEntries.Any(e => e.Key == l.Key && !e.IsDone && this.MapMarkers.Any(m => m.Type == e.Type && m.Collectable)));
                        entries.RemoveAll((e) =>
                            this.MapLabels.All(l => l.Type != e.Type) && !e.IsDone);
                        break;
                }
            }

            /* Filter for region */
            if (specialFilter.ContainsKey("region_filter"))
            {
                // Removes entries outside the chosen region's polygon, apart from label types, and
                // lines whose collectable entry is outside. A region with no polygon text filters
                // nothing.
                var currentFilter = this.RegionFilters.FirstOrDefault(f => f.Key == specialFilter["region_filter"]);
                if (currentFilter != null && !String.IsNullOrEmpty(currentFilter.Polygon))
                {
                    var polygon = new Mapsui.Geometries.Polygon(new Mapsui.Geometries.LinearRing(currentFilter.PolygonPoints));
                    var localEntries = entries;

                    lines.RemoveAll(l =>
                        localEntries.Any(e => e.Key == l.Key && !polygon.Contains(new Mapsui.Geometries.Point(e.Longitude, e.Latitude)) && this.MapMarkers.Any(m => m.Type == e.Type && m.Collectable)));
                    entries.RemoveAll((e) =>
                        this.MapLabels.All(l => l.Type != e.Type) && !polygon.Contains(new Mapsui.Geometries.Point(e.Longitude, e.Latitude)));
                }
            }

            /* Filter ZoomFilter */
            if (filter.ContainsKey("zoomfilter"))
            {
                // The marker list is only rebuilt when it does not match the switch. When zoom
                // filtering is off and some marker has a visibility range, fresh markers get 0 to
                // 999999999 so they show at every zoom. When it is on and every marker has exactly
                // those widened bounds, fresh markers from the repository bring back their own
                // ranges.
                if ((!filter["zoomfilter"] && this.MapMarkers.Any(m => m.MinVisible > 0 || m.MaxVisible < 999999999))
                    || (filter["zoomfilter"] && this.MapMarkers.All(m => Math.Abs(m.MinVisible) < 0.001 && Math.Abs(m.MaxVisible - 999999999) < 0.001)))
                {
                    var markers = _mapMarkerDatabaseRepository.GetAll().ToArray();
                    if (!filter["zoomfilter"])
                    {
                        foreach (var marker in markers)
                        {
                            marker.MinVisible = 0;
                            marker.MaxVisible = 999999999;
                        }
                    }

                    this.MapMarkers = markers;
                }
            }
            
            // Every Boolean filter that is off removes the entries and lines whose Type equals its
            // key.
            foreach (var settingsPair in filter.Where(p => !p.Value))
            {
                entries.RemoveAll((e) => e.Type == settingsPair.Key);
                lines.RemoveAll((e) => e.Type == settingsPair.Key);
            }

            // Applies each entry's MapFilterRule and repeats until a pass removes nothing, because
            // removing one entry can orphan entries assigned to it. Every repeated pass removes at
            // least one entry from a finite list, so the loop ends.
            var filterEntriesToRemove = new List<MapEntry>();
            Boolean isSthRemoved;
            do
            {
                isSthRemoved = false;
                foreach (var entry in entries.Where(e => !String.IsNullOrEmpty(e.MapFilterRule)))
                {
                    if (entry.MapFilterRule.Contains(":"))
                    {
                        // The rule is split at the first colon only, so "name:value" works even
                        // when the value itself contains colons.
                        var filterParts = entry.MapFilterRule.Split(new char[] {':'}, 2);
                        // A rule naming a special filter removes the entry unless that filter's
                        // value equals the rule's value, for example "show_done:Done" while the
                        // filter is "Undone".
                        if (specialFilter.ContainsKey(filterParts[0]) && specialFilter[filterParts[0]] != filterParts[1])
                        {
                            filterEntriesToRemove.Add(entry);
                            isSthRemoved = true;

                            continue;
                        }

                        // If B is assigned to A and is checked before A is marked for removal, B
                        // survives that pass. On the next pass A is gone, so B is removed then.
                        if (filterParts[0] == "assigned_to")
                        {
                            if (entries.All(e => e.Key != filterParts[1]) || filterEntriesToRemove.Any(e => e.Key == filterParts[1]))
                            {
                                filterEntriesToRemove.Add(entry);
                                isSthRemoved = true;

                                continue;
                            }
                        }

                        // Removes the entry when the Boolean filter it depends on exists and is
                        // off.
                        if (filterParts[0] == "requires_filter" && filter.ContainsKey(filterParts[1]) && !filter[filterParts[1]])
                        {
                            filterEntriesToRemove.Add(entry);
                            isSthRemoved = true;
                        }
                    }
                }
                entries.RemoveAll(e => filterEntriesToRemove.Contains(e));
                filterEntriesToRemove.Clear();
            } while (isSthRemoved);            
        }

        /// <summary>
        /// Types without a marker count as not collectable.
        /// </summary>
        private Boolean MapEntryIsCollectable(MapEntry e)
        {
            return this.MapMarkers.FirstOrDefault(m => m.Type == e.Type)?.Collectable ?? false;
        }

        /// <summary>
        /// Sets IsDone on the given entries and lines, and on SelectedEntry, from the progress JSON
        /// for the active mode. Keys missing from it become false. If the mode has no progress yet,
        /// nothing is changed. The same list is returned.
        /// </summary>
        private List<MapEntry> LoadProgress(List<MapEntry> entries, List<MapLine> lines = null, String loadByEntryKey = null)
        {
            try {
                _isProgressLoading = true;

                // Settings that are not yet initialized are set up with the default mode first, so
                // that Progress and ActiveMode can be read.
                if (!_settings.AppSettingsFullyInitialized)
                {
                    var mode = Mvx.IoCProvider.Resolve<IModeDatabaseRepository>().GetDefault();
                    _settings.Init(mode);
                }

                // Progress is stored as JSON mapping each mode to a dictionary from entry key to
                // done flag.
                var progress = JsonConvert.DeserializeObject<IDictionary<String, IDictionary<String, Boolean>>>(_settings.Progress);
                var currentMode = _settings.ActiveMode;
                if (progress.ContainsKey(currentMode))
                {
                    foreach (var e in entries)
                    {
                        e.IsDone = progress[currentMode].ContainsKey(e.Key) && progress[currentMode][e.Key];
                    }

                    if (lines != null && lines.Any())
                    {
                        foreach (var e in lines)
                        {
                            e.IsDone = progress[currentMode].ContainsKey(e.Key) && progress[currentMode][e.Key];
                        }
                    } 

                    if (this.SelectedEntry != null)
                    {
                        
                        // SelectedEntry keeps its value when its key is the one being saved. If
                        // the user just marked it done, the older stored value must not overwrite
                        // that before StoreProgress writes it.
                        if (String.IsNullOrEmpty(loadByEntryKey) || this.SelectedEntry.Key != loadByEntryKey)
                        {
                            this.SelectedEntry.IsDone = progress[currentMode].ContainsKey(this.SelectedEntry.Key) && progress[currentMode][this.SelectedEntry.Key];
                        }
                    }
                }

                return entries;
            } finally
            {
                _isProgressLoading = false;
            }
        }

        /// <summary>
        /// Same lookup as LoadProgress for one entry outside MapEntries. The entry is left
        /// unchanged when the mode has no progress.
        /// </summary>
        private void LoadSingleProgress(MapEntry entry)
        {
            try
            {
                _isProgressLoading = true;

                var progress = JsonConvert.DeserializeObject<IDictionary<String, IDictionary<String, Boolean>>>(_settings.Progress);
                if (progress.ContainsKey(_settings.ActiveMode))
                {
                    entry.IsDone = progress[_settings.ActiveMode].ContainsKey(entry.Key) && progress[_settings.ActiveMode][entry.Key];
                }

            } finally
            {
                _isProgressLoading = false;
            }
        }

        /// <summary>
        /// Saves one key's done state by rebuilding the whole done set for the active mode and
        /// replacing that mode's dictionary in the progress JSON. Only keys of entries returned by
        /// GetAllUnfiltered carry over, along with the key being saved.
        /// </summary>
        private void StoreProgress(String key, Boolean value)
        {
            if (this._isProgressLoading)
            {
                return;
            }

            // All entries, not only this map's, are loaded with the stored progress, skipping
            // SelectedEntry for this key.
            var allMapEntries = this.LoadProgress(_mapEntryDatabaseRepository.GetAllUnfiltered().ToList(), loadByEntryKey: key);

            var entries = new Dictionary<String, Boolean>();

            // Only done entries are collected, so for keys shared by several entries the result is
            // true once any of them is done.
            foreach (var entry in allMapEntries.Where(e => e.IsDone))
            {
                if (!entries.ContainsKey(entry.Key))
                {
                    entries.Add(entry.Key, entry.IsDone);
                }
                else if(!entries[entry.Key])
                {
                    entries[entry.Key] = entry.IsDone;
                }
            }

            // The saved key is always written, so unticking leaves an explicit false. Stored
            // {A:true, B:true} with B unticked becomes {A:true, B:false}.
            if (entries.ContainsKey(key))
            {
                entries[key] = value;
            }
            else
            {
                entries.Add(key, value);
            }

            var progress = JsonConvert.DeserializeObject<IDictionary<String, IDictionary<String, Boolean>>>(_settings.Progress);
            var currentMode = _settings.ActiveMode;
            // A mode with no progress yet gets its first dictionary here.
            if (progress.ContainsKey(currentMode))
            {
                progress[currentMode] = entries;
            }
            else
            {
                progress.Add(currentMode, entries);
            }

            var newProgress = JsonConvert.SerializeObject(progress, new BooleanJsonConverter());
            _settings.Progress = newProgress;
        }

        /// <summary>
        /// Reloads entries when progress or user markers change anywhere in the app. The strong
        /// reference keeps the handler alive without relying on the token alone, so it has to be
        /// removed through UnregisterProgressChangedSubscription.
        /// </summary>
        private void RegisterProgressChangedSubscription()
        {
            this._progressChangedSubscriptionToken = _messenger.Subscribe<AppEvent>(async (AppEvent e) =>
            {
                if (e.Event == AppEvent.OccuredEvent.ProgressChanged
                    || e.Event == AppEvent.OccuredEvent.UserMarkersChanged)
                {
                    await this.UpdateMapEntries();
                }
            }, MvxReference.Strong);
        }

        private void UnregisterProgressChangedSubscription()
        {
            if (this._progressChangedSubscriptionToken != null)
            {
                _messenger.Unsubscribe<AppEvent>(this._progressChangedSubscriptionToken);
                this._progressChangedSubscriptionToken = null;
            }
        }

        /// <summary>
        /// Attaches OnEntryPropertyChanged to every loaded entry; each call must be paired with an
        /// unregister, or the handler runs several times for one change.
        /// </summary>
        private void RegisterMapEntriesPropertyChanged()
        {
            if (MapEntries != null && MapEntries.Any())
            {
                foreach (var e in this.MapEntries)
                {
                    e.PropertyChanged += this.OnEntryPropertyChanged;
                }
            }
        }
        
        /// <summary>
        /// Detaches the entry handlers. With alsoUnsetMapEntries, MapEntries becomes null as well,
        /// but only when it held entries.
        /// </summary>
        private void UnregisterMapEntriesPropertyChanged(Boolean alsoUnsetMapEntries = false)
        {
            if (this.MapEntries != null && this.MapEntries.Any())
            {
                foreach (var e in this.MapEntries)
                {
                    e.PropertyChanged -= this.OnEntryPropertyChanged;
                }

                if (alsoUnsetMapEntries)
                {
                    this.MapEntries = null;
                }
            }
        }

        private void RegisterSelectedEntryPropertyChanged()
        {
            if (this.SelectedEntry != null && !this._selectedEntryEventRegistered)
            {
                this.SelectedEntry.PropertyChanged += OnEntryPropertyChanged;
                this._selectedEntryEventRegistered = true;
            }
        }

        private void UnregisterSelectedEntryPropertyChanged()
        {
            if (this.SelectedEntry != null && this._selectedEntryEventRegistered)
            {
                this.SelectedEntry.PropertyChanged -= OnEntryPropertyChanged;
                this._selectedEntryEventRegistered = false;
            }
}
        
        /// <summary>
        /// Reacts only to IsDone changes made outside progress loading. It saves the new value,
        /// copies it to loaded entries with the same key, refreshes the map, and re-checks which
        /// handler should watch SelectedEntry.
        /// </summary>
        private async void OnEntryPropertyChanged(Object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "IsDone")
            {
                if (this._isProgressLoading)
                {
                    return;
                }

                var entry = sender as MapEntry;
                if (entry != null)
                {
                    // The progress subscription is dropped while saving, so any ProgressChanged
                    // event that arrives in the meantime does not start a second reload here. It
                    // is restored further down.
                    this.UnregisterProgressChangedSubscription();

                    this.StoreProgress(entry.Key, entry.IsDone);

                    // Waits at most 30 × 10 ms for a reload in progress to set MapEntries again.
                    for (var count = 0; (count < 30 && this.MapEntries == null); count++)
                    {
                        await Task.Delay(10);
                    }

                    // Entries that share a key share progress, so the other copies are updated.
                    // Their handlers are detached first so these assignments do not save the same
                    // value again.
                    if (this.MapEntries != null && this.MapEntries.Any((MapEntry e) =>
                    {
                        return e.Key == entry.Key && e.IsDone != entry.IsDone;
                    }))
                    {
                        this.UnregisterMapEntriesPropertyChanged();
                        foreach (var currentEntry in this.MapEntries.Where(e => e.Key == entry.Key && e.IsDone != entry.IsDone))
                        {
                            currentEntry.IsDone = entry.IsDone;
                        }

                        this.RegisterMapEntriesPropertyChanged();
                    }

                    // Finds the current "show_done" value. Only then is it known whether the
                    // toggled entry may have to disappear.
                    var currentFilter = string.Empty;
                    foreach (var group in this._mapFilterGroupings)
                    {
                        foreach (var entryDone in group.Entries.Where(e => e.IsSpecial && e.Key == "show_done"))
                        {
                            currentFilter = entryDone.CurrentValue.ToString();
                            break;
                        }

                        if (!string.IsNullOrEmpty(currentFilter))
                            break;
                    }

                    // With "Done" or "Undone" active, the entry may no longer pass the filter, so
                    // the entries are reloaded. Otherwise only the layer for this type is redrawn.
                    if (!string.IsNullOrEmpty(currentFilter) && currentFilter != "All")
                    {
                        await UpdateMapEntries();
                    }
                    else
                    {
                        this.UpdateLayerForType?.Invoke(this, entry.Type);
                    }

                    // Restores the subscription that was removed before saving.
                    this.RegisterProgressChangedSubscription();

                    // If the selected entry dropped out of MapEntries, for example when "Undone"
                    // hides an entry just marked done, it gets its own handler so further toggles
                    // in the popup are still saved. If it is loaded again, its own handler is
                    // removed, since the list subscription already covers it.
                    if (this.SelectedEntry != null && this.MapEntries != null)
                    {
                        if (!this._selectedEntryEventRegistered && this.MapEntries.All((MapEntry e) =>
                        {
                            return e.ID != this.SelectedEntry.ID;
                        }))
                        {
                            this.RegisterSelectedEntryPropertyChanged();
                        }
                        else if (this._selectedEntryEventRegistered && this.MapEntries.Any((MapEntry e) =>
                        {
                            return e.ID == this.SelectedEntry.ID;
                        }))
                        {
                            this.UnregisterSelectedEntryPropertyChanged();
                        }
                    }
                }
            }
        }        
        #endregion
    }
}
