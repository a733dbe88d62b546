namespace AlteTia.Core.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class AppResources {

        public static string DB_SPEEDRUN_CATEGORY_100_WII_NAME {
            get {
                return ResourceManager.GetString("DB_SPEEDRUN_CATEGORY_100_WII_NAME", resourceCulture);
            }
        }
        
        public static string DB_SPEEDRUN_CATEGORY_ANY_HD_NAME {
            get {
                return ResourceManager.GetString("DB_SPEEDRUN_CATEGORY_ANY_HD_NAME", resourceCulture);
            }
        }
        
        public static string DB_SPEEDRUN_CATEGORY_ANY_WII_NAME {
            get {
                return ResourceManager.GetString("DB_SPEEDRUN_CATEGORY_ANY_WII_NAME", resourceCulture);
            }
        }
        
        public static string DB_START {
            get {
                return ResourceManager.GetString("DB_START", resourceCulture);
            }
        }
        
        public static string DB_START_GRATITUDE_CRYSTALS_16 {
            get {
                return ResourceManager.GetString("DB_START_GRATITUDE_CRYSTALS_16", resourceCulture);
            }
        }
        
        public static string DB_START_GRATITUDE_CRYSTALS_17 {
            get {
                return ResourceManager.GetString("DB_START_GRATITUDE_CRYSTALS_17", resourceCulture);
            }
        }
        
        public static string DB_START_GRATITUDE_CRYSTALS_18 {
            get {
                return ResourceManager.GetString("DB_START_GRATITUDE_CRYSTALS_18", resourceCulture);
            }
        }
        
        public static string DB_START_GRATITUDE_CRYSTALS_19 {
            get {
                return ResourceManager.GetString("DB_START_GRATITUDE_CRYSTALS_19", resourceCulture);
            }
        }
        
        public static string DB_START_GRATITUDE_CRYSTALS_20 {
            get {
                return ResourceManager.GetString("DB_START_GRATITUDE_CRYSTALS_20", resourceCulture);
            }
        }
        
        public static string DB_START_GRATITUDE_CRYSTALS_21 {
            get {
                return ResourceManager.GetString("DB_START_GRATITUDE_CRYSTALS_21", resourceCulture);
            }
        }
        
        public static string DB_START_GRATITUDE_CRYSTALS_22 {
            get {
                return ResourceManager.GetString("DB_START_GRATITUDE_CRYSTALS_22", resourceCulture);
            }
        }
        
        public static string DB_START_GRATITUDE_CRYSTALS_23 {
            get {
                return ResourceManager.GetString("DB_START_GRATITUDE_CRYSTALS_23", resourceCulture);
            }
        }
        
        public static string DB_START_GRATITUDE_CRYSTALS_24 {
            get {
                return ResourceManager.GetString("DB_START_GRATITUDE_CRYSTALS_24", resourceCulture);
            }
        }
        
        public static string DB_START_GRATITUDE_CRYSTALS_25 {
            get {
                return ResourceManager.GetString("DB_START_GRATITUDE_CRYSTALS_25", resourceCulture);
            }
        }
        
        public static string DB_START_GRATITUDE_CRYSTALS_26 {
            get {
                return ResourceManager.GetString("DB_START_GRATITUDE_CRYSTALS_26", resourceCulture);
            }
        }
        
        public static string DB_START_GRATITUDE_CRYSTALS_27 {
            get {
                return ResourceManager.GetString("DB_START_GRATITUDE_CRYSTALS_27", resourceCulture);
            }
        }
        
        public static string Enemy_Drops {
            get {
                return ResourceManager.GetString("Enemy_Drops", resourceCulture);
            }
        }
        
        public static string Enemy_HealthPoints {
            get {
                return ResourceManager.GetString("Enemy_HealthPoints", resourceCulture);
            }
        }
        
        public static string Enemy_Locations {
            get {
                return ResourceManager.GetString("Enemy_Locations", resourceCulture);
            }
        }
        
        public static string EnemyPage_Boss_Title {
            get {
                return ResourceManager.GetString("EnemyPage_Boss_Title", resourceCulture);
            }
        }
        
        public static string EnemyPage_Normal_Title {
            get {
                return ResourceManager.GetString("EnemyPage_Normal_Title", resourceCulture);
            }
        }
        
        public static string EnemyRootPage_Title {
            get {
                return ResourceManager.GetString("EnemyRootPage_Title", resourceCulture);
            }
        }
        
        public static string EnemyStrategyPage_Title {
            get {
                return ResourceManager.GetString("EnemyStrategyPage_Title", resourceCulture);
            }
        }
        
        public static string EquipmentMainPage_Title {
            get {
                return ResourceManager.GetString("EquipmentMainPage_Title", resourceCulture);
            }
        }
        
        public static string EquipmentRootPage_Title {
            get {
                return ResourceManager.GetString("EquipmentRootPage_Title", resourceCulture);
            }
        }
        
        public static string FAQ {
            get {
                return ResourceManager.GetString("FAQ", resourceCulture);
            }
        }
        
        public static string FaqPrompt_Message {
            get {
                return ResourceManager.GetString("FaqPrompt_Message", resourceCulture);
            }
        }
        
        public static string FaqPrompt_NeedHelp {
            get {
                return ResourceManager.GetString("FaqPrompt_NeedHelp", resourceCulture);
            }
        }
        
        public static string FaqPrompt_Open {
            get {
                return ResourceManager.GetString("FaqPrompt_Open", resourceCulture);
            }
        }
        
        public static string FaqPrompt_Title {
            get {
                return ResourceManager.GetString("FaqPrompt_Title", resourceCulture);
            }
        }
        
        public static string FilterEntry_Settings_Group {
            get {
                return ResourceManager.GetString("FilterEntry_Settings_Group", resourceCulture);
            }
        }
        
        public static string FilterEntry_Settings_SortOrder {
            get {
                return ResourceManager.GetString("FilterEntry_Settings_SortOrder", resourceCulture);
            }
        }
        
        public static string FilterEntry_Settings_SortOrder_Ascending {
            get {
                return ResourceManager.GetString("FilterEntry_Settings_SortOrder_Ascending", resourceCulture);
            }
        }
        
        public static string FilterEntry_Settings_SortOrder_Descending {
            get {
                return ResourceManager.GetString("FilterEntry_Settings_SortOrder_Descending", resourceCulture);
            }
        }
        
        public static string GuideSelectionPage_Title {
            get {
                return ResourceManager.GetString("GuideSelectionPage_Title", resourceCulture);
            }
        }
        
        public static string HelpPage_NoteHeader {
            get {
                return ResourceManager.GetString("HelpPage_NoteHeader", resourceCulture);
            }
        }
        
        public static string HelpPage_Title {
            get {
                return ResourceManager.GetString("HelpPage_Title", resourceCulture);
            }
        }
        
        public static string HelpPage_UploadExtendedReport {
            get {
                return ResourceManager.GetString("HelpPage_UploadExtendedReport", resourceCulture);
            }
        }
        
        public static string Icon_Default {
            get {
                return ResourceManager.GetString("Icon_Default", resourceCulture);
            }
        }
        
        public static string Icon_Ganon {
            get {
                return ResourceManager.GetString("Icon_Ganon", resourceCulture);
            }
        }
        
        public static string Icon_Link {
            get {
                return ResourceManager.GetString("Icon_Link", resourceCulture);
            }
        }
        
        public static string Icon_Triforce {
            get {
                return ResourceManager.GetString("Icon_Triforce", resourceCulture);
            }
        }
        
        public static string InAppPurchase_ErrorConnectingStore {
            get {
                return ResourceManager.GetString("InAppPurchase_ErrorConnectingStore", resourceCulture);
            }
        }
        
        public static string InAppPurchase_ErrorPaymentPending {
            get {
                return ResourceManager.GetString("InAppPurchase_ErrorPaymentPending", resourceCulture);
            }
        }
        
        public static string InAppPurchase_ErrorPurchaseActivation {
            get {
                return ResourceManager.GetString("InAppPurchase_ErrorPurchaseActivation", resourceCulture);
            }
        }
        
        public static string InAppPurchase_ErrorPurchasingProduct {
            get {
                return ResourceManager.GetString("InAppPurchase_ErrorPurchasingProduct", resourceCulture);
            }
        }
        
        public static string InAppPurchase_ErrorRestoreActivation {
            get {
                return ResourceManager.GetString("InAppPurchase_ErrorRestoreActivation", resourceCulture);
            }
        }
        
        public static string InAppPurchase_ErrorRestoringProducts {
            get {
                return ResourceManager.GetString("InAppPurchase_ErrorRestoringProducts", resourceCulture);
            }
        }
        
        public static string InAppPurchase_PurchaseSuccessful {
            get {
                return ResourceManager.GetString("InAppPurchase_PurchaseSuccessful", resourceCulture);
            }
        }
        
        public static string InAppPurchase_RestoreSuccessful {
            get {
                return ResourceManager.GetString("InAppPurchase_RestoreSuccessful", resourceCulture);
            }
        }
        
        public static string InAppPurchasingPage_Button_Buy {
            get {
                return ResourceManager.GetString("InAppPurchasingPage_Button_Buy", resourceCulture);
            }
        }
        
        public static string InAppPurchasingPage_Button_ManageSubs {
            get {
                return ResourceManager.GetString("InAppPurchasingPage_Button_ManageSubs", resourceCulture);
            }
        }
        
        public static string InAppPurchasingPage_Button_Restore {
            get {
                return ResourceManager.GetString("InAppPurchasingPage_Button_Restore", resourceCulture);
            }
        }
        
        public static string InAppPurchasingPage_Button_Subscribe {
            get {
                return ResourceManager.GetString("InAppPurchasingPage_Button_Subscribe", resourceCulture);
            }
        }
        
        public static string InAppPurchasingPage_Label_AlreadyPurchased {
            get {
                return ResourceManager.GetString("InAppPurchasingPage_Label_AlreadyPurchased", resourceCulture);
            }
        }
        
        public static string InAppPurchasingPage_Label_Mail {
            get {
                return ResourceManager.GetString("InAppPurchasingPage_Label_Mail", resourceCulture);
            }
        }
        
        public static string InAppPurchasingPage_Label_Name {
            get {
                return ResourceManager.GetString("InAppPurchasingPage_Label_Name", resourceCulture);
            }
        }
        
        public static string InAppPurchasingPage_Label_SponsorCheckbox {
            get {
                return ResourceManager.GetString("InAppPurchasingPage_Label_SponsorCheckbox", resourceCulture);
            }
        }
        
        public static string InAppPurchasingPage_Label_SponsorFooter {
            get {
                return ResourceManager.GetString("InAppPurchasingPage_Label_SponsorFooter", resourceCulture);
            }
        }
        
        public static string InAppPurchasingPage_Label_Subscriptions {
            get {
                return ResourceManager.GetString("InAppPurchasingPage_Label_Subscriptions", resourceCulture);
            }
        }
        
        public static string InAppPurchasingPage_Label_TermsOfService_PrivacyPolicy_Info {
            get {
                return ResourceManager.GetString("InAppPurchasingPage_Label_TermsOfService_PrivacyPolicy_Info", resourceCulture);
            }
        }
        
        public static string InAppPurchasingPage_Label_TipProducts {
            get {
                return ResourceManager.GetString("InAppPurchasingPage_Label_TipProducts", resourceCulture);
            }
        }
        
        public static string InAppPurchasingPage_Label_UnlockProducts {
            get {
                return ResourceManager.GetString("InAppPurchasingPage_Label_UnlockProducts", resourceCulture);
            }
        }
        
        public static string InAppPurchasingPage_Title {
            get {
                return ResourceManager.GetString("InAppPurchasingPage_Title", resourceCulture);
            }
        }
        
        public static string InAppPurchasingViewModel_Sponsor_InvalidMail {
            get {
                return ResourceManager.GetString("InAppPurchasingViewModel_Sponsor_InvalidMail", resourceCulture);
            }
        }
        
        public static string InAppPurchasingViewModel_Sponsor_InvalidName {
            get {
                return ResourceManager.GetString("InAppPurchasingViewModel_Sponsor_InvalidName", resourceCulture);
            }
        }
        
        public static string InformationPage_Button_Restore {
            get {
                return ResourceManager.GetString("InformationPage_Button_Restore", resourceCulture);
            }
        }
        
        public static string InformationPage_Button_ShareApp {
            get {
                return ResourceManager.GetString("InformationPage_Button_ShareApp", resourceCulture);
            }
        }
        
        public static string InformationPage_Button_ShowInAppPurchases {
            get {
                return ResourceManager.GetString("InformationPage_Button_ShowInAppPurchases", resourceCulture);
            }
        }
        
        public static string InformationPage_Button_ShowMoreFromDeveloper {
            get {
                return ResourceManager.GetString("InformationPage_Button_ShowMoreFromDeveloper", resourceCulture);
            }
        }
        
        public static string InformationPage_Button_ShowTranslateProject {
            get {
                return ResourceManager.GetString("InformationPage_Button_ShowTranslateProject", resourceCulture);
            }
        }
        
        public static string InformationPage_ExtendNote {
            get {
                return ResourceManager.GetString("InformationPage_ExtendNote", resourceCulture);
            }
        }
        
        public static string InformationPage_Label_Migration {
            get {
                return ResourceManager.GetString("InformationPage_Label_Migration", resourceCulture);
            }
        }
        
        public static string InformationPage_Label_Translations {
            get {
                return ResourceManager.GetString("InformationPage_Label_Translations", resourceCulture);
            }
        }
        
        public static string InformationPage_Title {
            get {
                return ResourceManager.GetString("InformationPage_Title", resourceCulture);
            }
        }
        
        public static string InfoText_Team01 {
            get {
                return ResourceManager.GetString("InfoText_Team01", resourceCulture);
            }
        }
        
        public static string InfoText_Team02 {
            get {
                return ResourceManager.GetString("InfoText_Team02", resourceCulture);
            }
        }
        
        public static string ItemListPage_Title {
            get {
                return ResourceManager.GetString("ItemListPage_Title", resourceCulture);
            }
        }
        
        public static string LoadingAds_Text {
            get {
                return ResourceManager.GetString("LoadingAds_Text", resourceCulture);
            }
        }
        
        public static string Mail {
            get {
                return ResourceManager.GetString("Mail", resourceCulture);
            }
        }
        
        public static string MapDownloadPage_Button_Download {
            get {
                return ResourceManager.GetString("MapDownloadPage_Button_Download", resourceCulture);
            }
        }
        
        public static string MapDownloadPage_Label_GeneralNote {
            get {
                return ResourceManager.GetString("MapDownloadPage_Label_GeneralNote", resourceCulture);
            }
        }
        
        public static string MapDownloadPage_Label_MobileConnectionDetectedWarning {
            get {
                return ResourceManager.GetString("MapDownloadPage_Label_MobileConnectionDetectedWarning", resourceCulture);
            }
        }
        
        public static string MapDownloadPage_Label_RequiredDownload {
            get {
                return ResourceManager.GetString("MapDownloadPage_Label_RequiredDownload", resourceCulture);
            }
        }
        
        public static string MapDownloadPage_Label_WifiConnectionRecommanded {
            get {
                return ResourceManager.GetString("MapDownloadPage_Label_WifiConnectionRecommanded", resourceCulture);
            }
        }
        
        public static string MapDownloadPage_Title {
            get {
                return ResourceManager.GetString("MapDownloadPage_Title", resourceCulture);
            }
        }
        
        public static string MapFilterEntry_grid {
            get {
                return ResourceManager.GetString("MapFilterEntry_grid", resourceCulture);
            }
        }
        
        public static string MapFilterEntry_region_filter {
            get {
                return ResourceManager.GetString("MapFilterEntry_region_filter", resourceCulture);
            }
        }
        
        public static string MapFilterEntry_region_filter_All {
            get {
                return ResourceManager.GetString("MapFilterEntry_region_filter_All", resourceCulture);
            }
        }
        
        public static string MapFilterEntry_show_done {
            get {
                return ResourceManager.GetString("MapFilterEntry_show_done", resourceCulture);
            }
        }
        
        public static string MapFilterEntry_show_done_All {
            get {
                return ResourceManager.GetString("MapFilterEntry_show_done_All", resourceCulture);
            }
        }
        
        public static string MapFilterEntry_show_done_Done {
            get {
                return ResourceManager.GetString("MapFilterEntry_show_done_Done", resourceCulture);
            }
        }
        
        public static string MapFilterEntry_show_done_Undone {
            get {
                return ResourceManager.GetString("MapFilterEntry_show_done_Undone", resourceCulture);
            }
        }
        
        public static string MapFilterEntry_usermarker_aqua {
            get {
                return ResourceManager.GetString("MapFilterEntry_usermarker_aqua", resourceCulture);
            }
        }
        
        public static string MapFilterEntry_usermarker_blue {
            get {
                return ResourceManager.GetString("MapFilterEntry_usermarker_blue", resourceCulture);
            }
        }
        
        public static string MapFilterEntry_usermarker_green {
            get {
                return ResourceManager.GetString("MapFilterEntry_usermarker_green", resourceCulture);
            }
        }
        
        public static string MapFilterEntry_usermarker_red {
            get {
                return ResourceManager.GetString("MapFilterEntry_usermarker_red", resourceCulture);
            }
        }
        
        public static string MapFilterEntry_usermarker_purple {
            get {
                return ResourceManager.GetString("MapFilterEntry_usermarker_purple", resourceCulture);
            }
        }
        
        public static string MapFilterEntry_usermarker_yellow {
            get {
                return ResourceManager.GetString("MapFilterEntry_usermarker_yellow", resourceCulture);
            }
        }
        
        public static string MapFilterEntry_zoomfilter {
            get {
                return ResourceManager.GetString("MapFilterEntry_zoomfilter", resourceCulture);
            }
        }
        
        public static string MapFilterGrouping_other {
            get {
                return ResourceManager.GetString("MapFilterGrouping_other", resourceCulture);
            }
        }
        
        public static string MapFilterGrouping_special {
            get {
                return ResourceManager.GetString("MapFilterGrouping_special", resourceCulture);
            }
        }
        
        public static string MapFilterGrouping_usermarkers {
            get {
                return ResourceManager.GetString("MapFilterGrouping_usermarkers", resourceCulture);
            }
        }
        
        public static string MapInteraction_DoubleTap_Name {
            get {
                return ResourceManager.GetString("MapInteraction_DoubleTap_Name", resourceCulture);
            }
        }
        
        public static string MapInteraction_LongTap_Name {
            get {
                return ResourceManager.GetString("MapInteraction_LongTap_Name", resourceCulture);
            }
        }
        
        public static string MapInteraction_SingleTap_Name {
            get {
                return ResourceManager.GetString("MapInteraction_SingleTap_Name", resourceCulture);
            }
        }
        
        public static string MapLevelSelector_LeftBoth_Name {
            get {
                return ResourceManager.GetString("MapLevelSelector_LeftBoth_Name", resourceCulture);
            }
        }
        
        public static string MapLevelSelector_LeftButtons_Name {
            get {
                return ResourceManager.GetString("MapLevelSelector_LeftButtons_Name", resourceCulture);
            }
        }
        
        public static string MapLevelSelector_LeftIcon_Name {
            get {
                return ResourceManager.GetString("MapLevelSelector_LeftIcon_Name", resourceCulture);
            }
        }
        
        public static string MapLevelSelector_None_Name {
            get {
                return ResourceManager.GetString("MapLevelSelector_None_Name", resourceCulture);
            }
        }
        
        public static string MapLevelSelector_RightBoth_Name {
            get {
                return ResourceManager.GetString("MapLevelSelector_RightBoth_Name", resourceCulture);
            }
        }
        
        public static string MapLevelSelector_RightButtons_Name {
            get {
                return ResourceManager.GetString("MapLevelSelector_RightButtons_Name", resourceCulture);
            }
        }
        
        public static string MapLevelSelector_RightIcon_Name {
            get {
                return ResourceManager.GetString("MapLevelSelector_RightIcon_Name", resourceCulture);
            }
        }
        
        public static string MapPage_PlaceUserMarkerInfo_DoubleTap {
            get {
                return ResourceManager.GetString("MapPage_PlaceUserMarkerInfo_DoubleTap", resourceCulture);
            }
        }
        
        public static string MapPage_PlaceUserMarkerInfo_LongTap {
            get {
                return ResourceManager.GetString("MapPage_PlaceUserMarkerInfo_LongTap", resourceCulture);
            }
        }
        
        public static string MapPage_PlaceUserMarkerInfo_SingleTap {
            get {
                return ResourceManager.GetString("MapPage_PlaceUserMarkerInfo_SingleTap", resourceCulture);
            }
        }
        
        public static string MapPage_Popup_EntrySelection_Title {
            get {
                return ResourceManager.GetString("MapPage_Popup_EntrySelection_Title", resourceCulture);
            }
        }
        
        public static string MapPage_Popup_MapFilter_Button_Reset {
            get {
                return ResourceManager.GetString("MapPage_Popup_MapFilter_Button_Reset", resourceCulture);
            }
        }
        
        public static string MapPage_Popup_MapFilter_Button_SaveAndClose {
            get {
                return ResourceManager.GetString("MapPage_Popup_MapFilter_Button_SaveAndClose", resourceCulture);
            }
        }
        
        public static string MapPage_Popup_MapFilter_Title {
            get {
                return ResourceManager.GetString("MapPage_Popup_MapFilter_Title", resourceCulture);
            }
        }
        
        public static string MapPage_Title {
            get {
                return ResourceManager.GetString("MapPage_Title", resourceCulture);
            }
        }
        
        public static string MapViewModel_OnOpenChecklistCommandExecute_NoMatchingChecklist {
            get {
                return ResourceManager.GetString("MapViewModel_OnOpenChecklistCommandExecute_NoMatchingChecklist", resourceCulture);
            }
        }
        
        public static string MapViewModel_OnPlaceUserMarkerCommandExecute_LimitExceeded {
            get {
                return ResourceManager.GetString("MapViewModel_OnPlaceUserMarkerCommandExecute_LimitExceeded", resourceCulture);
            }
        }
        
        public static string MapViewModel_OnSearchCommandExecute_NoEntry {
            get {
                return ResourceManager.GetString("MapViewModel_OnSearchCommandExecute_NoEntry", resourceCulture);
            }
        }
        
        public static string MasterMenu_Title {
            get {
                return ResourceManager.GetString("MasterMenu_Title", resourceCulture);
            }
        }
        
        public static string MasterViewModel_Locked {
            get {
                return ResourceManager.GetString("MasterViewModel_Locked", resourceCulture);
            }
        }
        
        public static string MigrationPage_Button_Migrate {
            get {
                return ResourceManager.GetString("MigrationPage_Button_Migrate", resourceCulture);
            }
        }
        
        public static string MigrationPage_Button_SkipMigrate {
            get {
                return ResourceManager.GetString("MigrationPage_Button_SkipMigrate", resourceCulture);
            }
        }
        
        public static string MigrationPage_Label_Additional {
            get {
                return ResourceManager.GetString("MigrationPage_Label_Additional", resourceCulture);
            }
        }
        
        public static string MigrationPage_Label_Description {
            get {
                return ResourceManager.GetString("MigrationPage_Label_Description", resourceCulture);
            }
        }
        
        public static string MigrationPage_Label_Important {
            get {
                return ResourceManager.GetString("MigrationPage_Label_Important", resourceCulture);
            }
        }
        
        public static string MigrationPage_Label_Purchases {
            get {
                return ResourceManager.GetString("MigrationPage_Label_Purchases", resourceCulture);
            }
        }
        
        public static string MigrationPage_Label_Required {
            get {
                return ResourceManager.GetString("MigrationPage_Label_Required", resourceCulture);
            }
        }
        
        public static string MigrationPage_Title {
            get {
                return ResourceManager.GetString("MigrationPage_Title", resourceCulture);
            }
        }
        
        public static string MigrationService_Special_RestartProcess {
            get {
                return ResourceManager.GetString("MigrationService_Special_RestartProcess", resourceCulture);
            }
        }
        
        public static string MigrationViewModel_BeginMigration_SecurityQuestion {
            get {
                return ResourceManager.GetString("MigrationViewModel_BeginMigration_SecurityQuestion", resourceCulture);
            }
        }
        
        public static string MigrationViewModel_ConfirmDialog_SkipMigrationWarning {
            get {
                return ResourceManager.GetString("MigrationViewModel_ConfirmDialog_SkipMigrationWarning", resourceCulture);
            }
        }
        
        public static string ModeSaveSyncPage_Button_Copy {
            get {
                return ResourceManager.GetString("ModeSaveSyncPage_Button_Copy", resourceCulture);
            }
        }
        
        public static string ModeSaveSyncPage_Button_Move {
            get {
                return ResourceManager.GetString("ModeSaveSyncPage_Button_Move", resourceCulture);
            }
        }
        
        public static string ModeSaveSyncPage_Button_Swap {
            get {
                return ResourceManager.GetString("ModeSaveSyncPage_Button_Swap", resourceCulture);
            }
        }
        
        public static string ModeSaveSyncPage_Label_Description {
            get {
                return ResourceManager.GetString("ModeSaveSyncPage_Label_Description", resourceCulture);
            }
        }
        
        public static string ModeSaveSyncPage_Label_SourceMode {
            get {
                return ResourceManager.GetString("ModeSaveSyncPage_Label_SourceMode", resourceCulture);
            }
        }
        
        public static string ModeSaveSyncPage_Label_TargetMode {
            get {
                return ResourceManager.GetString("ModeSaveSyncPage_Label_TargetMode", resourceCulture);
            }
        }
        
        public static string ModeSaveSyncPage_Title {
            get {
                return ResourceManager.GetString("ModeSaveSyncPage_Title", resourceCulture);
            }
        }
        
        public static string ModeSaveSyncViewModel_SecurityQuestion_Message {
            get {
                return ResourceManager.GetString("ModeSaveSyncViewModel_SecurityQuestion_Message", resourceCulture);
            }
        }
        
        public static string Popup_Settings_Button_Close {
            get {
                return ResourceManager.GetString("Popup_Settings_Button_Close", resourceCulture);
            }
        }
        
        public static string Popup_Settings_Button_Reset {
            get {
                return ResourceManager.GetString("Popup_Settings_Button_Reset", resourceCulture);
            }
        }
        
        public static string Popup_Settings_General {
            get {
                return ResourceManager.GetString("Popup_Settings_General", resourceCulture);
            }
        }
        
        public static string Popup_Settings_GroupFilter {
            get {
                return ResourceManager.GetString("Popup_Settings_GroupFilter", resourceCulture);
            }
        }
        
        public static string Popup_Settings_Title {
            get {
                return ResourceManager.GetString("Popup_Settings_Title", resourceCulture);
            }
        }
        
        public static string ProgressDialog_CancelText_Hide {
            get {
                return ResourceManager.GetString("ProgressDialog_CancelText_Hide", resourceCulture);
            }
        }
        
        public static string ProgressDialog_Loading {
            get {
                return ResourceManager.GetString("ProgressDialog_Loading", resourceCulture);
            }
        }
        
        public static string ProgressDialog_LoadingProducts {
            get {
                return ResourceManager.GetString("ProgressDialog_LoadingProducts", resourceCulture);
            }
        }
        
        public static string ProgressDialog_MigrateData {
            get {
                return ResourceManager.GetString("ProgressDialog_MigrateData", resourceCulture);
            }
        }
        
        public static string ProgressDialog_PurchaseProduct {
            get {
                return ResourceManager.GetString("ProgressDialog_PurchaseProduct", resourceCulture);
            }
        }
        
        public static string ProgressDialog_RestoringPurchases {
            get {
                return ResourceManager.GetString("ProgressDialog_RestoringPurchases", resourceCulture);
            }
        }
        
        public static string ProgressDialog_UploadingData {
            get {
                return ResourceManager.GetString("ProgressDialog_UploadingData", resourceCulture);
            }
        }
        
        public static string PURCHASE_REMOVEADS_DESCRIPTION {
            get {
                return ResourceManager.GetString("PURCHASE_REMOVEADS_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string PURCHASE_REMOVEADS_NAME {
            get {
                return ResourceManager.GetString("PURCHASE_REMOVEADS_NAME", resourceCulture);
            }
        }
        
        public static string PURCHASE_SPEEDRUN_DESCRIPTION {
            get {
                return ResourceManager.GetString("PURCHASE_SPEEDRUN_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string PURCHASE_SPEEDRUN_NAME {
            get {
                return ResourceManager.GetString("PURCHASE_SPEEDRUN_NAME", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBALLFULLUNLOCK_HALFYEARLY_NAME {
            get {
                return ResourceManager.GetString("PURCHASE_SUBALLFULLUNLOCK.HALFYEARLY_NAME", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBALLFULLUNLOCK_MONTHLY_NAME {
            get {
                return ResourceManager.GetString("PURCHASE_SUBALLFULLUNLOCK.MONTHLY_NAME", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBALLFULLUNLOCK_QUARTERLY_NAME {
            get {
                return ResourceManager.GetString("PURCHASE_SUBALLFULLUNLOCK.QUARTERLY_NAME", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBALLFULLUNLOCK_YEARLY_NAME {
            get {
                return ResourceManager.GetString("PURCHASE_SUBALLFULLUNLOCK.YEARLY_NAME", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBFULLUNLOCK_HALFYEARLY_NAME {
            get {
                return ResourceManager.GetString("PURCHASE_SUBFULLUNLOCK.HALFYEARLY_NAME", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBFULLUNLOCK_MONTHLY_NAME {
            get {
                return ResourceManager.GetString("PURCHASE_SUBFULLUNLOCK.MONTHLY_NAME", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBFULLUNLOCK_QUARTERLY_NAME {
            get {
                return ResourceManager.GetString("PURCHASE_SUBFULLUNLOCK.QUARTERLY_NAME", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBFULLUNLOCK_YEARLY_NAME {
            get {
                return ResourceManager.GetString("PURCHASE_SUBFULLUNLOCK.YEARLY_NAME", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBGLOBALUNLOCKALL_DESCRIPTION {
            get {
                return ResourceManager.GetString("PURCHASE_SUBGLOBALUNLOCKALL_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBGLOBALUNLOCKALL_FEATURES {
            get {
                return ResourceManager.GetString("PURCHASE_SUBGLOBALUNLOCKALL_FEATURES", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBGLOBALUNLOCKALL_HEADER {
            get {
                return ResourceManager.GetString("PURCHASE_SUBGLOBALUNLOCKALL_HEADER", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBGLOBALUNLOCKALL_NAME {
            get {
                return ResourceManager.GetString("PURCHASE_SUBGLOBALUNLOCKALL_NAME", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBUNLOCKALL_DESCRIPTION {
            get {
                return ResourceManager.GetString("PURCHASE_SUBUNLOCKALL_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBUNLOCKALL_FEATURES {
            get {
                return ResourceManager.GetString("PURCHASE_SUBUNLOCKALL_FEATURES", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBUNLOCKALL_HEADER {
            get {
                return ResourceManager.GetString("PURCHASE_SUBUNLOCKALL_HEADER", resourceCulture);
            }
        }
        
        public static string PURCHASE_SUBUNLOCKALL_NAME {
            get {
                return ResourceManager.GetString("PURCHASE_SUBUNLOCKALL_NAME", resourceCulture);
            }
        }
        
        public static string PURCHASE_TIPABO_DESCRIPTION {
            get {
                return ResourceManager.GetString("PURCHASE_TIPABO_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string PURCHASE_TIPABO_NAME {
            get {
                return ResourceManager.GetString("PURCHASE_TIPABO_NAME", resourceCulture);
            }
        }
    }
}
