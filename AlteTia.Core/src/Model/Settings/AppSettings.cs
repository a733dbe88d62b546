/*
 * Persists app settings as properties that read and write the platform preference store on every
 * access, so nothing is cached except the default table and the injected services. Purchase and
 * unlock values go through secure storage when the platform supports it and fall back to
 * preferences otherwise. The three progress strings are checked as JSON, timestamped and announced
 * through the messenger when they change, and changing the cloud sync switch reconciles them with
 * the cloud service. Init must have filled DefaultUserValues before any getter reads it, and
 * MapSettings is stored as one JSON string.
 */
using System;
using Newtonsoft.Json.Linq;
using Plugin.SecureStorage;
using System.Collections.Generic;
using Xamarin.Essentials;
using Newtonsoft.Json;
using AlteTia.Core.DependencyServices;
using Xamarin.Forms.Internals;
using AlteTia.Resources;
using AlteTia.Core.Helpers;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Model.Data;
using System.Text.RegularExpressions;
using AlteTia.Core.Model.Messages;

namespace AlteTia.Core.Model.Settings
{
    /// <summary>
    /// No settings are held in fields: each property uses its own name as its storage key via
    /// nameof, so renaming a property changes its key and leaves the previously saved value unread.
    /// </summary>
    public class AppSettings : IAppSettings
    {
        private readonly IMvxMessenger _messenger;
        private readonly ICloudSyncService _cloudSyncService;
        /// <summary>
        /// True only after Init receives a mode whose Key is non-null; the constructor's Init(null)
        /// leaves it false.
        /// </summary>
        public bool AppSettingsFullyInitialized { get; private set; }
        public int DataDatabaseVersion { get => Preferences.Get(nameof(DataDatabaseVersion), 0); set => Preferences.Set(nameof(DataDatabaseVersion), value); }
        /// <summary>
        /// Each get builds a new MapSettings from the stored JSON and falls back to an empty
        /// instance when the text is not valid JSON, so changes to the returned object are lost
        /// unless it is assigned back. A set writes only when Save produced valid JSON.
        /// </summary>
        public MapSettings MapSettings { get { MapSettings settings = new MapSettings(); string data = Preferences.Get(nameof(MapSettings), "{}"); if (IsValidJson(data)) settings.Load(data); return settings; } set { string data = value.Save(); if (IsValidJson(data)) Preferences.Set(nameof(MapSettings), data); } }
        /// <summary>
        /// Like MapSettings, each get deserializes a fresh dictionary, so edits persist only when
        /// the dictionary is assigned back through the setter.
        /// </summary>
        public SafeDictionary<string, object> ChecklistSettings { get => JsonConvert.DeserializeObject<SafeDictionary<string, object>>(Preferences.Get(nameof(ChecklistSettings), "{}")); set => Preferences.Set(nameof(ChecklistSettings), JsonConvert.SerializeObject(value)); }

        // Secure saved data
        public bool IsAboUnlock { get => GetSecureStorageValue(nameof(IsAboUnlock), false); set => SetSecureStorageValue(nameof(IsAboUnlock), value); }
        public bool RequiresNewPurchaseValidation { get => GetSecureStorageValue(nameof(RequiresNewPurchaseValidation), false); set => SetSecureStorageValue(nameof(RequiresNewPurchaseValidation), value); }
        /// <summary>
        /// JSON-backed collections are written as serialized strings through the generic
        /// SetSecureStorageValue and parsed on read. When nothing is stored they default to "{}" or
        /// "[]".
        /// </summary>
        public SafeDictionary<string, string> UnlockVerifyData { get => GetSecureStorageValue<SafeDictionary<string, string>>(nameof(UnlockVerifyData), "{}", JsonConvert.DeserializeObject<SafeDictionary<string, string>>); set => SetSecureStorageValue(nameof(UnlockVerifyData), value); }
        public HashSet<string> OpenPurchases { get => GetSecureStorageValue(nameof(OpenPurchases), "[]", JsonConvert.DeserializeObject<HashSet<string>>); set => SetSecureStorageValue(nameof(OpenPurchases), value); }
        public HashSet<string> PurchasedUnlocks { get => GetSecureStorageValue(nameof(PurchasedUnlocks), "[]", JsonConvert.DeserializeObject<HashSet<string>>); set => SetSecureStorageValue(nameof(PurchasedUnlocks), value); }
        public bool RemoveAds { get => GetSecureStorageValue(nameof(RemoveAds), false); set => SetSecureStorageValue(nameof(RemoveAds), value); }

