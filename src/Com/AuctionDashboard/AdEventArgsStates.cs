/*
 * Defines the state codes that the dashboard's event args carry, with one enum per area of
 * settings or events. Several members are aliases assigned to an earlier member, so they share its
 * underlying value and a switch or equality test cannot tell them apart. The next member after an
 * alias group counts on from the value that group shares.
 */
namespace Com.AuctionDashboard {
	internal enum AdEventArgsState {
		Initialized,
		FirstRealTimePlot
	}

	internal enum AdMarketDataEventArgsState {
		Cleared,
		NewSession,
		NewBar
	}

	/// <summary>
	/// Every member before SizesChanged is 0, so SizesChanged is 1 and the count runs on to
	/// IaSettingsChanged at 11.
	/// </summary>
	internal enum AdAvEventArgsState {
		VisibilityChanged,
		PropertiesChanged = VisibilityChanged,
		TypeChanged = VisibilityChanged,
		DisplayChanged = VisibilityChanged,
		SizesChanged,
		RefreshRateChanged,
		EventLingerChanged,
		AutoAdjustTimingsOnReplayChanged,
		ShowLiiChanged,
		LiiDisplayChanged,
		LiiSettingsChanged,
		IaDisplayModeChanged,
		IaPolicyChanged,
		IaRangeChanged,
		IaSettingsChanged
	}

	/// <summary>
	/// Initialize is 0 and Initialized is 1. OnOffChanged and its three aliases all share 3, so
	/// SizeChanged is 4 and LiiFilterSettingsChanged ends at 6.
	/// </summary>
	internal enum AdFilterEventArgsState {
		Initialize,
		Initialized,
		FilterSettingsChanged,
		OnOffChanged,
		SettingChanged = OnOffChanged,
		FilterChanged = OnOffChanged,
		FilterOnOffChanged = OnOffChanged,
		SizeChanged,
		UseAggregationChanged,
		LiiFilterSettingsChanged
	}

	internal enum AdStrategiesEventArgsState {
		StrategiesSettingsChanged,
		ApvSettingsChanged,
		ApvPeriodChanged = ApvSettingsChanged,
		MvpPercentChanged,
		BarsHeatSettingsChanged,
		CompositesSettingsChanged,
		IaHighDeltaSettingsChanged,
		LiiHighVolumeChangeChanged
	}

	/// <summary>
	/// DeltaScaleChanged is 1 and shares that value with three aliases, Algorithm among them, so
	/// TrueAuctionDeltaSettingsChanged is 2.
	/// </summary>
	internal enum AdDeltasEventArgsState {
		DeltaDisplayChanged,
		DeltaScaleChanged,
		SettingsChanged = DeltaScaleChanged,
		DeltasSettingsChanged = DeltaScaleChanged,
		Algorithm = DeltaScaleChanged,
		TrueAuctionDeltaSettingsChanged
	}

	/// <summary>
	/// ChartingChanged aliases BarsSettingsChanged, so both are 1 and a handler treats them as the
	/// same state.
	/// </summary>
	internal enum AdBarsEventArgsState {
		Initialized,
		BarsSettingsChanged,
		ChartingChanged = BarsSettingsChanged
	}

	internal enum AdSessionProfilesEventArgsState {
		SessionProfilesSettingsChanged,
		VisibilityChanged,
		HideChanged = VisibilityChanged,
		DisplayStyleChanged,
		ProfileSelectionChanged,
		AutoScaleChanged
	}

	internal enum AdChartEventArgsState {
		ChartSettingsChanged,
		DisplayModeChanged,
		AutoScaleChanged,
		ColorsChanged,
		FontSizeChanged,
		AddedBarMarginRightChanged,
		LinkedChartIdChanged,
		ShowApvsChanged,
		ShowCumVolumesChanged,
		VolumeProfileSettingsChanged,
		PriceMarkerSettingsChanged,
		PriceZonesSettingsChanged,
		AlertSettingsChanged
	}

	internal enum AdOneClickChartTradingEventArgsState {
		OneClickChartTradingSettingsChanged,
		IsUserOneClickChartTradingEnabled = OneClickChartTradingSettingsChanged,
		EnabledStatusChanged
	}

	internal enum AdChartControlEventArgsState {
		ChartBoundsChanged,
		KnownChartControlPropertyChanged = ChartBoundsChanged,
		SizeChanged = ChartBoundsChanged,
		ChartVisibleBarsChanged,
		ChartXScaleChanged,
		ChartYScaleChanged
	}

	/// <summary>
	/// FontsAndSizesChanged is 3, and all six names after it alias it, so each of them also reads
	/// as 3.
	/// </summary>
	internal enum AdPlotElementsEventArgsState {
		PreAll,
		Cleared,
		ColorsChanged,
		FontsAndSizesChanged,
		PlotElementAdded = FontsAndSizesChanged,
		PlotElementsAdded = FontsAndSizesChanged,
		SettingChanged = FontsAndSizesChanged,
		FontsChanged = FontsAndSizesChanged,
		UiFontChanged = FontsAndSizesChanged,
		RefreshGraphics = FontsAndSizesChanged
	}
} // end of namespace Com.AuctionDashboard.
