namespace Com.AuctionDashboard.Resources {

    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class AdResources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AdResources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = AdResourcesHub.GetAdResources();
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string AboutMenu_Text {
            get {
                return ResourceManager.GetString("AboutMenu_Text", resourceCulture);
            }
        }

        internal static string AboutMenu_ToolTipText {
            get {
                return ResourceManager.GetString("AboutMenu_ToolTipText", resourceCulture);
            }
        }

        internal static string AboutMenu_VersionText {
            get {
                return ResourceManager.GetString("AboutMenu_VersionText", resourceCulture);
            }
        }

        internal static string AdActions_Category_Alerts {
            get {
                return ResourceManager.GetString("AdActions_Category_Alerts", resourceCulture);
            }
        }

        internal static string AdActions_Category_AutoScale {
            get {
                return ResourceManager.GetString("AdActions_Category_AutoScale", resourceCulture);
            }
        }

        internal static string AdActions_Category_BackFill {
            get {
                return ResourceManager.GetString("AdActions_Category_BackFill", resourceCulture);
            }
        }

        internal static string AdActions_Category_Bars {
            get {
                return ResourceManager.GetString("AdActions_Category_Bars", resourceCulture);
            }
        }

        internal static string AdActions_Category_Bars_BarsHeat {
            get {
                return ResourceManager.GetString("AdActions_Category_Bars_BarsHeat", resourceCulture);
            }
        }

        internal static string AdActions_Category_Bars_Markup {
            get {
                return ResourceManager.GetString("AdActions_Category_Bars_Markup", resourceCulture);
            }
        }

        internal static string AdActions_Category_Bars_ProfileDisplay {
            get {
                return ResourceManager.GetString("AdActions_Category_Bars_ProfileDisplay", resourceCulture);
            }
        }

        internal static string AdActions_Category_Bars_VolumeDisplay {
            get {
                return ResourceManager.GetString("AdActions_Category_Bars_VolumeDisplay", resourceCulture);
            }
        }

        internal static string AdActions_Category_Bars_WideDisplay {
            get {
                return ResourceManager.GetString("AdActions_Category_Bars_WideDisplay", resourceCulture);
            }
        }

        internal static string AdActions_Category_Chart {
            get {
                return ResourceManager.GetString("AdActions_Category_Chart", resourceCulture);
            }
        }

        internal static string AdActions_Category_Charting {
            get {
                return ResourceManager.GetString("AdActions_Category_Charting", resourceCulture);
            }
        }

        internal static string AdActions_Category_ChartLink {
            get {
                return ResourceManager.GetString("AdActions_Category_ChartLink", resourceCulture);
            }
        }

        internal static string AdActions_Category_ChartMode {
            get {
                return ResourceManager.GetString("AdActions_Category_ChartMode", resourceCulture);
            }
        }

        internal static string AdActions_Category_Composites {
            get {
                return ResourceManager.GetString("AdActions_Category_Composites", resourceCulture);
            }
        }

        internal static string AdActions_Category_Deltas {
            get {
                return ResourceManager.GetString("AdActions_Category_Deltas", resourceCulture);
            }
        }

        internal static string AdActions_Category_Filter {
            get {
                return ResourceManager.GetString("AdActions_Category_Filter", resourceCulture);
            }
        }

        internal static string AdActions_Category_Ia {
            get {
                return ResourceManager.GetString("AdActions_Category_Ia", resourceCulture);
            }
        }

        internal static string AdActions_Category_IaCumVolumes {
            get {
                return ResourceManager.GetString("AdActions_Category_IaCumVolumes", resourceCulture);
            }
        }

        internal static string AdActions_Category_IaCumVolumes_DisplayMode {
            get {
                return ResourceManager.GetString("AdActions_Category_IaCumVolumes_DisplayMode", resourceCulture);
            }
        }

        internal static string AdActions_Category_IaCumVolumes_ProfileDisplay {
            get {
                return ResourceManager.GetString("AdActions_Category_IaCumVolumes_ProfileDisplay", resourceCulture);
            }
        }

        internal static string AdActions_Category_IaCumVolumes_VolumeDisplay {
            get {
                return ResourceManager.GetString("AdActions_Category_IaCumVolumes_VolumeDisplay", resourceCulture);
            }
        }

        internal static string AdActions_Category_IaDeltas {
            get {
                return ResourceManager.GetString("AdActions_Category_IaDeltas", resourceCulture);
            }
        }

        internal static string AdActions_Category_LevelII {
            get {
                return ResourceManager.GetString("AdActions_Category_LevelII", resourceCulture);
            }
        }

        internal static string AdActions_Category_LevelIIInsideTouches {
            get {
                return ResourceManager.GetString("AdActions_Category_LevelIIInsideTouches", resourceCulture);
            }
        }

        internal static string AdActions_Category_NinjaTrader {
            get {
                return ResourceManager.GetString("AdActions_Category_NinjaTrader", resourceCulture);
            }
        }

        internal static string AdActions_Category_OneClickChartTrading {
            get {
                return ResourceManager.GetString("AdActions_Category_OneClickChartTrading", resourceCulture);
            }
        }

        internal static string AdActions_Category_PriceMarkers {
            get {
                return ResourceManager.GetString("AdActions_Category_PriceMarkers", resourceCulture);
            }
        }

        internal static string AdActions_Category_SessionProfiles {
            get {
                return ResourceManager.GetString("AdActions_Category_SessionProfiles", resourceCulture);
            }
        }

        internal static string AdActions_Category_SessionProfiles_DisplayMode {
            get {
                return ResourceManager.GetString("AdActions_Category_SessionProfiles_DisplayMode", resourceCulture);
            }
        }

        internal static string AdActions_Category_SessionProfiles_ProfileDisplay {
            get {
                return ResourceManager.GetString("AdActions_Category_SessionProfiles_ProfileDisplay", resourceCulture);
            }
        }

        internal static string AdActions_Category_SessionProfiles_VolumeDisplay {
            get {
                return ResourceManager.GetString("AdActions_Category_SessionProfiles_VolumeDisplay", resourceCulture);
            }
        }

        internal static string AdActions_Category_Settings {
            get {
                return ResourceManager.GetString("AdActions_Category_Settings", resourceCulture);
            }
        }

        internal static string AdActions_Category_TransitionZones {
            get {
                return ResourceManager.GetString("AdActions_Category_TransitionZones", resourceCulture);
            }
        }

        internal static string AdActions_Category_TrueAuctionHistory {
            get {
                return ResourceManager.GetString("AdActions_Category_TrueAuctionHistory", resourceCulture);
            }
        }

        internal static string AdActions_Category_Views {
            get {
                return ResourceManager.GetString("AdActions_Category_Views", resourceCulture);
            }
        }

        internal static string AdActions_Category_VolumeProfiles {
            get {
                return ResourceManager.GetString("AdActions_Category_VolumeProfiles", resourceCulture);
            }
        }

        internal static string AdAlerts_ContextMenuLabel_Text {
            get {
                return ResourceManager.GetString("AdAlerts_ContextMenuLabel_Text", resourceCulture);
            }
        }

        internal static string AdAlerts_ShiftClickAtPriceTip_Text {
            get {
                return ResourceManager.GetString("AdAlerts_ShiftClickAtPriceTip_Text", resourceCulture);
            }
        }

        internal static string AdChartLinker_LinkSuggestMessage_BarsDifferent {
            get {
                return ResourceManager.GetString("AdChartLinker_LinkSuggestMessage_BarsDifferent", resourceCulture);
            }
        }

        internal static string AdChartLinker_LinkSuggestMessage_BarsEqual {
            get {
                return ResourceManager.GetString("AdChartLinker_LinkSuggestMessage_BarsEqual", resourceCulture);
            }
        }

        internal static string AdChartLinker_LinkSuggestMessage_Head {
            get {
                return ResourceManager.GetString("AdChartLinker_LinkSuggestMessage_Head", resourceCulture);
            }
        }

        internal static string AdChartLinker_LinkSuggestMessage_Linked {
            get {
                return ResourceManager.GetString("AdChartLinker_LinkSuggestMessage_Linked", resourceCulture);
            }
        }

        internal static string AdChartLinker_LinkSuggestMessage_UnLinked {
            get {
                return ResourceManager.GetString("AdChartLinker_LinkSuggestMessage_UnLinked", resourceCulture);
            }
        }

        internal static string AdColorPaletteForm_ColorListHeader_Text {
            get {
                return ResourceManager.GetString("AdColorPaletteForm_ColorListHeader_Text", resourceCulture);
            }
        }

        internal static string AdColorPaletteForm_DeletePresetDialog_Caption {
            get {
                return ResourceManager.GetString("AdColorPaletteForm_DeletePresetDialog_Caption", resourceCulture);
            }
        }

        internal static string AdColorPaletteForm_DeletePresetDialog_Text {
            get {
                return ResourceManager.GetString("AdColorPaletteForm_DeletePresetDialog_Text", resourceCulture);
            }
        }

        internal static string AdColorPaletteForm_Preset_Modified {
            get {
                return ResourceManager.GetString("AdColorPaletteForm_Preset_Modified", resourceCulture);
            }
        }

        internal static string AdColorPaletteForm_SavePresetDialog_Caption {
            get {
                return ResourceManager.GetString("AdColorPaletteForm_SavePresetDialog_Caption", resourceCulture);
            }
        }

        internal static string AdColorPaletteForm_SavePresetDialog_InvalidPresetNameError {
            get {
                return ResourceManager.GetString("AdColorPaletteForm_SavePresetDialog_InvalidPresetNameError", resourceCulture);
            }
        }

        internal static string AdColorPaletteForm_SavePresetDialog_PresetNameExistsError_Text {
            get {
                return ResourceManager.GetString("AdColorPaletteForm_SavePresetDialog_PresetNameExistsError_Text", resourceCulture);
            }
        }

        internal static string AdColorPaletteForm_SavePresetDialog_TextBoxLabel {
            get {
                return ResourceManager.GetString("AdColorPaletteForm_SavePresetDialog_TextBoxLabel", resourceCulture);
            }
        }

        internal static string AdColorPaletteForm_SavePresetError_Caption {
            get {
                return ResourceManager.GetString("AdColorPaletteForm_SavePresetError_Caption", resourceCulture);
            }
        }

        internal static string AdColorPaletteForm_SavePresetError_Text {
            get {
                return ResourceManager.GetString("AdColorPaletteForm_SavePresetError_Text", resourceCulture);
            }
        }

        internal static string AdHelp_ToolTipTitle_Text {
            get {
                return ResourceManager.GetString("AdHelp_ToolTipTitle_Text", resourceCulture);
            }
        }

        internal static string AdIndicator_Exception_AdMethodErrorMessage {
            get {
                return ResourceManager.GetString("AdIndicator_Exception_AdMethodErrorMessage", resourceCulture);
            }
        }

        internal static string AdIndicator_Exception_DialogCaption {
            get {
                return ResourceManager.GetString("AdIndicator_Exception_DialogCaption", resourceCulture);
            }
        }

