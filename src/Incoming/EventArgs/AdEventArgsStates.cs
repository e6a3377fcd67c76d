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

	internal enum AdAvEventArgsState {
		PropertiesChanged,
		TypeChanged,
		VisibilityChanged,
		DisplayChanged,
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

	internal enum AdFilterEventArgsState {
		Initialize,
		Initialized,
		SettingChanged,
		FilterChanged,
		FilterSettingsChanged,
		FilterOnOffChanged,
		OnOffChanged,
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

	internal enum AdDeltasEventArgsState {
		SettingsChanged,
		DeltasSettingsChanged,
		DeltaDisplayChanged,
		DeltaScaleChanged,
		Algorithm,
		TrueAuctionDeltaSettingsChanged
	}

	internal enum AdBarsEventArgsState {
		Initialized,
		BarsSettingsChanged,
		ChartingChanged
	}

	internal enum AdSessionProfilesEventArgsState {
		SessionProfilesSettingsChanged,
		VisibilityChanged,
		HideChanged,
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
		EnabledStatusChanged,
		IsUserOneClickChartTradingEnabled
	}

	internal enum AdChartControlEventArgsState {
		KnownChartControlPropertyChanged,
		SizeChanged,
		ChartBoundsChanged,
		ChartVisibleBarsChanged,
		ChartXScaleChanged,
		ChartYScaleChanged
	}

	internal enum AdPlotElementsEventArgsState {
		PreAll,
		Cleared,
		PlotElementAdded,
		PlotElementsAdded,
		SettingChanged,
		ColorsChanged,
		FontsChanged,
		UiFontChanged,
		FontsAndSizesChanged,
		RefreshGraphics
	}
} // end of namespace Com.AuctionDashboard.