        // Configurational data that gets persisted
        [JsonIgnore]
        public ulong DataTimestamp { get => Convert.ToUInt64(Preferences.Get(nameof(DataTimestamp), "0")); set => Preferences.Set(nameof(DataTimestamp), value.ToString()); }
        /// <summary>
        /// DataTimestamp above is kept as a decimal string and parsed with Convert.ToUInt64. This
        /// setter compares the incoming value with the stored one and replaces empty or non-JSON
        /// input with "[]". It refreshes DataTimestamp on every assignment, even an unchanged one,
        /// and publishes UserMarkersChanged only when the raw input differed; for example,
        /// assigning "oops" while "[]" is stored saves "[]" but still publishes.
        /// </summary>
        [JsonIgnore]
        public string UserMarkers { get => Preferences.Get(nameof(UserMarkers), "[]"); set { bool changed = UserMarkers != value; string newValue = !string.IsNullOrEmpty(value) && IsValidJson(value) ? value : "[]"; Preferences.Set(nameof(UserMarkers), newValue); DataTimestamp = TimestampHelper.GetCurrentUnixTimestamp(); if (changed) _messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.UserMarkersChanged, nameof(UserMarkers))); } }
        /// <summary>
        /// Follows the UserMarkers pattern with "{}" as the fallback. Progress and
        /// EquipmentProgress both publish ProgressChanged and are told apart by the property name
        /// carried in the event.
        /// </summary>
        [JsonIgnore]
        public string Progress { get => Preferences.Get(nameof(Progress), "{}"); set { bool changed = Progress != value; string newValue = !string.IsNullOrEmpty(value) && IsValidJson(value) ? value : "{}"; Preferences.Set(nameof(Progress), newValue); DataTimestamp = TimestampHelper.GetCurrentUnixTimestamp(); if (changed) _messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.ProgressChanged, nameof(Progress))); } }
        [JsonIgnore]
        public string EquipmentProgress { get => Preferences.Get(nameof(EquipmentProgress), "{}"); set { bool changed = EquipmentProgress != value; string newValue = !string.IsNullOrEmpty(value) && IsValidJson(value) ? value : "{}"; Preferences.Set(nameof(EquipmentProgress), newValue); DataTimestamp = TimestampHelper.GetCurrentUnixTimestamp(); if (changed) _messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.ProgressChanged, nameof(EquipmentProgress))); } }
        public bool AndroidNavigationTutorialShown { get => Preferences.Get(nameof(AndroidNavigationTutorialShown), false); set => Preferences.Set(nameof(AndroidNavigationTutorialShown), value); }
        public bool FaqOpenedOnce { get => Preferences.Get(nameof(FaqOpenedOnce), false); set => Preferences.Set(nameof(FaqOpenedOnce), value); }

        /// <summary>
        /// Built by Init. The getters below unbox entries with casts such as (bool) or (float), so
        /// each default must be boxed as exactly that type; storing 1 instead of 1f for
        /// FlowColumnWidth would make its getter throw InvalidCastException.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyDictionary<string, object> DefaultUserValues { get; private set; }
        /// <summary>
        /// When the key is unset, the Preferences lookup returns the default from the table without
        /// writing it. The setter stores a value only when it actually changes.
        /// </summary>
        public bool TermsOfServiceAccepted { get => Preferences.Get(nameof(TermsOfServiceAccepted), (bool)DefaultUserValues[nameof(TermsOfServiceAccepted)]); set => SetValueIfDifferent(TermsOfServiceAccepted, nameof(TermsOfServiceAccepted), value); }
        public bool DataPrivacySettingsShown { get => Preferences.Get(nameof(DataPrivacySettingsShown), (bool)DefaultUserValues[nameof(DataPrivacySettingsShown)]); set => SetValueIfDifferent(DataPrivacySettingsShown, nameof(DataPrivacySettingsShown), value); }
        public bool AllowPersonalizedAds { get => Preferences.Get(nameof(AllowPersonalizedAds), (bool)DefaultUserValues[nameof(AllowPersonalizedAds)]); set => SetValueIfDifferent(AllowPersonalizedAds, nameof(AllowPersonalizedAds), value); }
        public bool AllowAnalyticsTracking { get => Preferences.Get(nameof(AllowAnalyticsTracking), (bool)DefaultUserValues[nameof(AllowAnalyticsTracking)]); set => SetValueIfDifferent(AllowAnalyticsTracking, nameof(AllowAnalyticsTracking), value); }
        public bool AllowCrashesTracking { get => Preferences.Get(nameof(AllowCrashesTracking), (bool)DefaultUserValues[nameof(AllowCrashesTracking)]); set => SetValueIfDifferent(AllowCrashesTracking, nameof(AllowCrashesTracking), value); }
        public bool AllowPushMessages { get => Preferences.Get(nameof(AllowPushMessages), (bool)DefaultUserValues[nameof(AllowPushMessages)]); set => SetValueIfDifferent(AllowPushMessages, nameof(AllowPushMessages), value); }
        public string SelectedLanguage { get => Preferences.Get(nameof(SelectedLanguage), DefaultUserValues[nameof(SelectedLanguage)]?.ToString()); set => SetValueIfDifferent(SelectedLanguage, nameof(SelectedLanguage), value); }
        /// <summary>
        /// Enum settings are saved by name and parsed back with Enum.Parse, and the default is
        /// turned into its name with ToString. This setter writes every time rather than going
        /// through SetValueIfDifferent.
        /// </summary>
        public Theme SelectedAppTheme { get => (Theme)Enum.Parse(typeof(Theme), Preferences.Get(nameof(SelectedAppTheme), DefaultUserValues[nameof(SelectedAppTheme)].ToString())); set => Preferences.Set(nameof(SelectedAppTheme), value.ToString()); }
        public bool KeepScreenActive { get => Preferences.Get(nameof(KeepScreenActive), (bool)DefaultUserValues[nameof(KeepScreenActive)]); set => SetValueIfDifferent(KeepScreenActive, nameof(KeepScreenActive), value); }
        public string ActiveMode { get => Preferences.Get(nameof(ActiveMode), DefaultUserValues[nameof(ActiveMode)]?.ToString()); set => SetValueIfDifferent(ActiveMode, nameof(ActiveMode), value); }
        public bool ShowMapSearch { get => Preferences.Get(nameof(ShowMapSearch), (bool)DefaultUserValues[nameof(ShowMapSearch)]); set => SetValueIfDifferent(ShowMapSearch, nameof(ShowMapSearch), value); }
        public MapInteraction MapInteraction { get => (MapInteraction)Enum.Parse(typeof(MapInteraction), Preferences.Get(nameof(MapInteraction), DefaultUserValues[nameof(MapInteraction)].ToString())); set => Preferences.Set(nameof(MapInteraction), value.ToString()); }
        public bool OnlyTopMapMarker { get => Preferences.Get(nameof(OnlyTopMapMarker), (bool)DefaultUserValues[nameof(OnlyTopMapMarker)]); set => SetValueIfDifferent(OnlyTopMapMarker, nameof(OnlyTopMapMarker), value); }
        public MapLevelSelector MapLevelSelector { get => (MapLevelSelector)Enum.Parse(typeof(MapLevelSelector), Preferences.Get(nameof(MapLevelSelector), DefaultUserValues[nameof(MapLevelSelector)].ToString())); set => Preferences.Set(nameof(MapLevelSelector), value.ToString()); }
        public bool ShowAddUserMarker { get => Preferences.Get(nameof(ShowAddUserMarker), (bool)DefaultUserValues[nameof(ShowAddUserMarker)]); set => SetValueIfDifferent(ShowAddUserMarker, nameof(ShowAddUserMarker), value); }
        public MapInteraction AddUserMarkerAction { get => (MapInteraction)Enum.Parse(typeof(MapInteraction), Preferences.Get(nameof(AddUserMarkerAction), DefaultUserValues[nameof(AddUserMarkerAction)].ToString())); set => Preferences.Set(nameof(AddUserMarkerAction), value.ToString()); }
        public bool ShowMapZoomSlider { get => Preferences.Get(nameof(ShowMapZoomSlider), (bool)DefaultUserValues[nameof(ShowMapZoomSlider)]); set => SetValueIfDifferent(ShowMapZoomSlider, nameof(ShowMapZoomSlider), value); }
        /// <summary>
        /// Turning this off clears every saved map position by reading MapSettings, emptying it and
        /// assigning it back, because the getter returns a copy. This happens on each false
        /// assignment, even when the value was already false.
        /// </summary>
        public bool StoreMapPositions { get => Preferences.Get(nameof(StoreMapPositions), (bool)DefaultUserValues[nameof(StoreMapPositions)]); set { SetValueIfDifferent(StoreMapPositions, nameof(StoreMapPositions), value); if (!value) { var mapSettings = MapSettings; mapSettings.Positions.Clear(); MapSettings = mapSettings; } } }
        public bool ShowActiveQuestOnMap { get => Preferences.Get(nameof(ShowActiveQuestOnMap), (bool)DefaultUserValues[nameof(ShowActiveQuestOnMap)]); set => SetValueIfDifferent(ShowActiveQuestOnMap, nameof(ShowActiveQuestOnMap), value); }
        public bool RenderMapWithGPU { get => Preferences.Get(nameof(RenderMapWithGPU), (bool)DefaultUserValues[nameof(RenderMapWithGPU)]); set => SetValueIfDifferent(RenderMapWithGPU, nameof(RenderMapWithGPU), value); }
        public bool ShowChecklistSummary { get => Preferences.Get(nameof(ShowChecklistSummary), (bool)DefaultUserValues[nameof(ShowChecklistSummary)]); set => SetValueIfDifferent(ShowChecklistSummary, nameof(ShowChecklistSummary), value); }
        public float FlowColumnWidth { get => Preferences.Get(nameof(FlowColumnWidth), (float)DefaultUserValues[nameof(FlowColumnWidth)]); set => SetValueIfDifferent(FlowColumnWidth, nameof(FlowColumnWidth), value); }
        /// <summary>
        /// Sync runs only when the stored value actually changed, in either direction, and the
        /// cloud service supports sync. For each of UserMarkers, Progress and EquipmentProgress,
        /// cloud data is adopted through the property setter, which validates it, stamps the time
        /// and publishes events.
        /// </summary>
        public bool UseCloudSync { get => Preferences.Get(nameof(UseCloudSync), (bool)DefaultUserValues[nameof(UseCloudSync)]); set { if (SetValueIfDifferent(UseCloudSync, nameof(UseCloudSync), value)) { if (_cloudSyncService.SupportCloudSync) { ulong time = 0; string data = _cloudSyncService.ReceiveString("UserMarkers", out time); // When no valid cloud data could be found, store current value in cloud
                                    // The pattern matches text made of only two bracket or brace
                                    // characters with optional whitespace, such as "{}" or "[ ]",
                                    // so an empty cloud document counts as no data.
                                    if (!string.IsNullOrEmpty(data) && !Regex.IsMatch(data, "^(\\s*[\\{\\[\\]\\}]\\s*[\\{\\[\\]\\}]\\s*)$")) UserMarkers = data; else _cloudSyncService.StoreString("UserMarkers", UserMarkers); data = _cloudSyncService.ReceiveString("Progress", out time);
                                    if (!string.IsNullOrEmpty(data) && !Regex.IsMatch(data, "^(\\s*[\\{\\[\\]\\}]\\s*[\\{\\[\\]\\}]\\s*)$")) Progress = data; else _cloudSyncService.StoreString("Progress", Progress);
                                    data = _cloudSyncService.ReceiveString("EquipmentProgress", out time);
                                    if (!string.IsNullOrEmpty(data) && !Regex.IsMatch(data, "^(\\s*[\\{\\[\\]\\}]\\s*[\\{\\[\\]\\}]\\s*)$")) EquipmentProgress = data; else _cloudSyncService.StoreString("EquipmentProgress", EquipmentProgress);
                                    // Assigned after the three setters so it replaces the
                                    // timestamps they wrote. time holds what the last
                                    // ReceiveString call, the one for EquipmentProgress, reported.
                                    DataTimestamp = time; } } } }
        public string CrossPlatformSyncID { get => Preferences.Get(nameof(CrossPlatformSyncID), DefaultUserValues[nameof(CrossPlatformSyncID)]?.ToString()); set => SetValueIfDifferent(CrossPlatformSyncID, nameof(CrossPlatformSyncID), value); }

        public bool ListAsSponsor { get => Preferences.Get(nameof(ListAsSponsor), false); set => Preferences.Set(nameof(ListAsSponsor), value); }
        public string SponsorName { get => Preferences.Get(nameof(SponsorName), string.Empty); set => Preferences.Set(nameof(SponsorName), value); }
        public string SponsorMail { get => Preferences.Get(nameof(SponsorMail), string.Empty); set => Preferences.Set(nameof(SponsorMail), value); }
        public int AppStartCounter { get => Preferences.Get(nameof(AppStartCounter), 0); set => Preferences.Set(nameof(AppStartCounter), value); }
        public bool VerifiedUniqueID { get => Preferences.Get(nameof(VerifiedUniqueID), false); set => Preferences.Set(nameof(VerifiedUniqueID), value); }

        public AppSettings(IMvxMessenger messenger, ICloudSyncService cloudSyncService)
        {
            // Init(null) runs first so DefaultUserValues exists before any setting is read.
            // ActiveMode then defaults to null, and AppSettingsFullyInitialized stays false until
            // Init is called again with a mode.
            Init(null);
            _messenger = messenger;
            _cloudSyncService = cloudSyncService;
        }

        #region public functions
        /// <summary>
        /// Replaces the whole default table on each call; only the ActiveMode entry depends on the
        /// argument, taking the mode's Key.
        /// </summary>
        public void Init(Mode defaultMode)
        {
            DefaultUserValues = new Dictionary<string, object>
            {
                { nameof(TermsOfServiceAccepted), false },
                { nameof(DataPrivacySettingsShown), false },
                { nameof(AllowPersonalizedAds), true },
                { nameof(AllowAnalyticsTracking), true },
                { nameof(AllowCrashesTracking), true },
                { nameof(AllowPushMessages), true },
                { nameof(SelectedLanguage), null },
                { nameof(SelectedAppTheme), Theme.Dark },
                { nameof(KeepScreenActive), false },
                { nameof(ActiveMode), defaultMode?.Key },
                { nameof(ShowMapSearch), true },
                { nameof(MapInteraction), MapInteraction.SingleTap },
                { nameof(OnlyTopMapMarker), false },
                { nameof(MapLevelSelector), MapLevelSelector.LeftBoth },
                { nameof(ShowAddUserMarker), true },
                { nameof(AddUserMarkerAction), MapInteraction.SingleTap },
                { nameof(ShowMapZoomSlider), true },
                { nameof(StoreMapPositions), true },
                { nameof(ShowActiveQuestOnMap), false },
                { nameof(RenderMapWithGPU), true },
                { nameof(ShowChecklistSummary), true },
                { nameof(FlowColumnWidth), 1f },
                { nameof(UseCloudSync), true },
                { nameof(CrossPlatformSyncID), null },
            };

            if (DefaultUserValues[nameof(ActiveMode)] != null)
                AppSettingsFullyInitialized = true;
        }

        /// <summary>
        /// Maps a cloud sync key to its current local string. Only "Progress" and
        /// "EquipmentProgress" are handled; any other key, including "UserMarkers", yields null.
        /// </summary>
        public string GetValueForCloudSyncKey(string key) {
            switch (key) {
                case nameof(Progress): return Progress;
                case nameof(EquipmentProgress): return EquipmentProgress;
            }
            return null;
        }

        /// <summary>
        /// Counterpart of GetValueForCloudSyncKey: unknown keys are ignored, and known ones go
        /// through the property setters, so the value is validated, timestamped and announced.
        /// </summary>
        public void SetValueForCloudSyncKey(string key, string value)
        {
            switch (key)
            {
                case nameof(Progress): Progress = value; break;
                case nameof(EquipmentProgress): EquipmentProgress = value; break;
            }
        }
        #endregion

        #region private functions
        /// <summary>
        /// Returns whether it wrote, which UseCloudSync uses to start syncing only on a real
        /// change.
        /// </summary>
        private bool SetValueIfDifferent(bool currentValue, string key, bool value)
        {
            if (currentValue != value)
            {
                Preferences.Set(key, value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Floats count as different only when they differ by more than 0.0001, so changing 1.0 to
        /// 1.00005 writes nothing and returns false.
        /// </summary>
        private bool SetValueIfDifferent(float currentValue, string key, float value)
        {
            if (Math.Abs(currentValue - value) > 0.0001)
            {
                Preferences.Set(key, value);
                return true;
            }
            return false;
        }

        private bool SetValueIfDifferent(string currentValue, string key, string value)
        {
            if(currentValue != value)
            {
                Preferences.Set(key, value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// With secure storage the bool is kept as its string form ("True" or "False") and
        /// converted back. Text that Convert.ToBoolean cannot parse yields the default.
        /// </summary>
        private bool GetSecureStorageValue(string key, bool defaultValue)
        {
            try { return CrossSecureStorage.IsSupported ? Convert.ToBoolean(CrossSecureStorage.Current.GetValue(key, defaultValue.ToString())) : Preferences.Get(key, defaultValue); }
            catch (FormatException) { return defaultValue; }
        }

        private string GetSecureStorageValue(string key, string defaultValue)
        {
            try { return CrossSecureStorage.IsSupported ? CrossSecureStorage.Current.GetValue(key, defaultValue) : Preferences.Get(key, defaultValue); }
            catch (FormatException) { return defaultValue; }
        }

        /// <summary>
        /// Reads the raw string first and then converts it. A FormatException from either step
        /// makes it run the converter on the default text instead.
        /// </summary>
        private TResult GetSecureStorageValue<TResult>(string key, string defaultValue, Func<string, TResult> converter)
        {
            try
            {
                string value = GetSecureStorageValue(key, defaultValue);
                return converter(value);
            }
            catch (FormatException)
            {
                return converter(defaultValue);
            }
        } 

        private void SetSecureStorageValue(string key, bool value)
        {
            if (CrossSecureStorage.IsSupported)
                CrossSecureStorage.Current.SetValue(key, value.ToString());
            else
                Preferences.Set(key, value);
        }

        private void SetSecureStorageValue(string key, string value)
        {
            if (CrossSecureStorage.IsSupported)
                CrossSecureStorage.Current.SetValue(key, value);
            else
                Preferences.Set(key, value);
        }

        /// <summary>
        /// HashSet and dictionary values land here and are serialized to a JSON string, which the
        /// getters' converters parse back. Bool arguments resolve to the bool overload instead.
        /// </summary>
        private void SetSecureStorageValue<TValue>(string key, TValue value)
        {
            string data = JsonConvert.SerializeObject(value);
            SetSecureStorageValue(key, data);
        }

        /// <summary>
        /// Expects a non-null string. Only text whose trimmed form begins and ends with matching
        /// braces or brackets is passed to JToken.Parse, so bare values such as 42 are rejected
        /// without parsing.
        /// </summary>
        private static bool IsValidJson(string input)
        {
            input = input.Trim();
            if ((input.StartsWith("{", StringComparison.Ordinal) && input.EndsWith("}", StringComparison.Ordinal)) || (input.StartsWith("[", StringComparison.Ordinal) && input.EndsWith("]", StringComparison.Ordinal)))
            {
                try { return JToken.Parse(input) != null; }
                catch (JsonReaderException) { return false; }
                catch (Exception) { return false; }
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// Map state serialized as one JSON object whose four keys are the property names; Save writes
    /// that object and Load reads it back.
    /// </summary>
    public class MapSettings
    {
        public class Position
        {
            public double Longitude { get; set; }
            public double Latitude { get; set; }
            public double Resolution { get; set; }
            /// <summary>
            /// Returns a separate copy with the same three values, so the copy can be changed
            /// without touching the instance held in Positions.
            /// </summary>
            public Position NewInstance() => new Position() { Longitude = Longitude, Latitude = Latitude, Resolution = Resolution };
        }

        public string LastUsedOverworld { get; set; }
        public List<string> AvailableMaps { get; set; }
        public SafeDictionary<string, object> Filter { get; set; }
        public SafeDictionary<string, Position> Positions { get; set; }

        public MapSettings()
        {
            AvailableMaps = new List<string>();
            Filter = new SafeDictionary<string, object>();
            Positions = new SafeDictionary<string, Position>();
        }

        /// <summary>
        /// JObject.Parse requires the data to be a JSON object. Each collection is cleared before
        /// it is refilled, so a missing key leaves it empty rather than keeping earlier entries,
        /// while LastUsedOverworld keeps its current value when its key is absent.
        /// </summary>
        public void Load(string data)
        {
            var json = JObject.Parse(data);
            if (json.ContainsKey(nameof(LastUsedOverworld)))
                LastUsedOverworld = json[nameof(LastUsedOverworld)].ToString();
            AvailableMaps.Clear();
            if (json.ContainsKey(nameof(AvailableMaps)))
                foreach (string map in JsonConvert.DeserializeObject<string[]>(json[nameof(AvailableMaps)].ToString()))
                    AvailableMaps.Add(map);
            Filter.Clear();
            if (json.ContainsKey(nameof(Filter)))
                foreach (var filter in JsonConvert.DeserializeObject<Dictionary<string, object>>(json[nameof(Filter)].ToString()))
                    Filter.Add(filter.Key, filter.Value);
            Positions.Clear();
            if (json.ContainsKey(nameof(Positions)))
                foreach (var position in JsonConvert.DeserializeObject<Dictionary<string, Position>>(json[nameof(Positions)].ToString()))
                {
                    Position val = position.Value;
                    // Positions with a NaN or infinite coordinate or resolution are skipped
                    // entirely instead of stored.
                    if (!double.IsInfinity(val.Latitude) && !double.IsNaN(val.Latitude) && !double.IsInfinity(val.Longitude) && !double.IsNaN(val.Longitude) && !double.IsInfinity(val.Resolution) && !double.IsNaN(val.Resolution))
                    {
                        // Clamp is given bounds of -1.9e7 to 1.9e7 for both coordinates and 2500
                        // to 78000 for the resolution before the position is added.
                        val.Longitude = val.Longitude.Clamp(-1.9e+07, 1.9e+07);
                        val.Latitude = val.Latitude.Clamp(-1.9e+07, 1.9e+07);
                        val.Resolution = val.Resolution.Clamp(2500d, 78000d);
                        Positions.Add(position.Key, val);
                    }
                }
        }

        /// <summary>
        /// Each property is serialized and reparsed into a JToken under the same key names Load
        /// looks for. JObject.ToString returns indented JSON.
        /// </summary>
        public string Save() => new JObject() { { nameof(LastUsedOverworld), JToken.Parse(JsonConvert.SerializeObject(LastUsedOverworld)) }, { nameof(AvailableMaps), JToken.Parse(JsonConvert.SerializeObject(AvailableMaps)) }, { nameof(Filter), JToken.Parse(JsonConvert.SerializeObject(Filter)) }, { nameof(Positions), JToken.Parse(JsonConvert.SerializeObject(Positions)) } }.ToString();
    }
}