        internal static string AdMarketDataPump_WillElideLasts_StatusMessage {
            get {
                return ResourceManager.GetString("AdMarketDataPump_WillElideLasts_StatusMessage", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionOhlcMarker_CurrentHigh {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionOhlcMarker_CurrentHigh", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionOhlcMarker_CurrentHigh_ChartText {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionOhlcMarker_CurrentHigh_ChartText", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionOhlcMarker_CurrentLow {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionOhlcMarker_CurrentLow", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionOhlcMarker_CurrentLow_ChartText {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionOhlcMarker_CurrentLow_ChartText", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionOhlcMarker_CurrentOpen {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionOhlcMarker_CurrentOpen", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionOhlcMarker_CurrentOpen_ChartText {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionOhlcMarker_CurrentOpen_ChartText", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionOhlcMarker_PriorClose {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionOhlcMarker_PriorClose", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionOhlcMarker_PriorClose_ChartText {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionOhlcMarker_PriorClose_ChartText", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionOhlcMarker_PriorHigh {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionOhlcMarker_PriorHigh", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionOhlcMarker_PriorHigh_ChartText {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionOhlcMarker_PriorHigh_ChartText", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionOhlcMarker_PriorLow {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionOhlcMarker_PriorLow", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionOhlcMarker_PriorLow_ChartText {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionOhlcMarker_PriorLow_ChartText", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionOhlcMarker_PriorOpen {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionOhlcMarker_PriorOpen", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionOhlcMarker_PriorOpen_ChartText {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionOhlcMarker_PriorOpen_ChartText", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionVaMarker_Poc {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionVaMarker_Poc", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionVaMarker_Poc_ChartText {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionVaMarker_Poc_ChartText", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionVaMarker_VaHigh {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionVaMarker_VaHigh", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionVaMarker_VaHigh_ChartText {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionVaMarker_VaHigh_ChartText", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionVaMarker_VaLow {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionVaMarker_VaLow", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionVaMarker_VaLow_ChartText {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionVaMarker_VaLow_ChartText", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionVwapMarker_TVwap {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionVwapMarker_TVwap", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionVwapMarker_TVwap_ChartText {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionVwapMarker_TVwap_ChartText", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionVwapMarker_YVwap {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionVwapMarker_YVwap", resourceCulture);
            }
        }

        internal static string AdPriceMarker_SessionVwapMarker_YVwap_ChartText {
            get {
                return ResourceManager.GetString("AdPriceMarker_SessionVwapMarker_YVwap_ChartText", resourceCulture);
            }
        }

        internal static string AdPriceMarker_StaleAutoMarkerPrefix {
            get {
                return ResourceManager.GetString("AdPriceMarker_StaleAutoMarkerPrefix", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_AddAlertContextItem_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_AddAlertContextItem_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_DeltaContextItem_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_DeltaContextItem_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_HighlightContextItem_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_HighlightContextItem_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_HighlightNoneContextItem_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_HighlightNoneContextItem_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_IconContextItem_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_IconContextItem_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_IsGlobalContextItem_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_IsGlobalContextItem_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_LocateContextItem_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_LocateContextItem_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_PriceContextItem_Decrease_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_PriceContextItem_Decrease_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_PriceContextItem_Increase_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_PriceContextItem_Increase_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_PriceContextItem_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_PriceContextItem_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_PriceZoneContextItem_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_PriceZoneContextItem_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_ReadSerializedGlobalMarkers_Error_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_ReadSerializedGlobalMarkers_Error_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_ReadSerializedGlobalMarkersForSave_Error_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_ReadSerializedGlobalMarkersForSave_Error_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_RemoveContextItem_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_RemoveContextItem_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_RemoveGlobalMarkerPrompt_Caption {
            get {
                return ResourceManager.GetString("AdPriceMarkers_RemoveGlobalMarkerPrompt_Caption", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_RemoveGlobalMarkerPrompt_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_RemoveGlobalMarkerPrompt_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_SerializeGlobalMarkers_Error_Caption {
            get {
                return ResourceManager.GetString("AdPriceMarkers_SerializeGlobalMarkers_Error_Caption", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_SerializeGlobalMarkers_Error_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_SerializeGlobalMarkers_Error_Text", resourceCulture);
            }
        }

        internal static string AdPriceMarkers_VolumeContextItem_Text {
            get {
                return ResourceManager.GetString("AdPriceMarkers_VolumeContextItem_Text", resourceCulture);
            }
        }

        internal static string AdShortcutKeys_ActionHeader_Text {
            get {
                return ResourceManager.GetString("AdShortcutKeys_ActionHeader_Text", resourceCulture);
            }
        }

        internal static string AdShortcutKeys_ShortcutHeader_Text {
            get {
                return ResourceManager.GetString("AdShortcutKeys_ShortcutHeader_Text", resourceCulture);
            }
        }

        internal static string AdStrategy_Exception_AdMethodErrorMessage {
            get {
                return ResourceManager.GetString("AdStrategy_Exception_AdMethodErrorMessage", resourceCulture);
            }
        }

        internal static string AdStrategy_Exception_DialogCaption {
            get {
                return ResourceManager.GetString("AdStrategy_Exception_DialogCaption", resourceCulture);
            }
        }

        internal static string Alerts_BarVolumeCondition_Text {
            get {
                return ResourceManager.GetString("Alerts_BarVolumeCondition_Text", resourceCulture);
            }
        }

        internal static string Alerts_DeleteAllAlerts_Text {
            get {
                return ResourceManager.GetString("Alerts_DeleteAllAlerts_Text", resourceCulture);
            }
        }

        internal static string Alerts_DeleteAllAlerts_ToolTipText {
            get {
                return ResourceManager.GetString("Alerts_DeleteAllAlerts_ToolTipText", resourceCulture);
            }
        }

        internal static string Alerts_DeleteAllAlertsWarningDialog_Caption {
            get {
                return ResourceManager.GetString("Alerts_DeleteAllAlertsWarningDialog_Caption", resourceCulture);
            }
        }

        internal static string Alerts_DeleteAllAlertsWarningDialog_Text {
            get {
                return ResourceManager.GetString("Alerts_DeleteAllAlertsWarningDialog_Text", resourceCulture);
            }
        }

        internal static string Alerts_DeleteExpiredAlerts_Text {
            get {
                return ResourceManager.GetString("Alerts_DeleteExpiredAlerts_Text", resourceCulture);
            }
        }

        internal static string Alerts_DeleteExpiredAlerts_ToolTipText {
            get {
                return ResourceManager.GetString("Alerts_DeleteExpiredAlerts_ToolTipText", resourceCulture);
            }
        }

        internal static string Alerts_DeleteExpiredAlertsWarningDialog_Caption {
            get {
                return ResourceManager.GetString("Alerts_DeleteExpiredAlertsWarningDialog_Caption", resourceCulture);
            }
        }

        internal static string Alerts_DeleteExpiredAlertsWarningDialog_Text {
            get {
                return ResourceManager.GetString("Alerts_DeleteExpiredAlertsWarningDialog_Text", resourceCulture);
            }
        }

        internal static string Alerts_DistanceCondition_Text {
            get {
                return ResourceManager.GetString("Alerts_DistanceCondition_Text", resourceCulture);
            }
        }

        internal static string Alerts_EditAlert_Text {
            get {
                return ResourceManager.GetString("Alerts_EditAlert_Text", resourceCulture);
            }
        }

        internal static string Alerts_EditAlert_ToolTipText {
            get {
                return ResourceManager.GetString("Alerts_EditAlert_ToolTipText", resourceCulture);
            }
        }

        internal static string Alerts_IaTrapAlertCondition_Text {
            get {
                return ResourceManager.GetString("Alerts_IaTrapAlertCondition_Text", resourceCulture);
            }
        }

        internal static string Alerts_LiiHighVolumeChangeCondition_Added_Text {
            get {
                return ResourceManager.GetString("Alerts_LiiHighVolumeChangeCondition_Added_Text", resourceCulture);
            }
        }

        internal static string Alerts_LiiHighVolumeChangeCondition_Removed_Text {
            get {
                return ResourceManager.GetString("Alerts_LiiHighVolumeChangeCondition_Removed_Text", resourceCulture);
            }
        }

        internal static string Alerts_LiiHighVolumeChangeCondition_Text {
            get {
                return ResourceManager.GetString("Alerts_LiiHighVolumeChangeCondition_Text", resourceCulture);
            }
        }

        internal static string Alerts_MvpClosePriceMarkerAddedCondition_Text {
            get {
                return ResourceManager.GetString("Alerts_MvpClosePriceMarkerAddedCondition_Text", resourceCulture);
            }
        }

        internal static string Alerts_NewAlertAtPrice_Text {
            get {
                return ResourceManager.GetString("Alerts_NewAlertAtPrice_Text", resourceCulture);
            }
        }

        internal static string Alerts_NewAlertAtPrice_ToolTipText {
            get {
                return ResourceManager.GetString("Alerts_NewAlertAtPrice_ToolTipText", resourceCulture);
            }
        }

        internal static string Alerts_NewAlertAtVolume_Text {
            get {
                return ResourceManager.GetString("Alerts_NewAlertAtVolume_Text", resourceCulture);
            }
        }

        internal static string Alerts_NewAlertAtVolume_ToolTipText {
            get {
                return ResourceManager.GetString("Alerts_NewAlertAtVolume_ToolTipText", resourceCulture);
            }
        }

        internal static string Alerts_PriceVolumeCondition_Text {
            get {
                return ResourceManager.GetString("Alerts_PriceVolumeCondition_Text", resourceCulture);
            }
        }

        internal static string Alerts_SessionPocShiftCondition_Text {
            get {
                return ResourceManager.GetString("Alerts_SessionPocShiftCondition_Text", resourceCulture);
            }
        }

        internal static string Alerts_SessionVolumeCondition_Text {
            get {
                return ResourceManager.GetString("Alerts_SessionVolumeCondition_Text", resourceCulture);
            }
        }

        internal static string Alerts_TradeVolumeCondition_Text {
            get {
                return ResourceManager.GetString("Alerts_TradeVolumeCondition_Text", resourceCulture);
            }
        }

        internal static string Alerts_VolumeMenu_Text {
            get {
                return ResourceManager.GetString("Alerts_VolumeMenu_Text", resourceCulture);
            }
        }

        internal static string AuctionDashboard_MainMenu_ToolTipText {
            get {
                return ResourceManager.GetString("AuctionDashboard_MainMenu_ToolTipText", resourceCulture);
            }
        }

        internal static string AuctionDashboard_RemovingMultipleInstances_Caption {
            get {
                return ResourceManager.GetString("AuctionDashboard_RemovingMultipleInstances_Caption", resourceCulture);
            }
        }

        internal static string AuctionDashboard_RemovingMultipleInstances_Text {
            get {
                return ResourceManager.GetString("AuctionDashboard_RemovingMultipleInstances_Text", resourceCulture);
            }
        }

        internal static string AuctionDashboard_WaitingForTickData_Text {
            get {
                return ResourceManager.GetString("AuctionDashboard_WaitingForTickData_Text", resourceCulture);
            }
        }

        internal static string AutoScale_BarsAlwaysAutoScale_Text {
            get {
                return ResourceManager.GetString("AutoScale_BarsAlwaysAutoScale_Text", resourceCulture);
            }
        }

        internal static string AutoScale_BarsAlwaysAutoScale_ToolTipText {
            get {
                return ResourceManager.GetString("AutoScale_BarsAlwaysAutoScale_ToolTipText", resourceCulture);
            }
        }

        internal static string AutoScale_BarsAutoScaleBelowText_Text {
            get {
                return ResourceManager.GetString("AutoScale_BarsAutoScaleBelowText_Text", resourceCulture);
            }
        }

        internal static string AutoScale_BarsAutoScaleWhenNarrow_Text {
            get {
                return ResourceManager.GetString("AutoScale_BarsAutoScaleWhenNarrow_Text", resourceCulture);
            }
        }

        internal static string AutoScale_BarsNeverAutoScale_Text {
            get {
                return ResourceManager.GetString("AutoScale_BarsNeverAutoScale_Text", resourceCulture);
            }
        }

        internal static string AutoScale_BarsNeverAutoScale_ToolTipText {
            get {
                return ResourceManager.GetString("AutoScale_BarsNeverAutoScale_ToolTipText", resourceCulture);
            }
        }

        internal static string AutoScale_ContextMenuLabel_Text {
            get {
                return ResourceManager.GetString("AutoScale_ContextMenuLabel_Text", resourceCulture);
            }
        }

        internal static string BackFill_Asynchronous {
            get {
                return ResourceManager.GetString("BackFill_Asynchronous", resourceCulture);
            }
        }

        internal static string BackFill_BackFillComplete {
            get {
                return ResourceManager.GetString("BackFill_BackFillComplete", resourceCulture);
            }
        }

        internal static string BackFill_BackFillError_DialogCaption {
            get {
                return ResourceManager.GetString("BackFill_BackFillError_DialogCaption", resourceCulture);
            }
        }

        internal static string BackFill_BackFillError_DialogText {
            get {
                return ResourceManager.GetString("BackFill_BackFillError_DialogText", resourceCulture);
            }
        }

        internal static string BackFill_BackFillError_StatusMessage {
            get {
                return ResourceManager.GetString("BackFill_BackFillError_StatusMessage", resourceCulture);
            }
        }

        internal static string BackFill_BackFillWarning_DialogCaption {
            get {
                return ResourceManager.GetString("BackFill_BackFillWarning_DialogCaption", resourceCulture);
            }
        }

        internal static string BackFill_Cancelled {
            get {
                return ResourceManager.GetString("BackFill_Cancelled", resourceCulture);
            }
        }

        internal static string BackFill_DidNotRun_EnexpectedErrorLoading {
            get {
                return ResourceManager.GetString("BackFill_DidNotRun_EnexpectedErrorLoading", resourceCulture);
            }
        }

        internal static string BackFill_DidNotRun_NoAsk {
            get {
                return ResourceManager.GetString("BackFill_DidNotRun_NoAsk", resourceCulture);
            }
        }

        internal static string BackFill_DidNotRun_NoBid {
            get {
                return ResourceManager.GetString("BackFill_DidNotRun_NoBid", resourceCulture);
            }
        }

        internal static string BackFill_DidNotRun_NoDataReconstructed {
            get {
                return ResourceManager.GetString("BackFill_DidNotRun_NoDataReconstructed", resourceCulture);
            }
        }

        internal static string BackFill_DidNotRun_NoTick {
            get {
                return ResourceManager.GetString("BackFill_DidNotRun_NoTick", resourceCulture);
            }
        }

        internal static string BackFill_Flushing {
            get {
                return ResourceManager.GetString("BackFill_Flushing", resourceCulture);
            }
        }

        internal static string BackFill_Merging {
            get {
                return ResourceManager.GetString("BackFill_Merging", resourceCulture);
            }
        }

        internal static string BackFill_NoDataToLoad {
            get {
                return ResourceManager.GetString("BackFill_NoDataToLoad", resourceCulture);
            }
        }

        internal static string BackFill_ProgressFormat {
            get {
                return ResourceManager.GetString("BackFill_ProgressFormat", resourceCulture);
            }
        }

        internal static string BackFill_Reconstructing {
            get {
                return ResourceManager.GetString("BackFill_Reconstructing", resourceCulture);
            }
        }

        internal static string BackFill_RequestingAsk {
            get {
                return ResourceManager.GetString("BackFill_RequestingAsk", resourceCulture);
            }
        }

        internal static string BackFill_RequestingBid {
            get {
                return ResourceManager.GetString("BackFill_RequestingBid", resourceCulture);
            }
        }

        internal static string BackFill_RequestingTick {
            get {
                return ResourceManager.GetString("BackFill_RequestingTick", resourceCulture);
            }
        }

        internal static string BackFill_ShowDialog_Dialog_Caption {
            get {
                return ResourceManager.GetString("BackFill_ShowDialog_Dialog_Caption", resourceCulture);
            }
        }

        internal static string BackFill_ShowDialog_Dialog_GroupLabel {
            get {
                return ResourceManager.GetString("BackFill_ShowDialog_Dialog_GroupLabel", resourceCulture);
            }
        }

        internal static string BackFill_ShowDialog_Dialog_LabelText {
            get {
                return ResourceManager.GetString("BackFill_ShowDialog_Dialog_LabelText", resourceCulture);
            }
        }

        internal static string BackFill_ShowDialog_Text {
            get {
                return ResourceManager.GetString("BackFill_ShowDialog_Text", resourceCulture);
            }
        }

        internal static string BackFill_ShowDialog_ToolTipText {
            get {
                return ResourceManager.GetString("BackFill_ShowDialog_ToolTipText", resourceCulture);
            }
        }

        internal static string BackFill_Synchronous {
            get {
                return ResourceManager.GetString("BackFill_Synchronous", resourceCulture);
            }
        }

        internal static string BackFill_TickDataLoaded {
            get {
                return ResourceManager.GetString("BackFill_TickDataLoaded", resourceCulture);
            }
        }

        internal static string BackFill_Tpo {
            get {
                return ResourceManager.GetString("BackFill_Tpo", resourceCulture);
            }
        }

        internal static string BackFill_UnexpectedErrorMerging {
            get {
                return ResourceManager.GetString("BackFill_UnexpectedErrorMerging", resourceCulture);
            }
        }

        internal static string BackFill_UnexpectedErrorReconstructing {
            get {
                return ResourceManager.GetString("BackFill_UnexpectedErrorReconstructing", resourceCulture);
            }
        }

        internal static string BackFill_UnexpectedErrorStarting {
            get {
                return ResourceManager.GetString("BackFill_UnexpectedErrorStarting", resourceCulture);
            }
        }

        internal static string BarDisplayMode_Profiles_Text {
            get {
                return ResourceManager.GetString("BarDisplayMode_Profiles_Text", resourceCulture);
            }
        }

        internal static string BarDisplayMode_Profiles_ToolTipText {
            get {
                return ResourceManager.GetString("BarDisplayMode_Profiles_ToolTipText", resourceCulture);
            }
        }

        internal static string BarDisplayMode_Text_Text {
            get {
                return ResourceManager.GetString("BarDisplayMode_Text_Text", resourceCulture);
            }
        }

        internal static string BarDisplayMode_Text_ToolTipText {
            get {
                return ResourceManager.GetString("BarDisplayMode_Text_ToolTipText", resourceCulture);
            }
        }

        internal static string BarDisplayMode_TextAndProfiles_Text {
            get {
                return ResourceManager.GetString("BarDisplayMode_TextAndProfiles_Text", resourceCulture);
            }
        }

        internal static string BarDisplayMode_TextAndProfiles_ToolTipText {
            get {
                return ResourceManager.GetString("BarDisplayMode_TextAndProfiles_ToolTipText", resourceCulture);
            }
        }

        internal static string BarDisplayMode_TextAndTrueAuctionDelta_Text {
            get {
                return ResourceManager.GetString("BarDisplayMode_TextAndTrueAuctionDelta_Text", resourceCulture);
            }
        }

        internal static string BarDisplayMode_TextAndTrueAuctionDelta_ToolTipText {
            get {
                return ResourceManager.GetString("BarDisplayMode_TextAndTrueAuctionDelta_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ApvsDisplayed_Text {
            get {
                return ResourceManager.GetString("Bars_ApvsDisplayed_Text", resourceCulture);
            }
        }

        internal static string Bars_BarDeltaDisplaySettings_Text {
            get {
                return ResourceManager.GetString("Bars_BarDeltaDisplaySettings_Text", resourceCulture);
            }
        }

        internal static string Bars_BarsHeat_HeatShowsFrequency_Text {
            get {
                return ResourceManager.GetString("Bars_BarsHeat_HeatShowsFrequency_Text", resourceCulture);
            }
        }

        internal static string Bars_BarsHeat_HeatShowsUnsatisfiedVolume_Text {
            get {
                return ResourceManager.GetString("Bars_BarsHeat_HeatShowsUnsatisfiedVolume_Text", resourceCulture);
            }
        }

        internal static string Bars_BarsHeat_ShowHeat_Text {
            get {
                return ResourceManager.GetString("Bars_BarsHeat_ShowHeat_Text", resourceCulture);
            }
        }

        internal static string Bars_BarsHeat_ShowHeat_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_BarsHeat_ShowHeat_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ChartingMenu_Text {
            get {
                return ResourceManager.GetString("Bars_ChartingMenu_Text", resourceCulture);
            }
        }

        internal static string Bars_ChartingMenu_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_ChartingMenu_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ChartingNtOhlc_Text {
            get {
                return ResourceManager.GetString("Bars_ChartingNtOhlc_Text", resourceCulture);
            }
        }

        internal static string Bars_ChartingNtOhlc_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_ChartingNtOhlc_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ChartingNtOhlcExtended_Text {
            get {
                return ResourceManager.GetString("Bars_ChartingNtOhlcExtended_Text", resourceCulture);
            }
        }

        internal static string Bars_ChartingNtOhlcExtended_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_ChartingNtOhlcExtended_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ChartingSynchronous_Text {
            get {
                return ResourceManager.GetString("Bars_ChartingSynchronous_Text", resourceCulture);
            }
        }

        internal static string Bars_ChartingSynchronous_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_ChartingSynchronous_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ContextMenu_WideDisplay_Text {
            get {
                return ResourceManager.GetString("Bars_ContextMenu_WideDisplay_Text", resourceCulture);
            }
        }

        internal static string Bars_DrawBarsUsingTrueAuctionValue_Text {
            get {
                return ResourceManager.GetString("Bars_DrawBarsUsingTrueAuctionValue_Text", resourceCulture);
            }
        }

        internal static string Bars_DrawBarsUsingTrueAuctionValue_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_DrawBarsUsingTrueAuctionValue_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_PinCurrentBars_Select_Text {
            get {
                return ResourceManager.GetString("Bars_PinCurrentBars_Select_Text", resourceCulture);
            }
        }

        internal static string Bars_PinCurrentBars_Text {
            get {
                return ResourceManager.GetString("Bars_PinCurrentBars_Text", resourceCulture);
            }
        }

        internal static string Bars_ScaleProfilesEntireSession_Text {
            get {
                return ResourceManager.GetString("Bars_ScaleProfilesEntireSession_Text", resourceCulture);
            }
        }

        internal static string Bars_ScaleProfilesEntireSession_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_ScaleProfilesEntireSession_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ScaleProfilesIndividually_Text {
            get {
                return ResourceManager.GetString("Bars_ScaleProfilesIndividually_Text", resourceCulture);
            }
        }

        internal static string Bars_ScaleProfilesIndividually_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_ScaleProfilesIndividually_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ScaleProfilesVisibleBars_Text {
            get {
                return ResourceManager.GetString("Bars_ScaleProfilesVisibleBars_Text", resourceCulture);
            }
        }

        internal static string Bars_ScaleProfilesVisibleBars_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_ScaleProfilesVisibleBars_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ShowAbsorptionMarkers_Text {
            get {
                return ResourceManager.GetString("Bars_ShowAbsorptionMarkers_Text", resourceCulture);
            }
        }

        internal static string Bars_ShowBarTav_Text {
            get {
                return ResourceManager.GetString("Bars_ShowBarTav_Text", resourceCulture);
            }
        }

        internal static string Bars_ShowCumTrueAuctionDeltaZeros_Text {
            get {
                return ResourceManager.GetString("Bars_ShowCumTrueAuctionDeltaZeros_Text", resourceCulture);
            }
        }

        internal static string Bars_ShowLiftedLoweredAuctions_Text {
            get {
                return ResourceManager.GetString("Bars_ShowLiftedLoweredAuctions_Text", resourceCulture);
            }
        }

        internal static string Bars_ShowMarkersWhenNarrow_Text {
            get {
                return ResourceManager.GetString("Bars_ShowMarkersWhenNarrow_Text", resourceCulture);
            }
        }

        internal static string Bars_ShowMvp_Text {
            get {
                return ResourceManager.GetString("Bars_ShowMvp_Text", resourceCulture);
            }
        }

        internal static string Bars_ShowPenetrations_Text {
            get {
                return ResourceManager.GetString("Bars_ShowPenetrations_Text", resourceCulture);
            }
        }

        internal static string Bars_ShowPoc_Text {
            get {
                return ResourceManager.GetString("Bars_ShowPoc_Text", resourceCulture);
            }
        }

        internal static string Bars_ShowPoc_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_ShowPoc_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ShowValueArea_Text {
            get {
                return ResourceManager.GetString("Bars_ShowValueArea_Text", resourceCulture);
            }
        }

        internal static string Bars_ShowValueArea_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_ShowValueArea_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ToggleBarTrueAuctionValueDisplayWhenNarrow_Text {
            get {
                return ResourceManager.GetString("Bars_ToggleBarTrueAuctionValueDisplayWhenNarrow_Text", resourceCulture);
            }
        }

        internal static string Bars_ToggleBarTrueAuctionValueDisplayWhenNarrow_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_ToggleBarTrueAuctionValueDisplayWhenNarrow_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ZoomMedium_Text {
            get {
                return ResourceManager.GetString("Bars_ZoomMedium_Text", resourceCulture);
            }
        }

        internal static string Bars_ZoomMedium_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_ZoomMedium_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ZoomNarrow_Text {
            get {
                return ResourceManager.GetString("Bars_ZoomNarrow_Text", resourceCulture);
            }
        }

        internal static string Bars_ZoomNarrow_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_ZoomNarrow_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ZoomOut_Text {
            get {
                return ResourceManager.GetString("Bars_ZoomOut_Text", resourceCulture);
            }
        }

        internal static string Bars_ZoomOut_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_ZoomOut_ToolTipText", resourceCulture);
            }
        }

        internal static string Bars_ZoomWide_Text {
            get {
                return ResourceManager.GetString("Bars_ZoomWide_Text", resourceCulture);
            }
        }

        internal static string Bars_ZoomWide_ToolTipText {
            get {
                return ResourceManager.GetString("Bars_ZoomWide_ToolTipText", resourceCulture);
            }
        }

        internal static string Button_Cancel_Text {
            get {
                return ResourceManager.GetString("Button_Cancel_Text", resourceCulture);
            }
        }

        internal static string Button_OK_Text {
            get {
                return ResourceManager.GetString("Button_OK_Text", resourceCulture);
            }
        }

        internal static string BuySellPrint_ClickedBar_Text {
            get {
                return ResourceManager.GetString("BuySellPrint_ClickedBar_Text", resourceCulture);
            }
        }

        internal static string BuySellPrint_ClickedItem_AbsorbedBids {
            get {
                return ResourceManager.GetString("BuySellPrint_ClickedItem_AbsorbedBids", resourceCulture);
            }
        }

        internal static string BuySellPrint_ClickedItem_AbsorbedOffers {
            get {
                return ResourceManager.GetString("BuySellPrint_ClickedItem_AbsorbedOffers", resourceCulture);
            }
        }

        internal static string BuySellPrint_ClickedItem_FirstTouch_Time {
            get {
                return ResourceManager.GetString("BuySellPrint_ClickedItem_FirstTouch_Time", resourceCulture);
            }
        }

        internal static string BuySellPrint_ClickedItem_LastTouch_Time {
            get {
                return ResourceManager.GetString("BuySellPrint_ClickedItem_LastTouch_Time", resourceCulture);
            }
        }

        internal static string BuySellPrint_ClickedItem_MaxBuy {
            get {
                return ResourceManager.GetString("BuySellPrint_ClickedItem_MaxBuy", resourceCulture);
            }
        }

        internal static string BuySellPrint_ClickedItem_MaxPenetratedBuy {
            get {
                return ResourceManager.GetString("BuySellPrint_ClickedItem_MaxPenetratedBuy", resourceCulture);
            }
        }

        internal static string BuySellPrint_ClickedItem_MaxPenetratedSell {
            get {
                return ResourceManager.GetString("BuySellPrint_ClickedItem_MaxPenetratedSell", resourceCulture);
            }
        }

        internal static string BuySellPrint_ClickedItem_MaxSell {
            get {
                return ResourceManager.GetString("BuySellPrint_ClickedItem_MaxSell", resourceCulture);
            }
        }

        internal static string BuySellPrint_ClickedItem_Touch_TypeAndVolume {
            get {
                return ResourceManager.GetString("BuySellPrint_ClickedItem_Touch_TypeAndVolume", resourceCulture);
            }
        }

        internal static string BuySellPrint_ClickedPrice_Text {
            get {
                return ResourceManager.GetString("BuySellPrint_ClickedPrice_Text", resourceCulture);
            }
        }

        internal static string BuySellPrint_ContextMenu_Bars_Text {
            get {
                return ResourceManager.GetString("BuySellPrint_ContextMenu_Bars_Text", resourceCulture);
            }
        }

        internal static string BuySellPrint_ContextMenu_Heat_Text {
            get {
                return ResourceManager.GetString("BuySellPrint_ContextMenu_Heat_Text", resourceCulture);
            }
        }

        internal static string BuySellPrint_Tip_AltClick {
            get {
                return ResourceManager.GetString("BuySellPrint_Tip_AltClick", resourceCulture);
            }
        }

        internal static string BuySellPrint_Tip_ShiftClick {
            get {
                return ResourceManager.GetString("BuySellPrint_Tip_ShiftClick", resourceCulture);
            }
        }

        internal static string Chart_AddedBarMarginRight_Dialog_Caption {
            get {
                return ResourceManager.GetString("Chart_AddedBarMarginRight_Dialog_Caption", resourceCulture);
            }
        }

        internal static string Chart_AddedBarMarginRight_Dialog_InputGroupLabel {
            get {
                return ResourceManager.GetString("Chart_AddedBarMarginRight_Dialog_InputGroupLabel", resourceCulture);
            }
        }

        internal static string Chart_AddedBarMarginRight_Dialog_LabelText {
            get {
                return ResourceManager.GetString("Chart_AddedBarMarginRight_Dialog_LabelText", resourceCulture);
            }
        }

        internal static string Chart_AddedBarMarginRight_Text {
            get {
                return ResourceManager.GetString("Chart_AddedBarMarginRight_Text", resourceCulture);
            }
        }

        internal static string Chart_AddedBarMarginRight_ToolTipText {
            get {
                return ResourceManager.GetString("Chart_AddedBarMarginRight_ToolTipText", resourceCulture);
            }
        }

        internal static string Chart_ChangeZOrder_Text {
            get {
                return ResourceManager.GetString("Chart_ChangeZOrder_Text", resourceCulture);
            }
        }

        internal static string Chart_ChangeZOrder_ToolTipText {
            get {
                return ResourceManager.GetString("Chart_ChangeZOrder_ToolTipText", resourceCulture);
            }
        }

        internal static string Chart_ChartFontForm_Text {
            get {
                return ResourceManager.GetString("Chart_ChartFontForm_Text", resourceCulture);
            }
        }

        internal static string Chart_ShowAlerts_Text {
            get {
                return ResourceManager.GetString("Chart_ShowAlerts_Text", resourceCulture);
            }
        }

        internal static string Chart_ShowAlerts_ToolTipText {
            get {
                return ResourceManager.GetString("Chart_ShowAlerts_ToolTipText", resourceCulture);
            }
        }

        internal static string Chart_ShowCumsInAvOnly_Text {
            get {
                return ResourceManager.GetString("Chart_ShowCumsInAvOnly_Text", resourceCulture);
            }
        }

        internal static string Chart_ShowCumVolumesForm_Text {
            get {
                return ResourceManager.GetString("Chart_ShowCumVolumesForm_Text", resourceCulture);
            }
        }

        internal static string Chart_ShowCumVolumesForm_ToolTipText {
            get {
                return ResourceManager.GetString("Chart_ShowCumVolumesForm_ToolTipText", resourceCulture);
            }
        }

        internal static string Chart_ShowPriceMarkers_Text {
            get {
                return ResourceManager.GetString("Chart_ShowPriceMarkers_Text", resourceCulture);
            }
        }

        internal static string Chart_ShowPriceMarkers_ToolTipText {
            get {
                return ResourceManager.GetString("Chart_ShowPriceMarkers_ToolTipText", resourceCulture);
            }
        }

        internal static string ChartDisplayMenu_SpecialSubMenu_Text {
            get {
                return ResourceManager.GetString("ChartDisplayMenu_SpecialSubMenu_Text", resourceCulture);
            }
        }

        internal static string ChartDisplayMenu_SpecialSubMenu_ToolTipText {
            get {
                return ResourceManager.GetString("ChartDisplayMenu_SpecialSubMenu_ToolTipText", resourceCulture);
            }
        }

        internal static string ChartDisplayMenu_Text {
            get {
                return ResourceManager.GetString("ChartDisplayMenu_Text", resourceCulture);
            }
        }

        internal static string ChartDisplayMenu_ToolTipText {
            get {
                return ResourceManager.GetString("ChartDisplayMenu_ToolTipText", resourceCulture);
            }
        }

        internal static string ChartLink_Unlinked_Text {
            get {
                return ResourceManager.GetString("ChartLink_Unlinked_Text", resourceCulture);
            }
        }

        internal static string ChartLinkMenu_Text {
            get {
                return ResourceManager.GetString("ChartLinkMenu_Text", resourceCulture);
            }
        }

        internal static string ChartLinkMenu_ToolTipText {
            get {
                return ResourceManager.GetString("ChartLinkMenu_ToolTipText", resourceCulture);
            }
        }

        internal static string ChartMode_AvOnly_Text {
            get {
                return ResourceManager.GetString("ChartMode_AvOnly_Text", resourceCulture);
            }
        }

        internal static string ChartMode_AvOnly_ToolTipText {
            get {
                return ResourceManager.GetString("ChartMode_AvOnly_ToolTipText", resourceCulture);
            }
        }

        internal static string ChartMode_Full_Text {
            get {
                return ResourceManager.GetString("ChartMode_Full_Text", resourceCulture);
            }
        }

        internal static string ChartMode_Full_ToolTipText {
            get {
                return ResourceManager.GetString("ChartMode_Full_ToolTipText", resourceCulture);
            }
        }

        internal static string ChartMode_HideAv_Text {
            get {
                return ResourceManager.GetString("ChartMode_HideAv_Text", resourceCulture);
            }
        }

        internal static string ChartMode_HideAv_ToolTipText {
            get {
                return ResourceManager.GetString("ChartMode_HideAv_ToolTipText", resourceCulture);
            }
        }

        internal static string ChartModeMenu_Text {
            get {
                return ResourceManager.GetString("ChartModeMenu_Text", resourceCulture);
            }
        }

        internal static string ChartModeMenu_ToolTipText {
            get {
                return ResourceManager.GetString("ChartModeMenu_ToolTipText", resourceCulture);
            }
        }

        internal static string ColorPalette_Category_Candles {
            get {
                return ResourceManager.GetString("ColorPalette_Category_Candles", resourceCulture);
            }
        }

        internal static string ColorPalette_Category_Control {
            get {
                return ResourceManager.GetString("ColorPalette_Category_Control", resourceCulture);
            }
        }

        internal static string ColorPalette_Category_Other {
            get {
                return ResourceManager.GetString("ColorPalette_Category_Other", resourceCulture);
            }
        }

        internal static string ColorPalette_Category_Profiles {
            get {
                return ResourceManager.GetString("ColorPalette_Category_Profiles", resourceCulture);
            }
        }

        internal static string ColorPalette_Category_Text {
            get {
                return ResourceManager.GetString("ColorPalette_Category_Text", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_Alert {
            get {
                return ResourceManager.GetString("ColorPalette_Name_Alert", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_BackColor {
            get {
                return ResourceManager.GetString("ColorPalette_Name_BackColor", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_BrightText {
            get {
                return ResourceManager.GetString("ColorPalette_Name_BrightText", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_ButtonHighlight {
            get {
                return ResourceManager.GetString("ColorPalette_Name_ButtonHighlight", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_BuyColor {
            get {
                return ResourceManager.GetString("ColorPalette_Name_BuyColor", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_CandleOutline {
            get {
                return ResourceManager.GetString("ColorPalette_Name_CandleOutline", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_Control {
            get {
                return ResourceManager.GetString("ColorPalette_Name_Control", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_DeltaImbalanceMediumText {
            get {
                return ResourceManager.GetString("ColorPalette_Name_DeltaImbalanceMediumText", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_DeltaImbalanceText {
            get {
                return ResourceManager.GetString("ColorPalette_Name_DeltaImbalanceText", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_InfoHighlight {
            get {
                return ResourceManager.GetString("ColorPalette_Name_InfoHighlight", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_MediumText {
            get {
                return ResourceManager.GetString("ColorPalette_Name_MediumText", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_NegativeDelta {
            get {
                return ResourceManager.GetString("ColorPalette_Name_NegativeDelta", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_NegativeText {
            get {
                return ResourceManager.GetString("ColorPalette_Name_NegativeText", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_NeutralColor {
            get {
                return ResourceManager.GetString("ColorPalette_Name_NeutralColor", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_Poc {
            get {
                return ResourceManager.GetString("ColorPalette_Name_Poc", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_PriceZoneDefault {
            get {
                return ResourceManager.GetString("ColorPalette_Name_PriceZoneDefault", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_Profile {
            get {
                return ResourceManager.GetString("ColorPalette_Name_Profile", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_ProfilePocAlpha {
            get {
                return ResourceManager.GetString("ColorPalette_Name_ProfilePocAlpha", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_SellColor {
            get {
                return ResourceManager.GetString("ColorPalette_Name_SellColor", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_TransitionZone {
            get {
                return ResourceManager.GetString("ColorPalette_Name_TransitionZone", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_ValueArea {
            get {
                return ResourceManager.GetString("ColorPalette_Name_ValueArea", resourceCulture);
            }
        }

        internal static string ColorPalette_Name_Vwap {
            get {
                return ResourceManager.GetString("ColorPalette_Name_Vwap", resourceCulture);
            }
        }

        internal static string Composites_ContextMenu_Composite_Text {
            get {
                return ResourceManager.GetString("Composites_ContextMenu_Composite_Text", resourceCulture);
            }
        }

        internal static string Composites_ContextMenu_Delete_Text {
            get {
                return ResourceManager.GetString("Composites_ContextMenu_Delete_Text", resourceCulture);
            }
        }

        internal static string Composites_ContextMenu_Expand_Text {
            get {
                return ResourceManager.GetString("Composites_ContextMenu_Expand_Text", resourceCulture);
            }
        }

        internal static string Composites_ContextMenu_ExpandedDisplay_Text {
            get {
                return ResourceManager.GetString("Composites_ContextMenu_ExpandedDisplay_Text", resourceCulture);
            }
        }

        internal static string Composites_ContextMenu_HideProfile_Text {
            get {
                return ResourceManager.GetString("Composites_ContextMenu_HideProfile_Text", resourceCulture);
            }
        }

        internal static string Composites_ContextMenu_Level1DisplayAbsorption_Text {
            get {
                return ResourceManager.GetString("Composites_ContextMenu_Level1DisplayAbsorption_Text", resourceCulture);
            }
        }

        internal static string Composites_ContextMenu_Level1DisplayBidOffer_Text {
            get {
                return ResourceManager.GetString("Composites_ContextMenu_Level1DisplayBidOffer_Text", resourceCulture);
            }
        }

        internal static string Composites_ContextMenu_Level1DisplayBidOfferMinusVolume_Text {
            get {
                return ResourceManager.GetString("Composites_ContextMenu_Level1DisplayBidOfferMinusVolume_Text", resourceCulture);
            }
        }

        internal static string Composites_ContextMenu_SetExpandedDefaults_Text {
            get {
                return ResourceManager.GetString("Composites_ContextMenu_SetExpandedDefaults_Text", resourceCulture);
            }
        }

        internal static string Composites_DeleteAll_DialogCaption {
            get {
                return ResourceManager.GetString("Composites_DeleteAll_DialogCaption", resourceCulture);
            }
        }

        internal static string Composites_DeleteAll_DialogMessage {
            get {
                return ResourceManager.GetString("Composites_DeleteAll_DialogMessage", resourceCulture);
            }
        }

        internal static string Composites_DeleteAll_Text {
            get {
                return ResourceManager.GetString("Composites_DeleteAll_Text", resourceCulture);
            }
        }

        internal static string Composites_ScaleTogether_Text {
            get {
                return ResourceManager.GetString("Composites_ScaleTogether_Text", resourceCulture);
            }
        }

        internal static string ContextMenu_Display_Text {
            get {
                return ResourceManager.GetString("ContextMenu_Display_Text", resourceCulture);
            }
        }

        internal static string ContextMenu_Markup_Text {
            get {
                return ResourceManager.GetString("ContextMenu_Markup_Text", resourceCulture);
            }
        }

        internal static string ContextMenu_Profiles_Text {
            get {
                return ResourceManager.GetString("ContextMenu_Profiles_Text", resourceCulture);
            }
        }

        internal static string ContextMenu_ProfileScaling_Text {
            get {
                return ResourceManager.GetString("ContextMenu_ProfileScaling_Text", resourceCulture);
            }
        }

        internal static string ContextMenu_Tips_Text {
            get {
                return ResourceManager.GetString("ContextMenu_Tips_Text", resourceCulture);
            }
        }

        internal static string ContextMenu_Volume_Text {
            get {
                return ResourceManager.GetString("ContextMenu_Volume_Text", resourceCulture);
            }
        }

        internal static string DeltaDisplayMenu_Text {
            get {
                return ResourceManager.GetString("DeltaDisplayMenu_Text", resourceCulture);
            }
        }

        internal static string Deltas_DisplaySettings_Text {
            get {
                return ResourceManager.GetString("Deltas_DisplaySettings_Text", resourceCulture);
            }
        }

        internal static string Deltas_DisplaySettings_ToolTipText {
            get {
                return ResourceManager.GetString("Deltas_DisplaySettings_ToolTipText", resourceCulture);
            }
        }

        internal static string Deltas_StrategiesSettings_Text {
            get {
                return ResourceManager.GetString("Deltas_StrategiesSettings_Text", resourceCulture);
            }
        }

        internal static string Deltas_StrategiesSettings_ToolTipText {
            get {
                return ResourceManager.GetString("Deltas_StrategiesSettings_ToolTipText", resourceCulture);
            }
        }

        internal static string Deltas_UseAtPriceDeltas_Text {
            get {
                return ResourceManager.GetString("Deltas_UseAtPriceDeltas_Text", resourceCulture);
            }
        }

        internal static string Deltas_UseAtPriceDeltas_ToolTipText {
            get {
                return ResourceManager.GetString("Deltas_UseAtPriceDeltas_ToolTipText", resourceCulture);
            }
        }

        internal static string Deltas_UseAuctionDeltas_Text {
            get {
                return ResourceManager.GetString("Deltas_UseAuctionDeltas_Text", resourceCulture);
            }
        }

        internal static string Deltas_UseAuctionDeltas_ToolTipText {
            get {
                return ResourceManager.GetString("Deltas_UseAuctionDeltas_ToolTipText", resourceCulture);
            }
        }

        internal static string ExtendedLines_RemoveAll_Text {
            get {
                return ResourceManager.GetString("ExtendedLines_RemoveAll_Text", resourceCulture);
            }
        }

        internal static string ExtendedLines_RemoveAll_ToolTipText {
            get {
                return ResourceManager.GetString("ExtendedLines_RemoveAll_ToolTipText", resourceCulture);
            }
        }

        internal static string Filter_FilterInsideAuctionCumVolumes_Text {
            get {
                return ResourceManager.GetString("Filter_FilterInsideAuctionCumVolumes_Text", resourceCulture);
            }
        }

        internal static string Filter_FilterInsideAuctionCumVolumes_ToolTipText {
            get {
                return ResourceManager.GetString("Filter_FilterInsideAuctionCumVolumes_ToolTipText", resourceCulture);
            }
        }

        internal static string Filter_FilterSessionProfiles_Text {
            get {
                return ResourceManager.GetString("Filter_FilterSessionProfiles_Text", resourceCulture);
            }
        }

        internal static string Filter_FilterSessionProfiles_ToolTipText {
            get {
                return ResourceManager.GetString("Filter_FilterSessionProfiles_ToolTipText", resourceCulture);
            }
        }

        internal static string Filter_LiiFilterOnOff_Text {
            get {
                return ResourceManager.GetString("Filter_LiiFilterOnOff_Text", resourceCulture);
            }
        }

        internal static string Filter_LiiFilterOnOff_ToolTipText {
            get {
                return ResourceManager.GetString("Filter_LiiFilterOnOff_ToolTipText", resourceCulture);
            }
        }

        internal static string Filter_Menu_Text {
            get {
                return ResourceManager.GetString("Filter_Menu_Text", resourceCulture);
            }
        }

        internal static string Filter_Menu_ToolTipText {
            get {
                return ResourceManager.GetString("Filter_Menu_ToolTipText", resourceCulture);
            }
        }

        internal static string Filter_OnOff_Text {
            get {
                return ResourceManager.GetString("Filter_OnOff_Text", resourceCulture);
            }
        }

        internal static string Filter_OnOff_ToolTipText {
            get {
                return ResourceManager.GetString("Filter_OnOff_ToolTipText", resourceCulture);
            }
        }

        internal static string Filter_OnOff_Verbose_Text {
            get {
                return ResourceManager.GetString("Filter_OnOff_Verbose_Text", resourceCulture);
            }
        }

        internal static string Filter_PocFollowsFilter_Text {
            get {
                return ResourceManager.GetString("Filter_PocFollowsFilter_Text", resourceCulture);
            }
        }

        internal static string Filter_PocFollowsFilter_ToolTipText {
            get {
                return ResourceManager.GetString("Filter_PocFollowsFilter_ToolTipText", resourceCulture);
            }
        }

        internal static string Filter_Settings_Text {
            get {
                return ResourceManager.GetString("Filter_Settings_Text", resourceCulture);
            }
        }

        internal static string Filter_Size_Dialog_Caption {
            get {
                return ResourceManager.GetString("Filter_Size_Dialog_Caption", resourceCulture);
            }
        }

        internal static string Filter_Size_Dialog_GroupLabel {
            get {
                return ResourceManager.GetString("Filter_Size_Dialog_GroupLabel", resourceCulture);
            }
        }

        internal static string Filter_Size_Dialog_LabelText {
            get {
                return ResourceManager.GetString("Filter_Size_Dialog_LabelText", resourceCulture);
            }
        }

        internal static string Filter_Size_ToolTipText {
            get {
                return ResourceManager.GetString("Filter_Size_ToolTipText", resourceCulture);
            }
        }

        internal static string Filter_Size_Verbose_Text {
            get {
                return ResourceManager.GetString("Filter_Size_Verbose_Text", resourceCulture);
            }
        }

        internal static string Filter_UnderlineFilterVolume_Text {
            get {
                return ResourceManager.GetString("Filter_UnderlineFilterVolume_Text", resourceCulture);
            }
        }

        internal static string Filter_UnderlineFilterVolume_ToolTipText {
            get {
                return ResourceManager.GetString("Filter_UnderlineFilterVolume_ToolTipText", resourceCulture);
            }
        }

        internal static string Filter_UseAggregation_Text {
            get {
                return ResourceManager.GetString("Filter_UseAggregation_Text", resourceCulture);
            }
        }

        internal static string Filter_UseAggregation_ToolTipText {
            get {
                return ResourceManager.GetString("Filter_UseAggregation_ToolTipText", resourceCulture);
            }
        }

        internal static string Ia_ContextMenu_CumVolumes_Text {
            get {
                return ResourceManager.GetString("Ia_ContextMenu_CumVolumes_Text", resourceCulture);
            }
        }

        internal static string Ia_ContextMenu_InsideDeltas_Text {
            get {
                return ResourceManager.GetString("Ia_ContextMenu_InsideDeltas_Text", resourceCulture);
            }
        }

        internal static string Ia_RewindCumVolumes_Text {
            get {
                return ResourceManager.GetString("Ia_RewindCumVolumes_Text", resourceCulture);
            }
        }

        internal static string Ia_RewindCumVolumes_ToolTipText {
            get {
                return ResourceManager.GetString("Ia_RewindCumVolumes_ToolTipText", resourceCulture);
            }
        }

        internal static string Ia_RewindCumVolumes_ToolTipTitle {
            get {
                return ResourceManager.GetString("Ia_RewindCumVolumes_ToolTipTitle", resourceCulture);
            }
        }

        internal static string Ia_ShowCumVolumes_Text {
            get {
                return ResourceManager.GetString("Ia_ShowCumVolumes_Text", resourceCulture);
            }
        }

        internal static string Ia_ShowCumVolumes_ToolTipText {
            get {
                return ResourceManager.GetString("Ia_ShowCumVolumes_ToolTipText", resourceCulture);
            }
        }

        internal static string IaCumVolumes_ShowAbsorptionMarkers_Text {
            get {
                return ResourceManager.GetString("IaCumVolumes_ShowAbsorptionMarkers_Text", resourceCulture);
            }
        }

        internal static string IaCumVolumes_ShowAbsorptionMarkers_ToolTipText {
            get {
                return ResourceManager.GetString("IaCumVolumes_ShowAbsorptionMarkers_ToolTipText", resourceCulture);
            }
        }

        internal static string IaDeltas_ShowAcceptedDeltas_Text {
            get {
                return ResourceManager.GetString("IaDeltas_ShowAcceptedDeltas_Text", resourceCulture);
            }
        }

        internal static string IaDeltas_ShowAcceptedDeltas_ToolTipText {
            get {
                return ResourceManager.GetString("IaDeltas_ShowAcceptedDeltas_ToolTipText", resourceCulture);
            }
        }

        internal static string IaDeltas_ShowAllTimeDeltas_Text {
            get {
                return ResourceManager.GetString("IaDeltas_ShowAllTimeDeltas_Text", resourceCulture);
            }
        }

        internal static string IaDeltas_ShowAllTimeDeltas_ToolTipText {
            get {
                return ResourceManager.GetString("IaDeltas_ShowAllTimeDeltas_ToolTipText", resourceCulture);
            }
        }

        internal static string IaDeltas_ShowAllTimeDeltasSinceReset_Text {
            get {
                return ResourceManager.GetString("IaDeltas_ShowAllTimeDeltasSinceReset_Text", resourceCulture);
            }
        }

        internal static string IaDeltas_ShowAllTimeDeltasSinceReset_ToolTipText {
            get {
                return ResourceManager.GetString("IaDeltas_ShowAllTimeDeltasSinceReset_ToolTipText", resourceCulture);
            }
        }

        internal static string IaDeltas_ShowCumVolumeAbsorption_Text {
            get {
                return ResourceManager.GetString("IaDeltas_ShowCumVolumeAbsorption_Text", resourceCulture);
            }
        }

        internal static string IaDeltas_ShowCumVolumeAbsorption_ToolTipText {
            get {
                return ResourceManager.GetString("IaDeltas_ShowCumVolumeAbsorption_ToolTipText", resourceCulture);
            }
        }

        internal static string IaDeltas_ShowSelectedDeltaAbsorption_Text {
            get {
                return ResourceManager.GetString("IaDeltas_ShowSelectedDeltaAbsorption_Text", resourceCulture);
            }
        }

        internal static string IaDeltas_ShowSelectedDeltaAbsorption_ToolTipText {
            get {
                return ResourceManager.GetString("IaDeltas_ShowSelectedDeltaAbsorption_ToolTipText", resourceCulture);
            }
        }

        internal static string IaDeltas_ShowSelectedDeltas_Text {
            get {
                return ResourceManager.GetString("IaDeltas_ShowSelectedDeltas_Text", resourceCulture);
            }
        }

        internal static string IaDeltas_ShowSelectedDeltas_ToolTipText {
            get {
                return ResourceManager.GetString("IaDeltas_ShowSelectedDeltas_ToolTipText", resourceCulture);
            }
        }

        internal static string IaDeltas_ShowStrictDeltas_Text {
            get {
                return ResourceManager.GetString("IaDeltas_ShowStrictDeltas_Text", resourceCulture);
            }
        }

        internal static string IaDeltas_ShowStrictDeltas_ToolTipText {
            get {
                return ResourceManager.GetString("IaDeltas_ShowStrictDeltas_ToolTipText", resourceCulture);
            }
        }

        internal static System.Drawing.Icon Icon_Adfavicon {
            get {
                object obj = ResourceManager.GetObject("Icon_Adfavicon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon Icon_AdSettings {
            get {
                object obj = ResourceManager.GetObject("Icon_AdSettings", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_Adfavicon_16 {
            get {
                object obj = ResourceManager.GetObject("Image_Adfavicon_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_AlertsPopUp_2 {
            get {
                object obj = ResourceManager.GetObject("Image_AlertsPopUp_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_BarsPopUp_3 {
            get {
                object obj = ResourceManager.GetObject("Image_BarsPopUp_3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_BarsPopUp_3_Tab {
            get {
                object obj = ResourceManager.GetObject("Image_BarsPopUp_3_Tab", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_CheckMark {
            get {
                object obj = ResourceManager.GetObject("Image_CheckMark", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_Edit_Clear {
            get {
                object obj = ResourceManager.GetObject("Image_Edit_Clear", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_HorizontalUpPopup {
            get {
                object obj = ResourceManager.GetObject("Image_HorizontalUpPopup", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_IaReset {
            get {
                object obj = ResourceManager.GetObject("Image_IaReset", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_IaResetDown {
            get {
                object obj = ResourceManager.GetObject("Image_IaResetDown", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_IaResetUp {
            get {
                object obj = ResourceManager.GetObject("Image_IaResetUp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_Level_II_PopUp_3 {
            get {
                object obj = ResourceManager.GetObject("Image_Level_II_PopUp_3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_MarkersPopUp_2 {
            get {
                object obj = ResourceManager.GetObject("Image_MarkersPopUp_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_MouseHelp {
            get {
                object obj = ResourceManager.GetObject("Image_MouseHelp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_OneClickChartTrading_16 {
            get {
                object obj = ResourceManager.GetObject("Image_OneClickChartTrading_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_OneClickChartTrading_Highlighted_16 {
            get {
                object obj = ResourceManager.GetObject("Image_OneClickChartTrading_Highlighted_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_PriceZonesPopUp {
            get {
                object obj = ResourceManager.GetObject("Image_PriceZonesPopUp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_QuickHideLeft {
            get {
                object obj = ResourceManager.GetObject("Image_QuickHideLeft", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_QuickHideRight {
            get {
                object obj = ResourceManager.GetObject("Image_QuickHideRight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_SessionProfilesPopUp_3 {
            get {
                object obj = ResourceManager.GetObject("Image_SessionProfilesPopUp_3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_SessionProfilesPopUp_3_AS {
            get {
                object obj = ResourceManager.GetObject("Image_SessionProfilesPopUp_3_AS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_SessionProfilesPopUp_3_Tab {
            get {
                object obj = ResourceManager.GetObject("Image_SessionProfilesPopUp_3_Tab", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_SessionProfilesPopUp_3_Tab_AS {
            get {
                object obj = ResourceManager.GetObject("Image_SessionProfilesPopUp_3_Tab_AS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_SquareDeltaPopup {
            get {
                object obj = ResourceManager.GetObject("Image_SquareDeltaPopup", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_SquareProfile {
            get {
                object obj = ResourceManager.GetObject("Image_SquareProfile", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_SquarePushPin_White {
            get {
                object obj = ResourceManager.GetObject("Image_SquarePushPin_White", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_SquarePushPin_WithT_White {
            get {
                object obj = ResourceManager.GetObject("Image_SquarePushPin_WithT_White", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Image_SquareRewind {
            get {
                object obj = ResourceManager.GetObject("Image_SquareRewind", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string LevelII_ContextMenu_InsideTouchesText {
            get {
                return ResourceManager.GetString("LevelII_ContextMenu_InsideTouchesText", resourceCulture);
            }
        }

        internal static string LevelII_ContextMenu_Text {
            get {
                return ResourceManager.GetString("LevelII_ContextMenu_Text", resourceCulture);
            }
        }

        internal static string LevelII_DisplayModeAllTimeHighs_Text {
            get {
                return ResourceManager.GetString("LevelII_DisplayModeAllTimeHighs_Text", resourceCulture);
            }
        }

        internal static string LevelII_DisplayModeAllTimeHighs_ToolTipText {
            get {
                return ResourceManager.GetString("LevelII_DisplayModeAllTimeHighs_ToolTipText", resourceCulture);
            }
        }

        internal static string LevelII_DisplayModeLeftBehindAskBidDepth_Text {
            get {
                return ResourceManager.GetString("LevelII_DisplayModeLeftBehindAskBidDepth_Text", resourceCulture);
            }
        }

        internal static string LevelII_DisplayModeLeftBehindAskBidDepth_ToolTipText {
            get {
                return ResourceManager.GetString("LevelII_DisplayModeLeftBehindAskBidDepth_ToolTipText", resourceCulture);
            }
        }

        internal static string LevelII_DisplayModeNormal_Text {
            get {
                return ResourceManager.GetString("LevelII_DisplayModeNormal_Text", resourceCulture);
            }
        }

        internal static string LevelII_DisplayModeNormal_ToolTipText {
            get {
                return ResourceManager.GetString("LevelII_DisplayModeNormal_ToolTipText", resourceCulture);
            }
        }

        internal static string LevelII_ResetAskBidData_Text {
            get {
                return ResourceManager.GetString("LevelII_ResetAskBidData_Text", resourceCulture);
            }
        }

        internal static string LevelII_ResetAskBidData_ToolTipText {
            get {
                return ResourceManager.GetString("LevelII_ResetAskBidData_ToolTipText", resourceCulture);
            }
        }

        internal static string LevelII_ResetMaxTouches_Text {
            get {
                return ResourceManager.GetString("LevelII_ResetMaxTouches_Text", resourceCulture);
            }
        }

        internal static string LevelII_ResetMaxTouches_ToolTipText {
            get {
                return ResourceManager.GetString("LevelII_ResetMaxTouches_ToolTipText", resourceCulture);
            }
        }

        internal static string LevelII_ScaleLooksTouches_Text {
            get {
                return ResourceManager.GetString("LevelII_ScaleLooksTouches_Text", resourceCulture);
            }
        }

        internal static string LevelII_ScaleLooksTouches_ToolTipText {
            get {
                return ResourceManager.GetString("LevelII_ScaleLooksTouches_ToolTipText", resourceCulture);
            }
        }

        internal static string LevelII_ScaleTouches_Text {
            get {
                return ResourceManager.GetString("LevelII_ScaleTouches_Text", resourceCulture);
            }
        }

        internal static string LevelII_ScaleTouches_ToolTipText {
            get {
                return ResourceManager.GetString("LevelII_ScaleTouches_ToolTipText", resourceCulture);
            }
        }

        internal static string LevelII_ShowMaxVolumeTouches_Text {
            get {
                return ResourceManager.GetString("LevelII_ShowMaxVolumeTouches_Text", resourceCulture);
            }
        }

        internal static string LevelII_ShowMaxVolumeTouches_ToolTipText {
            get {
                return ResourceManager.GetString("LevelII_ShowMaxVolumeTouches_ToolTipText", resourceCulture);
            }
        }

        internal static string LevelIIInsideTouches_AskBidFirstAcceptedDepth_Text {
            get {
                return ResourceManager.GetString("LevelIIInsideTouches_AskBidFirstAcceptedDepth_Text", resourceCulture);
            }
        }

        internal static string LevelIIInsideTouches_AskBidFirstAcceptedDepth_ToolTipText {
            get {
                return ResourceManager.GetString("LevelIIInsideTouches_AskBidFirstAcceptedDepth_ToolTipText", resourceCulture);
            }
        }

        internal static string LevelIIInsideTouches_AskBidInitialDepth_Text {
            get {
                return ResourceManager.GetString("LevelIIInsideTouches_AskBidInitialDepth_Text", resourceCulture);
            }
        }

        internal static string LevelIIInsideTouches_AskBidInitialDepth_ToolTipText {
            get {
                return ResourceManager.GetString("LevelIIInsideTouches_AskBidInitialDepth_ToolTipText", resourceCulture);
            }
        }

        internal static string LevelIIInsideTouches_HideInsideTouches_Text {
            get {
                return ResourceManager.GetString("LevelIIInsideTouches_HideInsideTouches_Text", resourceCulture);
            }
        }

        internal static string LevelIIInsideTouches_HideInsideTouches_ToolTipText {
            get {
                return ResourceManager.GetString("LevelIIInsideTouches_HideInsideTouches_ToolTipText", resourceCulture);
            }
        }

        internal static string LevelIIInsideTouches_LeftBehindAskBidDepth_Text {
            get {
                return ResourceManager.GetString("LevelIIInsideTouches_LeftBehindAskBidDepth_Text", resourceCulture);
            }
        }

        internal static string LevelIIInsideTouches_LeftBehindAskBidDepth_ToolTipText {
            get {
                return ResourceManager.GetString("LevelIIInsideTouches_LeftBehindAskBidDepth_ToolTipText", resourceCulture);
            }
        }

        internal static string LevelIIInsideTouches_MaxSinceLiftLower_Text {
            get {
                return ResourceManager.GetString("LevelIIInsideTouches_MaxSinceLiftLower_Text", resourceCulture);
            }
        }

        internal static string LevelIIInsideTouches_MaxSinceLiftLower_ToolTipText {
            get {
                return ResourceManager.GetString("LevelIIInsideTouches_MaxSinceLiftLower_ToolTipText", resourceCulture);
            }
        }

        internal static string MarketData_Bid_Text {
            get {
                return ResourceManager.GetString("MarketData_Bid_Text", resourceCulture);
            }
        }

        internal static string MarketData_Bids_Text {
            get {
                return ResourceManager.GetString("MarketData_Bids_Text", resourceCulture);
            }
        }

        internal static string MarketData_Offer_Text {
            get {
                return ResourceManager.GetString("MarketData_Offer_Text", resourceCulture);
            }
        }

        internal static string MarketData_Offers_Text {
            get {
                return ResourceManager.GetString("MarketData_Offers_Text", resourceCulture);
            }
        }

        internal static string NinjaTrader_RestoreAutoScale_Text {
            get {
                return ResourceManager.GetString("NinjaTrader_RestoreAutoScale_Text", resourceCulture);
            }
        }

        internal static string NinjaTrader_RestoreAutoScale_ToolTipText {
            get {
                return ResourceManager.GetString("NinjaTrader_RestoreAutoScale_ToolTipText", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_Disclaimer_Caption {
            get {
                return ResourceManager.GetString("OneClickChartTrading_Disclaimer_Caption", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_Disclaimer_EnableButton_Text {
            get {
                return ResourceManager.GetString("OneClickChartTrading_Disclaimer_EnableButton_Text", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_Disclaimer_HelpButton_Text {
            get {
                return ResourceManager.GetString("OneClickChartTrading_Disclaimer_HelpButton_Text", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_Disclaimer_Text {
            get {
                return ResourceManager.GetString("OneClickChartTrading_Disclaimer_Text", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_EnabledStatus_ChartTraderNotEnabled {
            get {
                return ResourceManager.GetString("OneClickChartTrading_EnabledStatus_ChartTraderNotEnabled", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_EnabledStatus_ChartTraderNotSupported {
            get {
                return ResourceManager.GetString("OneClickChartTrading_EnabledStatus_ChartTraderNotSupported", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_EnabledStatus_Dialog_Caption {
            get {
                return ResourceManager.GetString("OneClickChartTrading_EnabledStatus_Dialog_Caption", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_EnabledStatus_Enabled {
            get {
                return ResourceManager.GetString("OneClickChartTrading_EnabledStatus_Enabled", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_EnabledStatus_IaNotVisible {
            get {
                return ResourceManager.GetString("OneClickChartTrading_EnabledStatus_IaNotVisible", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_EnabledStatus_NotRealTime {
            get {
                return ResourceManager.GetString("OneClickChartTrading_EnabledStatus_NotRealTime", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_EnabledStatus_UiNotAlive {
            get {
                return ResourceManager.GetString("OneClickChartTrading_EnabledStatus_UiNotAlive", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_IsUserOneClickChartTradingEnabled_Text {
            get {
                return ResourceManager.GetString("OneClickChartTrading_IsUserOneClickChartTradingEnabled_Text", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_IsUserOneClickChartTradingEnabled_ToolTipText {
            get {
                return ResourceManager.GetString("OneClickChartTrading_IsUserOneClickChartTradingEnabled_ToolTipText", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_OneClickChartTradingMenu_Text {
            get {
                return ResourceManager.GetString("OneClickChartTrading_OneClickChartTradingMenu_Text", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_OneClickChartTradingMenu_ToolTipText {
            get {
                return ResourceManager.GetString("OneClickChartTrading_OneClickChartTradingMenu_ToolTipText", resourceCulture);
            }
        }

        internal static string OneClickChartTrading_Settings_Text {
            get {
                return ResourceManager.GetString("OneClickChartTrading_Settings_Text", resourceCulture);
            }
        }

        internal static string OneClickChartTradingSettingsForm_Invalid_Caption {
            get {
                return ResourceManager.GetString("OneClickChartTradingSettingsForm_Invalid_Caption", resourceCulture);
            }
        }

        internal static string OneClickChartTradingSettingsForm_Invalid_Conflict {
            get {
                return ResourceManager.GetString("OneClickChartTradingSettingsForm_Invalid_Conflict", resourceCulture);
            }
        }

        internal static string OneClickChartTradingSettingsForm_Invalid_NoModifiers {
            get {
                return ResourceManager.GetString("OneClickChartTradingSettingsForm_Invalid_NoModifiers", resourceCulture);
            }
        }

        internal static string Ordinal_Eight {
            get {
                return ResourceManager.GetString("Ordinal_Eight", resourceCulture);
            }
        }

        internal static string Ordinal_Five {
            get {
                return ResourceManager.GetString("Ordinal_Five", resourceCulture);
            }
        }

        internal static string Ordinal_Four {
            get {
                return ResourceManager.GetString("Ordinal_Four", resourceCulture);
            }
        }

        internal static string Ordinal_Nine {
            get {
                return ResourceManager.GetString("Ordinal_Nine", resourceCulture);
            }
        }

        internal static string Ordinal_One {
            get {
                return ResourceManager.GetString("Ordinal_One", resourceCulture);
            }
        }

        internal static string Ordinal_Seven {
            get {
                return ResourceManager.GetString("Ordinal_Seven", resourceCulture);
            }
        }

        internal static string Ordinal_Six {
            get {
                return ResourceManager.GetString("Ordinal_Six", resourceCulture);
            }
        }

        internal static string Ordinal_Three {
            get {
                return ResourceManager.GetString("Ordinal_Three", resourceCulture);
            }
        }

        internal static string Ordinal_Two {
            get {
                return ResourceManager.GetString("Ordinal_Two", resourceCulture);
            }
        }

        internal static string Ordinal_Zero {
            get {
                return ResourceManager.GetString("Ordinal_Zero", resourceCulture);
            }
        }

        internal static string PriceMarkers_ChooseAutoMarkers_Text {
            get {
                return ResourceManager.GetString("PriceMarkers_ChooseAutoMarkers_Text", resourceCulture);
            }
        }

        internal static string PriceMarkers_ContextMenu_ShiftClickTipText {
            get {
                return ResourceManager.GetString("PriceMarkers_ContextMenu_ShiftClickTipText", resourceCulture);
            }
        }

        internal static string PriceMarkers_ContextMenu_Text {
            get {
                return ResourceManager.GetString("PriceMarkers_ContextMenu_Text", resourceCulture);
            }
        }

        internal static string PriceMarkers_DeleteAllMarkers_Text {
            get {
                return ResourceManager.GetString("PriceMarkers_DeleteAllMarkers_Text", resourceCulture);
            }
        }

        internal static string PriceMarkers_DeleteAllMarkers_ToolTipText {
            get {
                return ResourceManager.GetString("PriceMarkers_DeleteAllMarkers_ToolTipText", resourceCulture);
            }
        }

        internal static string PriceMarkers_DeleteAllMarkers_WarningDialog_Caption {
            get {
                return ResourceManager.GetString("PriceMarkers_DeleteAllMarkers_WarningDialog_Caption", resourceCulture);
            }
        }

        internal static string PriceMarkers_DeleteAllMarkers_WarningDialog_Text {
            get {
                return ResourceManager.GetString("PriceMarkers_DeleteAllMarkers_WarningDialog_Text", resourceCulture);
            }
        }

        internal static string PriceMarkers_DeleteAllStaleAutoMarkers_Text {
            get {
                return ResourceManager.GetString("PriceMarkers_DeleteAllStaleAutoMarkers_Text", resourceCulture);
            }
        }

        internal static string PriceMarkers_DeleteAllStaleAutoMarkers_ToolTipText {
            get {
                return ResourceManager.GetString("PriceMarkers_DeleteAllStaleAutoMarkers_ToolTipText", resourceCulture);
            }
        }

        internal static string PriceMarkers_DeleteAllStaleAutoMarkers_WarningDialog_Caption {
            get {
                return ResourceManager.GetString("PriceMarkers_DeleteAllStaleAutoMarkers_WarningDialog_Caption", resourceCulture);
            }
        }

        internal static string PriceMarkers_DeleteAllStaleAutoMarkers_WarningDialog_Text {
            get {
                return ResourceManager.GetString("PriceMarkers_DeleteAllStaleAutoMarkers_WarningDialog_Text", resourceCulture);
            }
        }

        internal static string PriceMarkers_EditMarker_Text {
            get {
                return ResourceManager.GetString("PriceMarkers_EditMarker_Text", resourceCulture);
            }
        }

        internal static string PriceMarkers_ShowChartText_Text {
            get {
                return ResourceManager.GetString("PriceMarkers_ShowChartText_Text", resourceCulture);
            }
        }

        internal static string PriceMarkers_ShowCurrentSessionOhlMarkers_Text {
            get {
                return ResourceManager.GetString("PriceMarkers_ShowCurrentSessionOhlMarkers_Text", resourceCulture);
            }
        }

        internal static string PriceMarkers_ShowCurrentSessionVaMarkers_Text {
            get {
                return ResourceManager.GetString("PriceMarkers_ShowCurrentSessionVaMarkers_Text", resourceCulture);
            }
        }

        internal static string PriceMarkers_UserMarker_Text {
            get {
                return ResourceManager.GetString("PriceMarkers_UserMarker_Text", resourceCulture);
            }
        }

        internal static string PriceMarkers_UserMarker_ToolTipText {
            get {
                return ResourceManager.GetString("PriceMarkers_UserMarker_ToolTipText", resourceCulture);
            }
        }

        internal static string PriceZones_Header_Text {
            get {
                return ResourceManager.GetString("PriceZones_Header_Text", resourceCulture);
            }
        }

        internal static string ProfileDisplay_Centered_Text {
            get {
                return ResourceManager.GetString("ProfileDisplay_Centered_Text", resourceCulture);
            }
        }

        internal static string ProfileDisplay_Centered_ToolTipText {
            get {
                return ResourceManager.GetString("ProfileDisplay_Centered_ToolTipText", resourceCulture);
            }
        }

        internal static string ProfileDisplay_HighVolumeOnTips_Text {
            get {
                return ResourceManager.GetString("ProfileDisplay_HighVolumeOnTips_Text", resourceCulture);
            }
        }

        internal static string ProfileDisplay_HighVolumeOnTips_ToolTipText {
            get {
                return ResourceManager.GetString("ProfileDisplay_HighVolumeOnTips_ToolTipText", resourceCulture);
            }
        }

        internal static string ProfileDisplay_Normal_Text {
            get {
                return ResourceManager.GetString("ProfileDisplay_Normal_Text", resourceCulture);
            }
        }

        internal static string ProfileDisplay_Normal_ToolTipText {
            get {
                return ResourceManager.GetString("ProfileDisplay_Normal_ToolTipText", resourceCulture);
            }
        }

        internal static string SavedViews_Category_Name {
            get {
                return ResourceManager.GetString("SavedViews_Category_Name", resourceCulture);
            }
        }

        internal static string SessionProfiles_AutoScaleAll_Text {
            get {
                return ResourceManager.GetString("SessionProfiles_AutoScaleAll_Text", resourceCulture);
            }
        }

        internal static string SessionProfiles_AutoScaleCurrent_Text {
            get {
                return ResourceManager.GetString("SessionProfiles_AutoScaleCurrent_Text", resourceCulture);
            }
        }

        internal static string SessionProfiles_ContextMenu_PanelDisplay_Text {
            get {
                return ResourceManager.GetString("SessionProfiles_ContextMenu_PanelDisplay_Text", resourceCulture);
            }
        }

        internal static string SessionProfiles_ContextMenu_PanelDisplayTip_Text {
            get {
                return ResourceManager.GetString("SessionProfiles_ContextMenu_PanelDisplayTip_Text", resourceCulture);
            }
        }

        internal static string SessionProfiles_ContextMenu_ProfileSelection_Text {
            get {
                return ResourceManager.GetString("SessionProfiles_ContextMenu_ProfileSelection_Text", resourceCulture);
            }
        }

        internal static string SessionProfiles_ContextMenu_Text {
            get {
                return ResourceManager.GetString("SessionProfiles_ContextMenu_Text", resourceCulture);
            }
        }

        internal static string SessionProfiles_Hide_Text {
            get {
                return ResourceManager.GetString("SessionProfiles_Hide_Text", resourceCulture);
            }
        }

        internal static string SessionProfiles_PriorSessionsDialog_Caption {
            get {
                return ResourceManager.GetString("SessionProfiles_PriorSessionsDialog_Caption", resourceCulture);
            }
        }

        internal static string SessionProfiles_PriorSessionsDialog_GroupLabel {
            get {
                return ResourceManager.GetString("SessionProfiles_PriorSessionsDialog_GroupLabel", resourceCulture);
            }
        }

        internal static string SessionProfiles_PriorSessionsDialog_LabelText {
            get {
                return ResourceManager.GetString("SessionProfiles_PriorSessionsDialog_LabelText", resourceCulture);
            }
        }

        internal static string SessionProfiles_PriorSessionsDialog_Menu_Text {
            get {
                return ResourceManager.GetString("SessionProfiles_PriorSessionsDialog_Menu_Text", resourceCulture);
            }
        }

        internal static string SessionProfiles_ScaleProfilesTogether_Text {
            get {
                return ResourceManager.GetString("SessionProfiles_ScaleProfilesTogether_Text", resourceCulture);
            }
        }

        internal static string SessionProfiles_ScaleProfilesTogether_ToolTipText {
            get {
                return ResourceManager.GetString("SessionProfiles_ScaleProfilesTogether_ToolTipText", resourceCulture);
            }
        }

        internal static string SessionProfiles_ShowCurrentAndOverlay_Text {
            get {
                return ResourceManager.GetString("SessionProfiles_ShowCurrentAndOverlay_Text", resourceCulture);
            }
        }

        internal static string SessionProfiles_ShowCurrentAndOverlay_ToolTipText {
            get {
                return ResourceManager.GetString("SessionProfiles_ShowCurrentAndOverlay_ToolTipText", resourceCulture);
            }
        }

        internal static string SessionProfiles_ShowCurrentAndPriorSessions_Text {
            get {
                return ResourceManager.GetString("SessionProfiles_ShowCurrentAndPriorSessions_Text", resourceCulture);
            }
        }

        internal static string SessionProfiles_ShowCurrentAndPriorSessions_ToolTipText {
            get {
                return ResourceManager.GetString("SessionProfiles_ShowCurrentAndPriorSessions_ToolTipText", resourceCulture);
            }
        }

        internal static string SessionProfiles_ShowCurrentSession_Text {
            get {
                return ResourceManager.GetString("SessionProfiles_ShowCurrentSession_Text", resourceCulture);
            }
        }

        internal static string SessionProfiles_ShowTextOnCurrentSessionOnly_Text {
            get {
                return ResourceManager.GetString("SessionProfiles_ShowTextOnCurrentSessionOnly_Text", resourceCulture);
            }
        }

        internal static string SessionProfiles_Tip_AddPriceLevel {
            get {
                return ResourceManager.GetString("SessionProfiles_Tip_AddPriceLevel", resourceCulture);
            }
        }

        internal static string SessionProfiles_Tip_PriorSessionsCount {
            get {
                return ResourceManager.GetString("SessionProfiles_Tip_PriorSessionsCount", resourceCulture);
            }
        }

        internal static string SessionProfiles_ToggleDisplayStyle_Text {
            get {
                return ResourceManager.GetString("SessionProfiles_ToggleDisplayStyle_Text", resourceCulture);
            }
        }

        internal static string SessionProfiles_ToggleDisplayStyle_ToolTipText {
            get {
                return ResourceManager.GetString("SessionProfiles_ToggleDisplayStyle_ToolTipText", resourceCulture);
            }
        }

        internal static string Settings_ApvsSettings_Text {
            get {
                return ResourceManager.GetString("Settings_ApvsSettings_Text", resourceCulture);
            }
        }

        internal static string Settings_ApvsSettings_ToolTipText {
            get {
                return ResourceManager.GetString("Settings_ApvsSettings_ToolTipText", resourceCulture);
            }
        }

        internal static string Settings_AvSettings_Text {
            get {
                return ResourceManager.GetString("Settings_AvSettings_Text", resourceCulture);
            }
        }

        internal static string Settings_AvSettings_ToolTipText {
            get {
                return ResourceManager.GetString("Settings_AvSettings_ToolTipText", resourceCulture);
            }
        }

        internal static string Settings_ChartScaleSettings_Text {
            get {
                return ResourceManager.GetString("Settings_ChartScaleSettings_Text", resourceCulture);
            }
        }

        internal static string Settings_ChartScaleSettings_ToolTipText {
            get {
                return ResourceManager.GetString("Settings_ChartScaleSettings_ToolTipText", resourceCulture);
            }
        }

        internal static string Settings_ColorPaletteSettings_Text {
            get {
                return ResourceManager.GetString("Settings_ColorPaletteSettings_Text", resourceCulture);
            }
        }

        internal static string Settings_ShowMarkupAndAlertStrategiesSettings_Text {
            get {
                return ResourceManager.GetString("Settings_ShowMarkupAndAlertStrategiesSettings_Text", resourceCulture);
            }
        }

        internal static string Settings_ShowMarkupAndAlertStrategiesSettings_ToolTipText {
            get {
                return ResourceManager.GetString("Settings_ShowMarkupAndAlertStrategiesSettings_ToolTipText", resourceCulture);
            }
        }

        internal static string Settings_ShowShortcutKeysSettings_Text {
            get {
                return ResourceManager.GetString("Settings_ShowShortcutKeysSettings_Text", resourceCulture);
            }
        }

        internal static string Settings_ShowShortcutKeysSettings_ToolTipText {
            get {
                return ResourceManager.GetString("Settings_ShowShortcutKeysSettings_ToolTipText", resourceCulture);
            }
        }

        internal static string ShortcutKeysManager_ErrorLoadingGlobalKeys_Dialog_Caption {
            get {
                return ResourceManager.GetString("ShortcutKeysManager_ErrorLoadingGlobalKeys_Dialog_Caption", resourceCulture);
            }
        }

        internal static string ShortcutKeysManager_ErrorLoadingGlobalKeys_Dialog_Message {
            get {
                return ResourceManager.GetString("ShortcutKeysManager_ErrorLoadingGlobalKeys_Dialog_Message", resourceCulture);
            }
        }

        internal static string Strategies_AdVolumeLevels_MarkCurrentSessionOnly_Text {
            get {
                return ResourceManager.GetString("Strategies_AdVolumeLevels_MarkCurrentSessionOnly_Text", resourceCulture);
            }
        }

        internal static string Strategies_AdVolumeLevels_Menu_Text {
            get {
                return ResourceManager.GetString("Strategies_AdVolumeLevels_Menu_Text", resourceCulture);
            }
        }

        internal static string Strategies_BarsHeatThreshold_Text {
            get {
                return ResourceManager.GetString("Strategies_BarsHeatThreshold_Text", resourceCulture);
            }
        }

        internal static string Strategies_BarsHeatThresholdHigh_Text {
            get {
                return ResourceManager.GetString("Strategies_BarsHeatThresholdHigh_Text", resourceCulture);
            }
        }

        internal static string Strategies_BarsHeatThresholdLow_Text {
            get {
                return ResourceManager.GetString("Strategies_BarsHeatThresholdLow_Text", resourceCulture);
            }
        }

        internal static string Strategies_BarsHeatThresholdMedium_Text {
            get {
                return ResourceManager.GetString("Strategies_BarsHeatThresholdMedium_Text", resourceCulture);
            }
        }

        internal static string Strategies_BarsHeatThresholdVeryHigh_Text {
            get {
                return ResourceManager.GetString("Strategies_BarsHeatThresholdVeryHigh_Text", resourceCulture);
            }
        }

        internal static string Strategies_BarsHeatThresholdVeryLow_Text {
            get {
                return ResourceManager.GetString("Strategies_BarsHeatThresholdVeryLow_Text", resourceCulture);
            }
        }

        internal static string Strategies_LargeTradeVolumeLevels_IsEnabled_Text {
            get {
                return ResourceManager.GetString("Strategies_LargeTradeVolumeLevels_IsEnabled_Text", resourceCulture);
            }
        }

        internal static string Strategies_MvpVolumeLevels_IsEnabled_Text {
            get {
                return ResourceManager.GetString("Strategies_MvpVolumeLevels_IsEnabled_Text", resourceCulture);
            }
        }

        internal static string Strategies_MvpVolumeLevels_ThresholdPercent_Text {
            get {
                return ResourceManager.GetString("Strategies_MvpVolumeLevels_ThresholdPercent_Text", resourceCulture);
            }
        }

        internal static string TickTypeBuySellFormatter_Buy {
            get {
                return ResourceManager.GetString("TickTypeBuySellFormatter_Buy", resourceCulture);
            }
        }

        internal static string TickTypeBuySellFormatter_Neutral {
            get {
                return ResourceManager.GetString("TickTypeBuySellFormatter_Neutral", resourceCulture);
            }
        }

        internal static string TickTypeBuySellFormatter_Sell {
            get {
                return ResourceManager.GetString("TickTypeBuySellFormatter_Sell", resourceCulture);
            }
        }

        internal static string TickTypeBuySellFormatter_Total {
            get {
                return ResourceManager.GetString("TickTypeBuySellFormatter_Total", resourceCulture);
            }
        }

        internal static string Tip_AltClick_Text {
            get {
                return ResourceManager.GetString("Tip_AltClick_Text", resourceCulture);
            }
        }

        internal static string Tip_AltClick_ToolTipText {
            get {
                return ResourceManager.GetString("Tip_AltClick_ToolTipText", resourceCulture);
            }
        }

        internal static string Tip_ControlClick_Text {
            get {
                return ResourceManager.GetString("Tip_ControlClick_Text", resourceCulture);
            }
        }

        internal static string Tip_ControlClick_ToolTipText {
            get {
                return ResourceManager.GetString("Tip_ControlClick_ToolTipText", resourceCulture);
            }
        }

        internal static string Tip_ControlMouseWheel_Text {
            get {
                return ResourceManager.GetString("Tip_ControlMouseWheel_Text", resourceCulture);
            }
        }

        internal static string Tip_ControlMouseWheel_ToolTipText {
            get {
                return ResourceManager.GetString("Tip_ControlMouseWheel_ToolTipText", resourceCulture);
            }
        }

        internal static string Tip_ControlShiftMouseWheel_Text {
            get {
                return ResourceManager.GetString("Tip_ControlShiftMouseWheel_Text", resourceCulture);
            }
        }

        internal static string Tip_ControlShiftMouseWheel_ToolTipText {
            get {
                return ResourceManager.GetString("Tip_ControlShiftMouseWheel_ToolTipText", resourceCulture);
            }
        }

        internal static string Tip_ShiftClick_Alerts_ToolTipText {
            get {
                return ResourceManager.GetString("Tip_ShiftClick_Alerts_ToolTipText", resourceCulture);
            }
        }

        internal static string Tip_ShiftClick_BarsProfiles_ToolTipText {
            get {
                return ResourceManager.GetString("Tip_ShiftClick_BarsProfiles_ToolTipText", resourceCulture);
            }
        }

        internal static string Tip_ShiftClick_Markers_ToolTipText {
            get {
                return ResourceManager.GetString("Tip_ShiftClick_Markers_ToolTipText", resourceCulture);
            }
        }

        internal static string Tip_ShiftClick_Text {
            get {
                return ResourceManager.GetString("Tip_ShiftClick_Text", resourceCulture);
            }
        }

        internal static string Tip_ShiftMouseWheel_Text {
            get {
                return ResourceManager.GetString("Tip_ShiftMouseWheel_Text", resourceCulture);
            }
        }

        internal static string Tip_ShiftMouseWheel_ToolTipText {
            get {
                return ResourceManager.GetString("Tip_ShiftMouseWheel_ToolTipText", resourceCulture);
            }
        }

        internal static string Tips_Text {
            get {
                return ResourceManager.GetString("Tips_Text", resourceCulture);
            }
        }

        internal static string TransitionZones_BreakWhenCrossed_Text {
            get {
                return ResourceManager.GetString("TransitionZones_BreakWhenCrossed_Text", resourceCulture);
            }
        }

        internal static string TransitionZones_BreakWhenCrossed_ToolTipText {
            get {
                return ResourceManager.GetString("TransitionZones_BreakWhenCrossed_ToolTipText", resourceCulture);
            }
        }

        internal static string TransitionZones_Menu_Text {
            get {
                return ResourceManager.GetString("TransitionZones_Menu_Text", resourceCulture);
            }
        }

        internal static string TransitionZones_RetainCandidateZone_Text {
            get {
                return ResourceManager.GetString("TransitionZones_RetainCandidateZone_Text", resourceCulture);
            }
        }

        internal static string TransitionZones_RetainCandidateZone_ToolTipText {
            get {
                return ResourceManager.GetString("TransitionZones_RetainCandidateZone_ToolTipText", resourceCulture);
            }
        }

        internal static string TransitionZones_ShowCandidateZone_ErrorDialog_Caption {
            get {
                return ResourceManager.GetString("TransitionZones_ShowCandidateZone_ErrorDialog_Caption", resourceCulture);
            }
        }

        internal static string TransitionZones_ShowCandidateZone_ErrorDialog_Message {
            get {
                return ResourceManager.GetString("TransitionZones_ShowCandidateZone_ErrorDialog_Message", resourceCulture);
            }
        }

        internal static string TransitionZones_ShowCandidateZone_Text {
            get {
                return ResourceManager.GetString("TransitionZones_ShowCandidateZone_Text", resourceCulture);
            }
        }

        internal static string TransitionZones_ShowCandidateZone_ToolTipText {
            get {
                return ResourceManager.GetString("TransitionZones_ShowCandidateZone_ToolTipText", resourceCulture);
            }
        }

        internal static string TransitionZones_ShowPriorTransitionZones_Text {
            get {
                return ResourceManager.GetString("TransitionZones_ShowPriorTransitionZones_Text", resourceCulture);
            }
        }

        internal static string TransitionZones_ShowTransitionZones_Text {
            get {
                return ResourceManager.GetString("TransitionZones_ShowTransitionZones_Text", resourceCulture);
            }
        }

        internal static string TrueAuctionHistory_DisplayMenu_Text {
            get {
                return ResourceManager.GetString("TrueAuctionHistory_DisplayMenu_Text", resourceCulture);
            }
        }

        internal static string TrueAuctionHistory_Menu_Text {
            get {
                return ResourceManager.GetString("TrueAuctionHistory_Menu_Text", resourceCulture);
            }
        }

        internal static string TrueAuctionHistory_ShowComposite_Text {
            get {
                return ResourceManager.GetString("TrueAuctionHistory_ShowComposite_Text", resourceCulture);
            }
        }

        internal static string TrueAuctionHistory_ShowDeltaImbalances_Text {
            get {
                return ResourceManager.GetString("TrueAuctionHistory_ShowDeltaImbalances_Text", resourceCulture);
            }
        }

        internal static string TrueAuctionHistory_ShowTrueAuctionHistory_Text {
            get {
                return ResourceManager.GetString("TrueAuctionHistory_ShowTrueAuctionHistory_Text", resourceCulture);
            }
        }

        internal static string TrueAuctionHistory_ShowTrueAuctionHistory_ToolTipText {
            get {
                return ResourceManager.GetString("TrueAuctionHistory_ShowTrueAuctionHistory_ToolTipText", resourceCulture);
            }
        }

        internal static string TrueAuctionHistory_ShowUnsatisfiedDepth_Text {
            get {
                return ResourceManager.GetString("TrueAuctionHistory_ShowUnsatisfiedDepth_Text", resourceCulture);
            }
        }

        internal static string TrueAuctionHistory_ShowUpdateFrequency_Text {
            get {
                return ResourceManager.GetString("TrueAuctionHistory_ShowUpdateFrequency_Text", resourceCulture);
            }
        }

        internal static string TrueAuctionHistory_ThresholdMenu_Text {
            get {
                return ResourceManager.GetString("TrueAuctionHistory_ThresholdMenu_Text", resourceCulture);
            }
        }

        internal static string TrueAuctionHistory_ToggleTrueAuctionHistoryWhenNarrow_Text {
            get {
                return ResourceManager.GetString("TrueAuctionHistory_ToggleTrueAuctionHistoryWhenNarrow_Text", resourceCulture);
            }
        }

        internal static string TrueAuctionHistory_ToggleTrueAuctionHistoryWhenNarrow_ToolTipText {
            get {
                return ResourceManager.GetString("TrueAuctionHistory_ToggleTrueAuctionHistoryWhenNarrow_ToolTipText", resourceCulture);
            }
        }

        internal static string Url_OneClickChartTrading_Reference {
            get {
                return ResourceManager.GetString("Url_OneClickChartTrading_Reference", resourceCulture);
            }
        }

        internal static string Url_Reference_BackFill {
            get {
                return ResourceManager.GetString("Url_Reference_BackFill", resourceCulture);
            }
        }

        internal static string Url_Reference_OneClickChartTrading {
            get {
                return ResourceManager.GetString("Url_Reference_OneClickChartTrading", resourceCulture);
            }
        }

        internal static string Url_Reference_OneClickChartTrading_Action_Text {
            get {
                return ResourceManager.GetString("Url_Reference_OneClickChartTrading_Action_Text", resourceCulture);
            }
        }

        internal static string Url_Reference_OneClickChartTrading_Action_ToolTipText {
            get {
                return ResourceManager.GetString("Url_Reference_OneClickChartTrading_Action_ToolTipText", resourceCulture);
            }
        }

        internal static string Url_UserGuide {
            get {
                return ResourceManager.GetString("Url_UserGuide", resourceCulture);
            }
        }

        internal static string Url_UserGuide_Action_Text {
            get {
                return ResourceManager.GetString("Url_UserGuide_Action_Text", resourceCulture);
            }
        }

        internal static string Url_UserGuide_Action_ToolTipText {
            get {
                return ResourceManager.GetString("Url_UserGuide_Action_ToolTipText", resourceCulture);
            }
        }

        internal static string Views_Category_HeaderText {
            get {
                return ResourceManager.GetString("Views_Category_HeaderText", resourceCulture);
            }
        }

        internal static string Views_DefaultView_Name {
            get {
                return ResourceManager.GetString("Views_DefaultView_Name", resourceCulture);
            }
        }

        internal static string Views_DefaultView_ToolTipText {
            get {
                return ResourceManager.GetString("Views_DefaultView_ToolTipText", resourceCulture);
            }
        }

        internal static string Views_DeleteAllViews_Dialog_Caption {
            get {
                return ResourceManager.GetString("Views_DeleteAllViews_Dialog_Caption", resourceCulture);
            }
        }

        internal static string Views_DeleteAllViews_Dialog_Text {
            get {
                return ResourceManager.GetString("Views_DeleteAllViews_Dialog_Text", resourceCulture);
            }
        }

        internal static string Views_DeleteAllViews_Text {
            get {
                return ResourceManager.GetString("Views_DeleteAllViews_Text", resourceCulture);
            }
        }

        internal static string Views_DeleteView_Dialog_Caption {
            get {
                return ResourceManager.GetString("Views_DeleteView_Dialog_Caption", resourceCulture);
            }
        }

        internal static string Views_DeleteView_Dialog_LabelText {
            get {
                return ResourceManager.GetString("Views_DeleteView_Dialog_LabelText", resourceCulture);
            }
        }

        internal static string Views_DeleteView_Text {
            get {
                return ResourceManager.GetString("Views_DeleteView_Text", resourceCulture);
            }
        }

        internal static string Views_DeleteView_ToolTipText {
            get {
                return ResourceManager.GetString("Views_DeleteView_ToolTipText", resourceCulture);
            }
        }

        internal static string Views_DeleteView_WarningDialog_Caption {
            get {
                return ResourceManager.GetString("Views_DeleteView_WarningDialog_Caption", resourceCulture);
            }
        }

        internal static string Views_DeleteView_WarningDialog_Text {
            get {
                return ResourceManager.GetString("Views_DeleteView_WarningDialog_Text", resourceCulture);
            }
        }

        internal static string Views_SaveView_Text {
            get {
                return ResourceManager.GetString("Views_SaveView_Text", resourceCulture);
            }
        }

        internal static string Views_SaveView_ToolTipText {
            get {
                return ResourceManager.GetString("Views_SaveView_ToolTipText", resourceCulture);
            }
        }

        internal static string ViewsMenu_RecallViewLabel_Text {
            get {
                return ResourceManager.GetString("ViewsMenu_RecallViewLabel_Text", resourceCulture);
            }
        }

        internal static string ViewsMenu_SavedView_ToolTipText {
            get {
                return ResourceManager.GetString("ViewsMenu_SavedView_ToolTipText", resourceCulture);
            }
        }

        internal static string ViewsMenu_Text {
            get {
                return ResourceManager.GetString("ViewsMenu_Text", resourceCulture);
            }
        }

        internal static string VolumeDisplay_Absorption_Text {
            get {
                return ResourceManager.GetString("VolumeDisplay_Absorption_Text", resourceCulture);
            }
        }

        internal static string VolumeDisplay_Absorption_ToolTipText {
            get {
                return ResourceManager.GetString("VolumeDisplay_Absorption_ToolTipText", resourceCulture);
            }
        }

        internal static string VolumeDisplay_AbsorptionDelta_Text {
            get {
                return ResourceManager.GetString("VolumeDisplay_AbsorptionDelta_Text", resourceCulture);
            }
        }

        internal static string VolumeDisplay_AbsorptionDelta_ToolTipText {
            get {
                return ResourceManager.GetString("VolumeDisplay_AbsorptionDelta_ToolTipText", resourceCulture);
            }
        }

        internal static string VolumeDisplay_AverageTradeSize_Text {
            get {
                return ResourceManager.GetString("VolumeDisplay_AverageTradeSize_Text", resourceCulture);
            }
        }

        internal static string VolumeDisplay_AverageTradeSize_ToolTipText {
            get {
                return ResourceManager.GetString("VolumeDisplay_AverageTradeSize_ToolTipText", resourceCulture);
            }
        }

        internal static string VolumeDisplay_MarketDelta_Text {
            get {
                return ResourceManager.GetString("VolumeDisplay_MarketDelta_Text", resourceCulture);
            }
        }

        internal static string VolumeDisplay_MarketDelta_ToolTipText {
            get {
                return ResourceManager.GetString("VolumeDisplay_MarketDelta_ToolTipText", resourceCulture);
            }
        }

        internal static string VolumeDisplay_MarketVolume_Text {
            get {
                return ResourceManager.GetString("VolumeDisplay_MarketVolume_Text", resourceCulture);
            }
        }

        internal static string VolumeDisplay_MarketVolume_ToolTipText {
            get {
                return ResourceManager.GetString("VolumeDisplay_MarketVolume_ToolTipText", resourceCulture);
            }
        }

        internal static string VolumeDisplay_MaxTradeSize_Text {
            get {
                return ResourceManager.GetString("VolumeDisplay_MaxTradeSize_Text", resourceCulture);
            }
        }

        internal static string VolumeDisplay_MaxTradeSize_ToolTipText {
            get {
                return ResourceManager.GetString("VolumeDisplay_MaxTradeSize_ToolTipText", resourceCulture);
            }
        }

        internal static string VolumeDisplay_TabDelta_Text {
            get {
                return ResourceManager.GetString("VolumeDisplay_TabDelta_Text", resourceCulture);
            }
        }

        internal static string VolumeDisplay_TabDelta_ToolTipText {
            get {
                return ResourceManager.GetString("VolumeDisplay_TabDelta_ToolTipText", resourceCulture);
            }
        }

        internal static string VolumeDisplay_TabVolume_Text {
            get {
                return ResourceManager.GetString("VolumeDisplay_TabVolume_Text", resourceCulture);
            }
        }

        internal static string VolumeDisplay_TabVolume_ToolTipText {
            get {
                return ResourceManager.GetString("VolumeDisplay_TabVolume_ToolTipText", resourceCulture);
            }
        }

        internal static string VolumeDisplay_TrueAuctionDelta_Text {
            get {
                return ResourceManager.GetString("VolumeDisplay_TrueAuctionDelta_Text", resourceCulture);
            }
        }

        internal static string VolumeDisplay_TrueAuctionDelta_ToolTipText {
            get {
                return ResourceManager.GetString("VolumeDisplay_TrueAuctionDelta_ToolTipText", resourceCulture);
            }
        }

        internal static string VolumeDisplay_WeightedAverageTradeSize_Text {
            get {
                return ResourceManager.GetString("VolumeDisplay_WeightedAverageTradeSize_Text", resourceCulture);
            }
        }

        internal static string VolumeDisplay_WeightedAverageTradeSize_ToolTipText {
            get {
                return ResourceManager.GetString("VolumeDisplay_WeightedAverageTradeSize_ToolTipText", resourceCulture);
            }
        }

        internal static string VolumeProfiles_DrawBackgroundProfilesHollow_Text {
            get {
                return ResourceManager.GetString("VolumeProfiles_DrawBackgroundProfilesHollow_Text", resourceCulture);
            }
        }

        internal static string VolumeProfiles_DrawBarProfilesHollow_Text {
            get {
                return ResourceManager.GetString("VolumeProfiles_DrawBarProfilesHollow_Text", resourceCulture);
            }
        }

        internal static string VolumeProfiles_Menu_Text {
            get {
                return ResourceManager.GetString("VolumeProfiles_Menu_Text", resourceCulture);
            }
        }

        internal static string VolumeProfiles_UseBuySellColors {
            get {
                return ResourceManager.GetString("VolumeProfiles_UseBuySellColors", resourceCulture);
            }
        }
    }
}
