namespace AlteTia.Core.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public partial class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AlteTia.Core.Resources.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ActionSheet_DeleteAll {
            get {
                return ResourceManager.GetString("ActionSheet_DeleteAll", resourceCulture);
            }
        }
        
        public static string ActionSheet_DeleteProgress {
            get {
                return ResourceManager.GetString("ActionSheet_DeleteProgress", resourceCulture);
            }
        }
        
        public static string AdMob_ErrorCodeInternalError {
            get {
                return ResourceManager.GetString("AdMob_ErrorCodeInternalError", resourceCulture);
            }
        }
        
        public static string AdMob_ErrorCodeInvalidRequest {
            get {
                return ResourceManager.GetString("AdMob_ErrorCodeInvalidRequest", resourceCulture);
            }
        }
        
        public static string AdMob_ErrorCodeNetworkError {
            get {
                return ResourceManager.GetString("AdMob_ErrorCodeNetworkError", resourceCulture);
            }
        }
        
        public static string AdMob_ErrorCodeNoFill {
            get {
                return ResourceManager.GetString("AdMob_ErrorCodeNoFill", resourceCulture);
            }
        }
        
        public static string AlertDialog_Action_Accept {
            get {
                return ResourceManager.GetString("AlertDialog_Action_Accept", resourceCulture);
            }
        }
        
        public static string AlertDialog_Action_Cancel {
            get {
                return ResourceManager.GetString("AlertDialog_Action_Cancel", resourceCulture);
            }
        }
        
        public static string AlertDialog_Action_Copy {
            get {
                return ResourceManager.GetString("AlertDialog_Action_Copy", resourceCulture);
            }
        }
        
        public static string AlertDialog_Action_Load {
            get {
                return ResourceManager.GetString("AlertDialog_Action_Load", resourceCulture);
            }
        }
        
        public static string AlertDialog_Action_No {
            get {
                return ResourceManager.GetString("AlertDialog_Action_No", resourceCulture);
            }
        }
        
        public static string AlertDialog_Action_OK {
            get {
                return ResourceManager.GetString("AlertDialog_Action_OK", resourceCulture);
            }
        }
        
        public static string AlertDialog_Action_Purchase {
            get {
                return ResourceManager.GetString("AlertDialog_Action_Purchase", resourceCulture);
            }
        }
        
        public static string AlertDialog_Action_Start {
            get {
                return ResourceManager.GetString("AlertDialog_Action_Start", resourceCulture);
            }
        }
        
        public static string AlertDialog_Action_Yes {
            get {
                return ResourceManager.GetString("AlertDialog_Action_Yes", resourceCulture);
            }
        }
        
        public static string AlertDialog_Message_DeleteMapData {
            get {
                return ResourceManager.GetString("AlertDialog_Message_DeleteMapData", resourceCulture);
            }
        }
        
        public static string AlertDialog_Message_DeleteProgressDataWithCloud {
            get {
                return ResourceManager.GetString("AlertDialog_Message_DeleteProgressDataWithCloud", resourceCulture);
            }
        }
        
        public static string AlertDialog_Message_DeleteProgressDataWithoutCloud {
            get {
                return ResourceManager.GetString("AlertDialog_Message_DeleteProgressDataWithoutCloud", resourceCulture);
            }
        }
        
        public static string AlertDialog_Message_FunctionLocked {
            get {
                return ResourceManager.GetString("AlertDialog_Message_FunctionLocked", resourceCulture);
            }
        }
        
        public static string AlertDialog_Message_FunctionNotAvailable {
            get {
                return ResourceManager.GetString("AlertDialog_Message_FunctionNotAvailable", resourceCulture);
            }
        }
        
        public static string AlertDialog_Message_MigrationRestart {
            get {
                return ResourceManager.GetString("AlertDialog_Message_MigrationRestart", resourceCulture);
            }
        }
        
        public static string AlertDialog_Message_NoMapDownloaded {
            get {
                return ResourceManager.GetString("AlertDialog_Message_NoMapDownloaded", resourceCulture);
            }
        }
        
        public static string AlertDialog_Message_RequireReboot {
            get {
                return ResourceManager.GetString("AlertDialog_Message_RequireReboot", resourceCulture);
            }
        }
        
        public static string AlertDialog_Message_RestartRequiredGeneric {
            get {
                return ResourceManager.GetString("AlertDialog_Message_RestartRequiredGeneric", resourceCulture);
            }
        }
        
        public static string AlertDialog_Title_Error {
            get {
                return ResourceManager.GetString("AlertDialog_Title_Error", resourceCulture);
            }
        }
        
        public static string AlertDialog_Title_FunctionLocked {
            get {
                return ResourceManager.GetString("AlertDialog_Title_FunctionLocked", resourceCulture);
            }
        }
        
        public static string AlertDialog_Title_FunctionNotAvailable {
            get {
                return ResourceManager.GetString("AlertDialog_Title_FunctionNotAvailable", resourceCulture);
            }
        }
        
        public static string AlertDialog_Title_RestartRequired {
            get {
                return ResourceManager.GetString("AlertDialog_Title_RestartRequired", resourceCulture);
            }
        }
        
        public static string AlertDialog_Title_SecurityQuestion {
            get {
                return ResourceManager.GetString("AlertDialog_Title_SecurityQuestion", resourceCulture);
            }
        }
        
        public static string AlertDialog_Title_State {
            get {
                return ResourceManager.GetString("AlertDialog_Title_State", resourceCulture);
            }
        }
        
        public static string AlertDialog_Title_Success {
            get {
                return ResourceManager.GetString("AlertDialog_Title_Success", resourceCulture);
            }
        }
        
        public static string AlertDialog_Title_Warning {
            get {
                return ResourceManager.GetString("AlertDialog_Title_Warning", resourceCulture);
            }
        }
        
        public static string Android_NavigationTutorial_Content {
            get {
                return ResourceManager.GetString("Android_NavigationTutorial_Content", resourceCulture);
            }
        }
        
        public static string Android_NavigationTutorial_Title {
            get {
                return ResourceManager.GetString("Android_NavigationTutorial_Title", resourceCulture);
            }
        }
        
        public static string BugreportPage_Title {
            get {
                return ResourceManager.GetString("BugreportPage_Title", resourceCulture);
            }
        }
        
        public static string CollectableMoreTabPage_Title {
            get {
                return ResourceManager.GetString("CollectableMoreTabPage_Title", resourceCulture);
            }
        }
        
        public static string CollectablePage_bottle_Title {
            get {
                return ResourceManager.GetString("CollectablePage_bottle_Title", resourceCulture);
            }
        }
        
        public static string CollectablePage_dungeon_Title {
            get {
                return ResourceManager.GetString("CollectablePage_dungeon_Title", resourceCulture);
            }
        }
        
        public static string CollectablePage_equipment_Title {
            get {
                return ResourceManager.GetString("CollectablePage_equipment_Title", resourceCulture);
            }
        }
        
        public static string CollectablePage_goddesschest_Title {
            get {
                return ResourceManager.GetString("CollectablePage_goddesschest_Title", resourceCulture);
            }
        }
        
        public static string CollectablePage_goddesscube_Title {
            get {
                return ResourceManager.GetString("CollectablePage_goddesscube_Title", resourceCulture);
            }
        }
        
        public static string CollectablePage_gratitudecrystals_Title {
            get {
                return ResourceManager.GetString("CollectablePage_gratitudecrystals_Title", resourceCulture);
            }
        }
        
        public static string CollectablePage_heartcontainer_Title {
            get {
                return ResourceManager.GetString("CollectablePage_heartcontainer_Title", resourceCulture);
            }
        }
        
        public static string CollectablePage_heartpiece_Title {
            get {
                return ResourceManager.GetString("CollectablePage_heartpiece_Title", resourceCulture);
            }
        }
        
        public static string CollectablePage_other_Title {
            get {
                return ResourceManager.GetString("CollectablePage_other_Title", resourceCulture);
            }
        }
        
        public static string CollectablePage_Popup_Settings_Button_Close {
            get {
                return ResourceManager.GetString("CollectablePage_Popup_Settings_Button_Close", resourceCulture);
            }
        }
        
        public static string CollectablePage_Popup_Settings_Button_Reset {
            get {
                return ResourceManager.GetString("CollectablePage_Popup_Settings_Button_Reset", resourceCulture);
            }
        }
        
        public static string CollectablePage_Popup_Settings_Title {
            get {
                return ResourceManager.GetString("CollectablePage_Popup_Settings_Title", resourceCulture);
            }
        }
        
        public static string CollectablePage_Settings_Group {
            get {
                return ResourceManager.GetString("CollectablePage_Settings_Group", resourceCulture);
            }
        }
        
        public static string CollectablePage_Settings_SortOrder {
            get {
                return ResourceManager.GetString("CollectablePage_Settings_SortOrder", resourceCulture);
            }
        }
        
        public static string CollectablePage_Settings_SortOrder_Ascending {
            get {
                return ResourceManager.GetString("CollectablePage_Settings_SortOrder_Ascending", resourceCulture);
            }
        }
        
        public static string CollectablePage_Settings_SortOrder_Descending {
            get {
                return ResourceManager.GetString("CollectablePage_Settings_SortOrder_Descending", resourceCulture);
            }
        }
        
        public static string CollectableRootPage_Title {
            get {
                return ResourceManager.GetString("CollectableRootPage_Title", resourceCulture);
            }
        }
        
        public static string ContactFormPage_Title {
            get {
                return ResourceManager.GetString("ContactFormPage_Title", resourceCulture);
            }
        }
        
        public static string ContactPage_Title {
            get {
                return ResourceManager.GetString("ContactPage_Title", resourceCulture);
            }
        }
        
        public static string CopyrightInfo_Images {
            get {
                return ResourceManager.GetString("CopyrightInfo_Images", resourceCulture);
            }
        }
        
        public static string CopyrightInfo_Owner {
            get {
                return ResourceManager.GetString("CopyrightInfo_Owner", resourceCulture);
            }
        }
        
        public static string CrossPlatformSyncPage_Button_Download {
            get {
                return ResourceManager.GetString("CrossPlatformSyncPage_Button_Download", resourceCulture);
            }
        }
        
        public static string CrossPlatformSyncPage_Button_Upload {
            get {
                return ResourceManager.GetString("CrossPlatformSyncPage_Button_Upload", resourceCulture);
            }
        }
        
        public static string CrossPlatformSyncPage_Entry_Placeholder {
            get {
                return ResourceManager.GetString("CrossPlatformSyncPage_Entry_Placeholder", resourceCulture);
            }
        }
        
        public static string CrossPlatformSyncPage_Label_Description {
            get {
                return ResourceManager.GetString("CrossPlatformSyncPage_Label_Description", resourceCulture);
            }
        }
        
        public static string CrossPlatformSyncPage_Label_SyncID {
            get {
                return ResourceManager.GetString("CrossPlatformSyncPage_Label_SyncID", resourceCulture);
            }
        }
        
        public static string CrossPlatformSyncPage_Title {
            get {
                return ResourceManager.GetString("CrossPlatformSyncPage_Title", resourceCulture);
            }
        }
        
        public static string CrossPlatformSyncPage_Title_Short {
            get {
                return ResourceManager.GetString("CrossPlatformSyncPage_Title_Short", resourceCulture);
            }
        }
        
        public static string CrossPlatformSyncViewModel_AlertMessage_KeepTrackOfYourSyncIDInfo {
            get {
                return ResourceManager.GetString("CrossPlatformSyncViewModel_AlertMessage_KeepTrackOfYourSyncIDInfo", resourceCulture);
            }
        }
        
        public static string CrossPlatformSyncViewModel_AlertMessage_ProgressRestored {
            get {
                return ResourceManager.GetString("CrossPlatformSyncViewModel_AlertMessage_ProgressRestored", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_AllowAnalyticsTracking_Content {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_AllowAnalyticsTracking_Content", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_AllowAnalyticsTracking_Switch {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_AllowAnalyticsTracking_Switch", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_AllowAnalyticsTracking_Title {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_AllowAnalyticsTracking_Title", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_AllowCrashesTracking_Content {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_AllowCrashesTracking_Content", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_AllowCrashesTracking_Switch {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_AllowCrashesTracking_Switch", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_AllowCrashesTracking_Title {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_AllowCrashesTracking_Title", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_AllowPersonalizedAds_Content {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_AllowPersonalizedAds_Content", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_AllowPersonalizedAds_Switch {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_AllowPersonalizedAds_Switch", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_AllowPersonalizedAds_Title {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_AllowPersonalizedAds_Title", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_AllowPushMessages_Content {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_AllowPushMessages_Content", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_AllowPushMessages_Switch {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_AllowPushMessages_Switch", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_AllowPushMessages_Title {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_AllowPushMessages_Title", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_Button_Save {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_Button_Save", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_Label_Summary {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_Label_Summary", resourceCulture);
            }
        }
        
        public static string DataPrivacySettingsPage_Title {
            get {
                return ResourceManager.GetString("DataPrivacySettingsPage_Title", resourceCulture);
            }
        }
        
        public static string DB_CATEGORY_ADVENTURE_POUCH {
            get {
                return ResourceManager.GetString("DB_CATEGORY_ADVENTURE_POUCH", resourceCulture);
            }
        }
        
        public static string DB_CATEGORY_GEAR {
            get {
                return ResourceManager.GetString("DB_CATEGORY_GEAR", resourceCulture);
            }
        }
        
        public static string DB_CATEGORY_MEDALS {
            get {
                return ResourceManager.GetString("DB_CATEGORY_MEDALS", resourceCulture);
            }
        }
        
        public static string DB_CATEGORY_POTIONS {
            get {
                return ResourceManager.GetString("DB_CATEGORY_POTIONS", resourceCulture);
            }
        }
        
        public static string DB_CATEGORY_SHIELDS {
            get {
                return ResourceManager.GetString("DB_CATEGORY_SHIELDS", resourceCulture);
            }
        }
        
        public static string DB_CATEGORY_SWORDS {
            get {
                return ResourceManager.GetString("DB_CATEGORY_SWORDS", resourceCulture);
            }
        }
        
        public static string DB_CATEGORY_WALLETS {
            get {
                return ResourceManager.GetString("DB_CATEGORY_WALLETS", resourceCulture);
            }
        }
        
        public static string DB_CONDITION {
            get {
                return ResourceManager.GetString("DB_CONDITION", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_BOTTLE_01 {
            get {
                return ResourceManager.GetString("DB_CONDITION_BOTTLE_01", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_BOTTLE_02 {
            get {
                return ResourceManager.GetString("DB_CONDITION_BOTTLE_02", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_BOTTLE_03 {
            get {
                return ResourceManager.GetString("DB_CONDITION_BOTTLE_03", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_BOTTLE_04 {
            get {
                return ResourceManager.GetString("DB_CONDITION_BOTTLE_04", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_BOTTLE_05 {
            get {
                return ResourceManager.GetString("DB_CONDITION_BOTTLE_05", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GODDESS_CHEST_06 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GODDESS_CHEST_06", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GODDESS_CHEST_09 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GODDESS_CHEST_09", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GODDESS_CHEST_14 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GODDESS_CHEST_14", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GODDESS_CHEST_15 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GODDESS_CHEST_15", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GODDESS_CHEST_16 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GODDESS_CHEST_16", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GODDESS_CHEST_17 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GODDESS_CHEST_17", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GODDESS_CHEST_20 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GODDESS_CHEST_20", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GODDESS_CHEST_21 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GODDESS_CHEST_21", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GODDESS_CHEST_24 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GODDESS_CHEST_24", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GODDESS_CHEST_25 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GODDESS_CHEST_25", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GODDESS_CHEST_26 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GODDESS_CHEST_26", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GODDESS_CHEST_27 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GODDESS_CHEST_27", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_07 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_07", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_13 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_13", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_14 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_14", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_15 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_15", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_16 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_16", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_17 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_17", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_18 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_18", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_19 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_19", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_20 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_20", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_21 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_21", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_22 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_22", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_23 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_23", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_24 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_24", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_25 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_25", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_26 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_26", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_GRATITUDE_CRYSTALS_27 {
            get {
                return ResourceManager.GetString("DB_CONDITION_GRATITUDE_CRYSTALS_27", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_03 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_03", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_04 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_04", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_05 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_05", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_07 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_07", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_08 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_08", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_09 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_09", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_10 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_10", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_11 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_11", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_12 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_12", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_13 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_13", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_14 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_14", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_15 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_15", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_16 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_16", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_17 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_17", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_18 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_18", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_19 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_19", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_20 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_20", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_21 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_21", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_22 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_22", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_23 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_23", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_HEART_PIECE_24 {
            get {
                return ResourceManager.GetString("DB_CONDITION_HEART_PIECE_24", resourceCulture);
            }
        }
        
        public static string DB_CONDITION_NONE {
            get {
                return ResourceManager.GetString("DB_CONDITION_NONE", resourceCulture);
            }
        }
        
        public static string DB_ENEMIES_OTHER_CATEGORY {
            get {
                return ResourceManager.GetString("DB_ENEMIES_OTHER_CATEGORY", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_ADVENTURE_POUCH_1_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_ADVENTURE_POUCH_1_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_ADVENTURE_POUCH_1_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_ADVENTURE_POUCH_1_NAME", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_ADVENTURE_POUCH_2_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_ADVENTURE_POUCH_2_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_ADVENTURE_POUCH_2_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_ADVENTURE_POUCH_2_NAME", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_ADVENTURE_POUCH_3_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_ADVENTURE_POUCH_3_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_ADVENTURE_POUCH_3_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_ADVENTURE_POUCH_3_NAME", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_ADVENTURE_POUCH_4_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_ADVENTURE_POUCH_4_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_ADVENTURE_POUCH_4_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_ADVENTURE_POUCH_4_NAME", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_AIR_POTION_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_AIR_POTION_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_AIR_POTION_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_AIR_POTION_NAME", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_AIR_POTION_PLUS_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_AIR_POTION_PLUS_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_AIR_POTION_PLUS_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_AIR_POTION_PLUS_NAME", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_BANDED_SHIELD_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_BANDED_SHIELD_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_BANDED_SHIELD_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_BANDED_SHIELD_NAME", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_BEETLE_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_BEETLE_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_BEETLE_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_BEETLE_NAME", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_BIG_BUG_NET_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_BIG_BUG_NET_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string DB_EQUIPMENT_BIG_BUG_NET_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_BIG_BUG_NET_NAME", resourceCulture);
            }
        }
    }
}
