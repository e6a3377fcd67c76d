namespace Com.AuctionDashboard.UI.Forms
{
	#region Using Directives
	using System.Drawing;
	using System.Windows.Forms;
    using Com.AuctionDashboard.Resources;
    using NinjaTrader.Indicator;
	#endregion
	
	internal partial class AdActions : AbstractAdUiComponent
	{
		#region AdActions classes
		
		#region Session Profiles volume display (WAS)
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Session Profiles 
		/// -> Volume Display -> Weighted Average Trade Size menu item being
		/// selected (clicked).
		/// </summary>
		internal class SessionProfiles_VolumeDisplay_WeightedAverageTradeSize : AdAction
		{
		    internal SessionProfiles_VolumeDisplay_WeightedAverageTradeSize(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.VolumeDisplay_WeightedAverageTradeSize_Text;
		        ToolTipText = AdResources.VolumeDisplay_WeightedAverageTradeSize_ToolTipText;
		        // The six volume display items act as a radio group. Each is checked only when
		        // VolumeDisplay equals its own mode, and each refreshes on
		        // SessionProfilesSettingsChanged, so selecting one unchecks the others once that
		        // event arrives.
		        Checked = (AdProps.SessionProfiles.VolumeDisplay ==
		            AdSettings.VolumeDisplayMode.WeightedAverageTradeSize);
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		    }
		    
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged:
		                Checked = (AdProps.SessionProfiles.VolumeDisplay ==
		                    AdSettings.VolumeDisplayMode.WeightedAverageTradeSize);
		                break;
		        }
		    }
		
		    /// <summary>
		    /// Check marks are not set here. Every item in the group, this one included, updates
		    /// from SessionProfilesSettingsChanged.
		    /// </summary>
		    protected override void OnRun()
		    {
		        AdProps.SessionProfiles.VolumeDisplay =
		            AdSettings.VolumeDisplayMode.WeightedAverageTradeSize;
		        // Every volume display choice clears UseTrueAuctionBalance when selected, so the
		        // flag is off after any item in this group is clicked.
		        AdProps.SessionProfiles.UseTrueAuctionBalance = false;
		    }
		
		    /// <summary>
		    /// This must remove exactly the handler added in the constructor. Otherwise the event
		    /// keeps a reference to the disposed action and keeps writing Checked on it.
		    /// </summary>
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		    }
		}
		#endregion
		
		#region Session Profiles volume display (AVG)
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Session Profiles 
		/// -> Volume Display -> Average Trade Size menu item being selected 
		/// (clicked).
		/// </summary>
		internal class SessionProfiles_VolumeDisplay_AverageTradeSize : AdAction
		{
		    internal SessionProfiles_VolumeDisplay_AverageTradeSize(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.VolumeDisplay_AverageTradeSize_Text;
		        ToolTipText = AdResources.VolumeDisplay_AverageTradeSize_ToolTipText;
		        Checked = (AdProps.SessionProfiles.VolumeDisplay ==
		            AdSettings.VolumeDisplayMode.AverageTradeSize);
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		    }
		    
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged:
		                Checked = (AdProps.SessionProfiles.VolumeDisplay ==
		                    AdSettings.VolumeDisplayMode.AverageTradeSize);
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        AdProps.SessionProfiles.VolumeDisplay =
		            AdSettings.VolumeDisplayMode.AverageTradeSize;
		        AdProps.SessionProfiles.UseTrueAuctionBalance = false;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		    }
		}
		#endregion
		
		#region Session Profiles volume display (MAX)
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Session Profiles 
		/// -> Volume Display -> Max Trade Size menu item being selected 
		/// (clicked).
		/// </summary>
		internal class SessionProfiles_VolumeDisplay_MaxTradeSize : AdAction
		{
		    internal SessionProfiles_VolumeDisplay_MaxTradeSize(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.VolumeDisplay_MaxTradeSize_Text;
				ToolTipText = AdResources.VolumeDisplay_MaxTradeSize_ToolTipText;
		        Checked = (AdProps.SessionProfiles.VolumeDisplay ==
		            AdSettings.VolumeDisplayMode.MaxTradeSize);
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		    }
		    
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged:
		                Checked = (AdProps.SessionProfiles.VolumeDisplay ==
		                    AdSettings.VolumeDisplayMode.MaxTradeSize);
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        AdProps.SessionProfiles.VolumeDisplay =
		            AdSettings.VolumeDisplayMode.MaxTradeSize;
		        AdProps.SessionProfiles.UseTrueAuctionBalance = false;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		    }
		}
		#endregion
		
		#region Session Profiles volume display (ABS)
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Session Profiles 
		/// -> Volume Display -> Absorption menu item being selected (clicked).
		/// </summary>
		internal class SessionProfiles_VolumeDisplay_Absorption : AdAction
		{
		    internal SessionProfiles_VolumeDisplay_Absorption(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.VolumeDisplay_Absorption_Text;
				ToolTipText = AdResources.VolumeDisplay_Absorption_ToolTipText;
		        Checked = (AdProps.SessionProfiles.VolumeDisplay ==
		            AdSettings.VolumeDisplayMode.Absorption);
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		    }
		    
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged:
		                Checked = (AdProps.SessionProfiles.VolumeDisplay ==
		                    AdSettings.VolumeDisplayMode.Absorption);
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        AdProps.SessionProfiles.VolumeDisplay =
		            AdSettings.VolumeDisplayMode.Absorption;
		        AdProps.SessionProfiles.UseTrueAuctionBalance = false;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		    }
		}
		#endregion
		
		#region Session Profiles volume display (ABSΔ)
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Session Profiles 
		/// -> Volume Display -> Difference (ABSΔ) menu item being selected 
		/// (clicked).
		/// </summary>
		internal class SessionProfiles_VolumeDisplay_AbsorptionDelta : AdAction
		{
		    internal SessionProfiles_VolumeDisplay_AbsorptionDelta(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.VolumeDisplay_AbsorptionDelta_Text;
				ToolTipText = AdResources.VolumeDisplay_AbsorptionDelta_ToolTipText;
		        Checked = (AdProps.SessionProfiles.VolumeDisplay ==
		            AdSettings.VolumeDisplayMode.AbsorptionDelta);
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		    }
		    
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged:
		                Checked = (AdProps.SessionProfiles.VolumeDisplay ==
		                    AdSettings.VolumeDisplayMode.AbsorptionDelta);
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        AdProps.SessionProfiles.VolumeDisplay =
		            AdSettings.VolumeDisplayMode.AbsorptionDelta;
		        AdProps.SessionProfiles.UseTrueAuctionBalance = false;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		    }
		}
		#endregion
		
		#region Session Profiles volume display (AUC)
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Session Profiles 
		/// -> Volume Display -> True Auction Balance (AUCΔ) menu item being 
		/// selected (clicked).
		/// </summary>
		internal class SessionProfiles_VolumeDisplay_TrueAuctionDelta : AdAction
		{
		    internal SessionProfiles_VolumeDisplay_TrueAuctionDelta(AuctionDashboard ad)
		        : base(ad)
		    {
				// Unlike the other volume display items, this one sets no tooltip text.
				Text = AdResources.VolumeDisplay_TrueAuctionDelta_Text;
		        Checked = (AdProps.SessionProfiles.VolumeDisplay ==
		            AdSettings.VolumeDisplayMode.TrueAuctionDelta);
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		    }
		    
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged:
		                Checked = (AdProps.SessionProfiles.VolumeDisplay ==
		                    AdSettings.VolumeDisplayMode.TrueAuctionDelta);
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        AdProps.SessionProfiles.VolumeDisplay =
		            AdSettings.VolumeDisplayMode.TrueAuctionDelta;
		        // As with the other modes, selecting TrueAuctionDelta also sets
		        // UseTrueAuctionBalance to false. The mode and the flag are separate settings.
		        AdProps.SessionProfiles.UseTrueAuctionBalance = false;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		    }
		}
		#endregion
		
		#region Session Profiles unique options (Show text on current session only)
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Session Profiles 
		/// -> Show text on today's session only menu item being selected 
		/// (clicked).
		/// </summary>
		internal class SessionProfiles_ShowCurrentVolumesOnly : AdAction
		{
		    internal SessionProfiles_ShowCurrentVolumesOnly(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.SessionProfiles_ShowTextOnCurrentSessionOnly_Text;
		        Checked = AdProps.SessionProfiles.ShowCurrentSessionPricesOnly;
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		    }
		
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged:
		                // Checked is recomputed from the stored property rather than flipped, so
		                // it cannot drift from the setting even if the event arrives more than
		                // once.
		                Checked = AdProps.SessionProfiles.ShowCurrentSessionPricesOnly;
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        // This is a toggle, so repeated clicks alternate the setting. Checked follows
		        // SessionProfilesSettingsChanged.
		        AdProps.SessionProfiles.ShowCurrentSessionPricesOnly =
		            !AdProps.SessionProfiles.ShowCurrentSessionPricesOnly;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		    }
		}
		#endregion
		
		#region Session Profiles unique options (Auto scale)
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Session Profiles 
		/// -> Auto scale -> Current session menu item being selected (clicked).
		/// </summary>
		internal class SessionProfiles_AutoScaleCurrent : AdAction
		{
		    internal SessionProfiles_AutoScaleCurrent(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.SessionProfiles_AutoScaleCurrent_Text;
		        // The values these two items use are 0 for off, 1 for this item and 2 for the All
		        // item. A value of 0 leaves both unchecked.
		        Checked = (AdProps.SessionProfiles.AutoScale == 1);
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		    }
		
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            // Only AutoScaleChanged refreshes these two items. A change to AutoScale
		            // reported only as SessionProfilesSettingsChanged would leave the check marks
		            // stale.
		            case AdSessionProfilesEventArgsState.AutoScaleChanged:
		                Checked = (AdProps.SessionProfiles.AutoScale == 1);
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        // The branch tests this item's own Checked state, not AutoScale. Clicking the
		        // checked item turns auto scale off (0). Clicking the unchecked item selects its
		        // mode, and the sibling unchecks itself through AutoScaleChanged. Example:
		        // AutoScale is 1 and All is clicked, so AutoScale becomes 2, Current sees 2 != 1
		        // and clears its check, and All sees 2 == 2 and sets its own.
		        if (Checked)
		        {
		            AdProps.SessionProfiles.AutoScale = 0;
		            return;
		        }
		        AdProps.SessionProfiles.AutoScale = 1;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		    }
		}
		
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Session Profiles 
		/// -> Auto scale -> All menu item being selected (clicked).
		/// </summary>
		internal class SessionProfiles_AutoScaleAll : AdAction
		{
		    internal SessionProfiles_AutoScaleAll(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.SessionProfiles_AutoScaleAll_Text;
		        Checked = (AdProps.SessionProfiles.AutoScale == 2);
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		    }
		
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdSessionProfilesEventArgsState.AutoScaleChanged:
		                Checked = (AdProps.SessionProfiles.AutoScale == 2);
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        // Same scheme as the Current item: when checked, a click turns auto scale off (0);
		        // otherwise it selects 2. Because only one of the two items can be checked, at
		        // most one mode is active.
		        if (Checked)
		        {
		            AdProps.SessionProfiles.AutoScale = 0;
		            return;
		        }
		        AdProps.SessionProfiles.AutoScale = 2;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		    }
		}
		#endregion
		
		#region Session Profiles Bar Display Mode
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Session Profiles 
		/// -> Bar Display Mode -> Text only menu item being selected (clicked).
		/// </summary>
		internal class SessionProfiles_BarDisplayMode_Text : AdAction
		{
		    internal SessionProfiles_BarDisplayMode_Text(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.BarDisplayMode_Text_Text;
		        ToolTipText = AdResources.BarDisplayMode_Text_ToolTipText;
		        // The test is for equality, not for a flag, so this item is checked only when Text
		        // alone is set. It is unchecked when Text | Profiles is set.
		        Checked = (AdProps.SessionProfiles.BarDisplayMode ==
		            AdSettings.BarDisplayMode.Text);
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		    }
		
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged:
		                Checked = (AdProps.SessionProfiles.BarDisplayMode ==
		                    AdSettings.BarDisplayMode.Text);
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        // Assigning Text alone drops Profiles if it was set, which also unchecks the
		        // combined item.
		        AdProps.SessionProfiles.BarDisplayMode = AdSettings.BarDisplayMode.Text;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		    }
		}
		
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Session Profiles 
		/// -> Bar Display Mode -> Profiles only menu item being selected 
		/// (clicked).
		/// </summary>
		internal class SessionProfiles_BarDisplayMode_Profiles : AdAction
		{
		    internal SessionProfiles_BarDisplayMode_Profiles(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.BarDisplayMode_Profiles_Text;
		        ToolTipText = AdResources.BarDisplayMode_Profiles_ToolTipText;
		        Checked = (AdProps.SessionProfiles.BarDisplayMode ==
		            AdSettings.BarDisplayMode.Profiles);
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		    }
		
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged:
		                Checked = (AdProps.SessionProfiles.BarDisplayMode ==
		                    AdSettings.BarDisplayMode.Profiles);
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        AdProps.SessionProfiles.BarDisplayMode = AdSettings.BarDisplayMode.Profiles;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		    }
		}
		
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Session Profiles 
		/// -> Bar Display Mode -> Text & profiles menu item being selected 
		/// (clicked).
		/// </summary>
		internal class SessionProfiles_BarDisplayMode_TextAndProfiles : AdAction
		{
		    internal SessionProfiles_BarDisplayMode_TextAndProfiles(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.BarDisplayMode_TextAndProfiles_Text;
		        ToolTipText = AdResources.BarDisplayMode_TextAndProfiles_ToolTipText;
		        // The combined value Text | Profiles is its own choice. Together with exact
		        // equality in the Text and Profiles items, this makes the three items a radio
		        // group over Text, Profiles and Text | Profiles.
		        Checked = (AdProps.SessionProfiles.BarDisplayMode ==
		            (AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.Profiles));
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		    }
		
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged:
		                Checked = (AdProps.SessionProfiles.BarDisplayMode ==
		                    (AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.Profiles));
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        // Both flags are written in one assignment, so the other two items see a value
		        // that equals neither Text nor Profiles and clear their checks.
		        AdProps.SessionProfiles.BarDisplayMode =
		            (AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.Profiles);
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		    }
		}
		#endregion
		
		#region Profile segment displays
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Profile segment
		/// displays -> Normal.
		/// </summary>
		internal class SessionProfiles_ProfileDisplay_Normal : AdAction
		{
		    internal SessionProfiles_ProfileDisplay_Normal(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.ProfileDisplay_Normal_Text;
		        ToolTipText = AdResources.ProfileDisplay_Normal_ToolTipText;
		        // The three profile segment items share ProfileStyle as a radio group: 0 for this
		        // item, 1 for high volume on tips, 2 for centered.
		        Checked = (AdProps.SessionProfiles.ProfileStyle == 0);
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		    }
		
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged:
		                Checked = (AdProps.SessionProfiles.ProfileStyle == 0);
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        AdProps.SessionProfiles.ProfileStyle = 0;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		    }
		}
		
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Profile segment
		/// displays -> High Volume Sell/Buy.
		/// </summary>
		internal class SessionProfiles_ProfileDisplay_HighVolumeOnTips : AdAction
		{
		    internal SessionProfiles_ProfileDisplay_HighVolumeOnTips(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.ProfileDisplay_HighVolumeOnTips_Text;
		        ToolTipText = AdResources.ProfileDisplay_HighVolumeOnTips_ToolTipText;
		        Checked = (AdProps.SessionProfiles.ProfileStyle == 1);
		        // This style is offered only while profile segments use buy/sell colors. Checked
		        // is independent of Enabled, so ProfileStyle 1 can stay selected and checked while
		        // the item is disabled.
		        Enabled = AdProps.Chart.ProfileSegmentsUseBuySellColors;
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		        // This second subscription, to chart events, is what keeps Enabled in step with
		        // the chart's volume profile settings. Session profile events do not report that
		        // setting.
		        AdEvents.ChartEvent += handleChartEvent;
		    }
		
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged:
		                Checked = (AdProps.SessionProfiles.ProfileStyle == 1);
		                break;
		        }
		    }
		
		    private void handleChartEvent(object sender, AdChartEventArgs e)
		    {
		        switch (e.State)
		        {
		            // Enabled is refreshed only on VolumeProfileSettingsChanged. Other chart
		            // states leave it as it was.
		            case AdChartEventArgsState.VolumeProfileSettingsChanged:
		                Enabled = AdProps.Chart.ProfileSegmentsUseBuySellColors;
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        AdProps.SessionProfiles.ProfileStyle = 1;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		        // Both subscriptions from the constructor are removed, the chart one included.
		        // Leaving either in place would keep this action referenced after disposal.
		        AdEvents.ChartEvent -= handleChartEvent;
		    }
		}
		
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Profile segment
		/// displays menu -> Center about the mean.
		/// </summary>
		internal class SessionProfiles_ProfileDisplay_Centered : AdAction
		{
		    internal SessionProfiles_ProfileDisplay_Centered(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.ProfileDisplay_Centered_Text;
		        ToolTipText = AdResources.ProfileDisplay_Centered_ToolTipText;
		        Checked = (AdProps.SessionProfiles.ProfileStyle == 2);
		
		        // Subscribe to events.
		        AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
		    }
		
		    private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged:
		                Checked = (AdProps.SessionProfiles.ProfileStyle == 2);
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        AdProps.SessionProfiles.ProfileStyle = 2;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
		    }
		}
		#endregion
    		
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Settings ->
		/// Session Profiles, Volume Profiles, and TPOs settings menu item
		/// being clicked (shows the AdChartApvsDisplayForm).
		/// </summary>
		internal class Settings_ApvsSettings : AdAction
		{
			#region AdAction
		
		    internal Settings_ApvsSettings(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.Settings_ApvsSettings_Text;
				ToolTipText = AdResources.Settings_ApvsSettings_ToolTipText;
				// The form is built on demand by ConstructAdActionBoundForm below, and the
				// constructor builds none.
				SetAdActionBoundForm(false);
		    }
			
			#region Abstract method overrides
		    protected override Form ConstructAdActionBoundForm(object showInvoker)
		    {
		        // A new form instance is returned on each call, bound to this dashboard.
		        // showInvoker is not used.
		        return new AdChartApvsDisplayForm(Ad);
		    }
			#endregion
		
			#endregion // AdAction
		}
		
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Settings ->
		/// Show Shortcut Keys/Settings menu item being clicked
		/// (shows the AdShortcutKeysForm).
		/// </summary>
		internal class Settings_ShowShortcutKeysSettings : AdAction
		{
			#region AdAction
		
		    internal Settings_ShowShortcutKeysSettings(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.Settings_ShowShortcutKeysSettings_Text;
				ToolTipText = AdResources.Settings_ShowShortcutKeysSettings_ToolTipText;
				SetAdActionBoundForm(false);
		    }
			
			#region Abstract method overrides
		    protected override Form ConstructAdActionBoundForm(object showInvoker)
		    {
		        return new AdShortcutKeysForm(Ad);
		    }
			#endregion
		
			#endregion // AdAction
		}
		
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Settings ->
		/// Value Areas, POCs, VWAPs, and TPOs settings menu item being clicked
		/// (shows the AdAvSettingsForm).
		/// </summary>
		internal class Settings_AvSettings : AdAction
		{
			#region AdAction
		
		    internal Settings_AvSettings(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.Settings_AvSettings_Text;
				ToolTipText = AdResources.Settings_AvSettings_ToolTipText;
				// This form is available unless the price scale display mode is Off. Transition
				// zone items instead become unavailable in Normal mode.
				Enabled = (AdProps.Chart.DisplayMode != AdSettings.PriceScaleDisplayMode.Off);
				SetAdActionBoundForm(false);
		
		        // Subscribe to events.
		        AdEvents.ChartEvent += handleChartEvent;
		    }
		    
		    private void handleChartEvent(object sender, AdChartEventArgs e)
		    {
		        switch (e.State)
		        {
		            case AdChartEventArgsState.DisplayModeChanged:
		                // This is the only chart state that changes the enable rule for this item.
		                Enabled = (AdProps.Chart.DisplayMode != AdSettings.PriceScaleDisplayMode.Off);
		                break;
		        }
		    }
			
			#region Abstract method overrides
		    protected override Form ConstructAdActionBoundForm(object showInvoker)
		    {
		        return new AdAvSettingsForm(Ad);
		    }
		
		    /// <summary>
		    /// This class has its own chart subscription, so it needs a dispose override that the
		    /// other settings items here lack.
		    /// </summary>
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        AdEvents.ChartEvent -= handleChartEvent;
		    }
			#endregion
		
			#endregion // AdAction
		}
		
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Settings ->
		/// Chart Scale settings menu item being clicked (shows the
		/// AdChartScaleSettingsForm).
		/// </summary>
		internal class Settings_ChartScaleSettings : AdAction
		{
			#region AdAction
		
		    internal Settings_ChartScaleSettings(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.Settings_ChartScaleSettings_Text;
				ToolTipText = AdResources.Settings_ChartScaleSettings_ToolTipText;
				SetAdActionBoundForm(false);
		    }
			
			#region Abstract method overrides
		    protected override Form ConstructAdActionBoundForm(object showInvoker)
		    {
		        return new AdChartScaleSettingsForm(Ad);
		    }
			#endregion
		
			#endregion // AdAction
		}
		
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Settings ->
		/// Color Palette settings menu item being clicked (shows the
		/// AdColorPaletteForm).
		/// </summary>
		internal class Settings_ColorPaletteSettings : AdAction
		{
			#region AdAction
		
		    internal Settings_ColorPaletteSettings(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.Settings_ColorPaletteSettings_Text;
				SetAdActionBoundForm(false);
		    }
			
			#region Abstract method overrides
		    protected override Form ConstructAdActionBoundForm(object showInvoker)
		    {
		        return new AdColorPaletteForm(Ad);
		    }
			#endregion
		
			#endregion // AdAction
		}
		
		#region Strategies -> AD VS
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Strategies ->
		/// AD VS strategy -> Mark [volume levels] only menu item being clicked.
		/// </summary>
		internal class Strategies_AdVolumeLevels_MarkCurrentSessionOnly : AdAction
		{
		    internal Strategies_AdVolumeLevels_MarkCurrentSessionOnly(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.Strategies_AdVolumeLevels_MarkCurrentSessionOnly_Text;
		        Checked = Ad.AdMarketData.AdVolumeLevels.MarkCurrentSessionOnly;
		
		        // Subscribe to events.
		        Ad.AdMarketData.AdVolumeLevels.PropertyChanged += handleAdVolumeLevelsPropertyChanged;
		    }
		
		    private void handleAdVolumeLevelsPropertyChanged(object sender, AdPropertyChangedEventArgs e)
		    {
		        switch (e.State)
		        {
		            // This string must match the property name AdVolumeLevels reports. A mismatch
		            // compiles but leaves the check mark stale.
		            case "MarkCurrentSessionOnly":
		                Checked = Ad.AdMarketData.AdVolumeLevels.MarkCurrentSessionOnly;
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        // This is a plain toggle. The check mark follows the PropertyChanged handler, not
		        // this line.
		        Ad.AdMarketData.AdVolumeLevels.MarkCurrentSessionOnly =
		            !Ad.AdMarketData.AdVolumeLevels.MarkCurrentSessionOnly;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        Ad.AdMarketData.AdVolumeLevels.PropertyChanged -= handleAdVolumeLevelsPropertyChanged;
		    }
		}
		#endregion
		
		#region Strategies -> MVP
		/// <summary>
		/// AdAction
		/// 
		/// The AdAction that takes appropriate action upon the Strategies ->
		/// MVP strategy -> Enable/Disable menu item being clicked.
		/// </summary>
		internal class Strategies_MvpVolumeLevels_IsEnabled : AdAction
		{
		    internal Strategies_MvpVolumeLevels_IsEnabled(AuctionDashboard ad)
		        : base(ad)
		    {
				Text = AdResources.Strategies_MvpVolumeLevels_IsEnabled_Text;
		        Checked = Ad.AdMarketData.AdVolumeLevels.MvpVolumeLevels.IsEnabled;
		
		        // Subscribe to events.
		        Ad.AdMarketData.AdVolumeLevels.MvpVolumeLevels.PropertyChanged += handleMvpVolumeLevelsPropertyChanged;
		    }
		
		    private void handleMvpVolumeLevelsPropertyChanged(object sender, AdPropertyChangedEventArgs e)
		    {
		        switch (e.State)
		        {
		            // This string must match the property name MvpVolumeLevels reports.
		            case "IsEnabled":
		                Checked = Ad.AdMarketData.AdVolumeLevels.MvpVolumeLevels.IsEnabled;
		                break;
		        }
		    }
		
		    protected override void OnRun()
		    {
		        // This flips the enable state. The check mark updates through the IsEnabled
		        // notification.
		        Ad.AdMarketData.AdVolumeLevels.MvpVolumeLevels.IsEnabled =
		            !Ad.AdMarketData.AdVolumeLevels.MvpVolumeLevels.IsEnabled;
		    }
		
		    protected override void OnDispose()
		    {
		        // Unsubscribe to events.
		        Ad.AdMarketData.AdVolumeLevels.MvpVolumeLevels.PropertyChanged -= handleMvpVolumeLevelsPropertyChanged;
		    }
		}
		#endregion

		#region Transition zones
        #region Show transition zones
        /// <summary>
        /// AdAction
        /// 
        /// The AdAction that takes appropriate action upon the Transition Zones 
        /// -> Show transition zones menu item being selected (clicked).
        /// </summary>
        internal class TransitionZones_ShowTransitionZones : AdAction
        {
            internal TransitionZones_ShowTransitionZones(AuctionDashboard ad)
                : base(ad)
            {
                Text = AdResources.TransitionZones_ShowTransitionZones_Text;
                // Transition zone items are unavailable in the Normal price scale display mode.
                // Checked still follows the stored flag while disabled.
                Enabled = (AdProps.Chart.DisplayMode != AdSettings.PriceScaleDisplayMode.Normal);
                Checked = AdProps.Chart.ShowTransitionZones;

                // Subscribe to events.
                AdEvents.ChartEvent += handleChartEvent;
            }

            protected override void OnDispose()
            {
                // Unsubscribe to events.
                AdEvents.ChartEvent -= handleChartEvent;
            }

            private void handleChartEvent(object sender, AdChartEventArgs e)
            {
                switch (e.State)
                {
                    case AdChartEventArgsState.DisplayModeChanged:
                        Enabled = (AdProps.Chart.DisplayMode != AdSettings.PriceScaleDisplayMode.Normal);
                        break;
                    // ShowTransitionZones changes are reported under PriceZonesSettingsChanged,
                    // not DisplayModeChanged, so the check is refreshed only here.
                    case AdChartEventArgsState.PriceZonesSettingsChanged:
                        Checked = AdProps.Chart.ShowTransitionZones;
                        break;
                }
            }

            protected override void OnRun()
            {
                // Checked is not set here. It is refreshed when PriceZonesSettingsChanged arrives
                // in the handler above.
                AdProps.Chart.ShowTransitionZones = !AdProps.Chart.ShowTransitionZones;
            }
        }
        #endregion

        #region Show prior transition zones
        /// <summary>
        /// AdAction
        /// 
        /// The AdAction that takes appropriate action upon the Transition Zones 
        /// -> Show prior transition zones menu item being selected (clicked).
        /// </summary>
        internal class TransitionZones_ShowPriorTransitionZones : AdAction
        {
            internal TransitionZones_ShowPriorTransitionZones(AuctionDashboard ad)
                : base(ad)
            {
                Text = AdResources.TransitionZones_ShowPriorTransitionZones_Text;
                // Prior zones are offered only when the scale is not in Normal mode and the main
                // transition zones are shown. Checked keeps the stored flag even while disabled,
                // so hiding and re-showing the zones leaves the earlier choice intact.
                Enabled = ((AdProps.Chart.DisplayMode !=
                    AdSettings.PriceScaleDisplayMode.Normal) && AdProps.Chart.ShowTransitionZones);
                Checked = AdProps.Chart.ShowPriorTransitionZones;

                // Subscribe to events.
                AdEvents.ChartEvent += handleChartEvent;
            }

            protected override void OnDispose()
            {
                // Unsubscribe to events.
                AdEvents.ChartEvent -= handleChartEvent;
            }

            private void handleChartEvent(object sender, AdChartEventArgs e)
            {
                switch (e.State)
                {
                    case AdChartEventArgsState.DisplayModeChanged:
                        // Both operands are read again, so a mode change made while the zones are
                        // hidden still leaves the item disabled.
                        Enabled = ((AdProps.Chart.DisplayMode !=
                            AdSettings.PriceScaleDisplayMode.Normal) &&
                            AdProps.Chart.ShowTransitionZones);
                        break;
                    // Toggling the main transition zones is reported under this state. Enabled has
                    // to be recomputed here as well as on DisplayModeChanged, or this item would
                    // stay enabled after the zones are hidden.
                    case AdChartEventArgsState.PriceZonesSettingsChanged:
                        Enabled = ((AdProps.Chart.DisplayMode !=
                            AdSettings.PriceScaleDisplayMode.Normal) &&
                            AdProps.Chart.ShowTransitionZones);
                        Checked = AdProps.Chart.ShowPriorTransitionZones;
                        break;
                }
            }

            protected override void OnRun()
            {
                AdProps.Chart.ShowPriorTransitionZones = !AdProps.Chart.ShowPriorTransitionZones;
            }
        }
        #endregion

        #region ShowCandidateZone
        /// <summary>
        /// AdAction
        /// 
        /// The AdAction that takes appropriate action upon the Transition Zones 
        /// -> Show candidate transition zone menu item being selected 
        /// (clicked).
        /// </summary>
        internal partial class TransitionZones_ShowCandidateZone : AdAction
        {
            internal TransitionZones_ShowCandidateZone(AuctionDashboard ad)
                : base(ad)
            {
                // Unlike the other actions in this file, this one asks for its run to be forced
                // onto the UI thread. The flag is set before the properties below are assigned and
                // before any handler is attached.
                EnforceUiThreadOnRun = true;

                Text = AdResources.TransitionZones_ShowCandidateZone_Text;
                ToolTipText = AdResources.TransitionZones_ShowCandidateZone_ToolTipText;
                Enabled = ((AdProps.Chart.DisplayMode !=
                    AdSettings.PriceScaleDisplayMode.Normal) && AdProps.Chart.ShowTransitionZones);
                // Checked reflects whether a candidate zone currently exists, not a stored
                // setting. It changes whenever AdPriceZones sets or clears
                // CandidateTransitionZone, whether or not this item was clicked.
                Checked = (Ad.AdPriceZones.CandidateTransitionZone != null);

                // Subscribe to events.
                AdEvents.ChartEvent += handleChartEvent;
                Ad.AdPriceZones.PropertyChanged += handleAdPriceZones;
            }

            protected override void OnDispose()
            {
                // Unsubscribe to events.
                AdEvents.ChartEvent -= handleChartEvent;
                Ad.AdPriceZones.PropertyChanged -= handleAdPriceZones;
            }

            /// <summary>
            /// The enable rule matches the prior zones item: not in Normal mode, and transition
            /// zones shown. Checked is never touched here; it comes only from the price zones
            /// handler.
            /// </summary>
            private void handleChartEvent(object sender, AdChartEventArgs e)
            {
                switch (e.State)
                {
                    // Both states share one recompute because the enable rule reads two values.
                    // DisplayModeChanged covers DisplayMode. PriceZonesSettingsChanged covers
                    // ShowTransitionZones, the same state the show item refreshes its check from.
                    case AdChartEventArgsState.DisplayModeChanged:
                    case AdChartEventArgsState.PriceZonesSettingsChanged:
                        Enabled = ((AdProps.Chart.DisplayMode !=
                            AdSettings.PriceScaleDisplayMode.Normal) &&
                            AdProps.Chart.ShowTransitionZones);
                        break;
                }
            }

            private void handleAdPriceZones(object sender, AdPropertyChangedEventArgs e)
            {
                switch (e.State)
                {
                    // This string must match the name AdPriceZones reports for the property
                    // exactly. If the property is renamed and this label is not, nothing fails to
                    // compile, but the check mark stops following the candidate zone.
                    case "CandidateTransitionZone":
                        Checked = (Ad.AdPriceZones.CandidateTransitionZone != null);
                        break;
                }
            }
        }
        #endregion
		#endregion
        		
		#endregion // AdActions classes
	}
}
