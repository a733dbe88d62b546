/*
 * Describes the full set of app settings, from database version and purchase state through privacy
 * consents, appearance, map controls, cloud sync and sponsor details, along with a flag for full
 * initialization. Several members carry the Newtonsoft.Json JsonIgnore attribute. Two flag enums
 * define how map gestures and level selector options combine.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using AlteTia.Core.Helpers;
using AlteTia.Core.Model.Data;
using AlteTia.Resources;
using Theme = AlteTia.Resources.Theme;

namespace AlteTia.Core.Model.Settings {
    public interface IAppSettings {
        bool AppSettingsFullyInitialized { get; }

        int DataDatabaseVersion { get; set; }

        MapSettings MapSettings { get; set; }

        SafeDictionary<string, object> ChecklistSettings { get; set; }


        bool IsAboUnlock { get; set; }

        bool RequiresNewPurchaseValidation { get; set; }

        SafeDictionary<string, string> UnlockVerifyData { get; set; }

        HashSet<string> OpenPurchases { get; set; }

        HashSet<string> PurchasedUnlocks { get; set; }


        bool RemoveAds { get; set; }


        [JsonIgnore]
        ulong DataTimestamp { get; set; }

        [JsonIgnore]
        string UserMarkers { get; set; }

        [JsonIgnore]
        string Progress { get; set; }

        [JsonIgnore]
        string EquipmentProgress { get; set; }


        [JsonIgnore]
        bool AndroidNavigationTutorialShown { get; set; }

        [JsonIgnore]
        bool FaqOpenedOnce { get; set; }

        [JsonIgnore]
        IReadOnlyDictionary<string, object> DefaultUserValues { get; }

        bool TermsOfServiceAccepted { get; set; }


        bool DataPrivacySettingsShown { get; set; }

        bool AllowPersonalizedAds { get; set; }

        bool AllowAnalyticsTracking { get; set; }

        bool AllowCrashesTracking { get; set; }

        bool AllowPushMessages { get; set; }


        string SelectedLanguage { get; set; }

        Theme SelectedAppTheme { get; set; }

        bool KeepScreenActive { get; set; }


        string ActiveMode { get; set; }


        bool ShowMapSearch { get; set; }

        MapInteraction MapInteraction { get; set; }

        bool OnlyTopMapMarker { get; set; }

        MapLevelSelector MapLevelSelector { get; set; }

        bool ShowAddUserMarker { get; set; }

        MapInteraction AddUserMarkerAction { get; set; }

        bool ShowMapZoomSlider { get; set; }

        bool StoreMapPositions { get; set; }

        bool ShowActiveQuestOnMap { get; set; }

        bool RenderMapWithGPU { get; set; }

        bool ShowChecklistSummary { get; set; }

        float FlowColumnWidth { get; set; }


        bool UseCloudSync { get; set; }

        string CrossPlatformSyncID { get; set; }


        bool ListAsSponsor { get; set; }

        string SponsorName { get; set; }

        string SponsorMail { get; set; }

        int AppStartCounter { get; set; }

        bool VerifiedUniqueID { get; set; }


        /// <summary>
        /// Takes a Mode value, although ActiveMode itself is stored as a string.
        /// </summary>
        void Init(Mode defaultMode);

        /// <summary>
        /// Reads and writes settings as strings addressed by cloud-sync key, the same value type
        /// that ICloudSyncService stores and receives.
        /// </summary>
        string GetValueForCloudSyncKey(string key);

        void SetValueForCloudSyncKey(string key, string value);
    }

    /// <summary>
    /// Bit flags, so several tap gestures can be combined; for example, SingleTap | LongTap = 0x1 |
    /// 0x4 = 0x5.
    /// </summary>
    [Flags]
    public enum MapInteraction {
        SingleTap = 0x1,
        DoubleTap = 0x2,
        LongTap = 0x4
    }

    /// <summary>
    /// Packs side and content into separate hex nibbles: Left 0xF000 or Right 0x0F00, combined with
    /// Icon 0x00F0 and/or Buttons 0x000F; for example, LeftBoth = 0xF000 | 0x00FF = 0xF0FF.
    /// </summary>
    [Flags]
    public enum MapLevelSelector {
        /// <summary>
        /// These composites reference members declared further down; C# resolves enum member values
        /// regardless of declaration order.
        /// </summary>
        LeftBoth = Left | Both,
        LeftIcon = Left | Icon,
        LeftButtons = Left | Buttons,
        RightBoth = Right | Both,
        RightIcon = Right | Icon,
        RightButtons = Right | Buttons,
        /// <summary>
        /// None is 0, the default for an unset value, and has no side or content bits.
        /// </summary>
        None = 0,
        Left = 0xF000,
        Right = 0x0F00,
        /// <summary>
        /// Both = 0x00F0 | 0x000F = 0x00FF.
        /// </summary>
        Both = Icon | Buttons,
        Icon = 0x00F0,
        Buttons = 0x000F
    }
}
