/*
 * Holds the int codes for AdSettings options, either as enums with explicit values or as static
 * classes of int constants that settings code compares directly with stored ints. The values are
 * often not contiguous, so a stored int with no name still casts to the enum but matches no
 * member. Several constants are defined from AdSettings or from another enum here, which keeps the
 * two in step at compile time.
 */
namespace Com.AuctionDashboard
{
    // Values of the int settings in AdSettings; the numbers are the ones the settings store and the menus set.

    #region AuctionVisualizer

    internal enum LevelIiDisplayMode
    {
        NONE = 0,
        /// <summary>
        /// Value 1 has no name here, so a stored 1 casts to this type but equals neither member.
        /// </summary>
        TicksImbalancesAndPotentials = 2
    }

    internal enum LevelIiUpdatingAccumulatedPolicy
    {
        ResetAtBarOpen = 2,
        ResetAfter = 3
    }

    internal enum AutoResetPolicy
    {
        /// <summary>
        /// Counting starts at 1, so default(AutoResetPolicy), which is 0, is not a named member.
        /// </summary>
        ResetAtBarOpen = 1,
        ResetAfter = 2
    }

    #endregion // AuctionVisualizer

    #region Strategies

    internal static class IaHighDelta
    {
        internal enum Base
        {
            Min = 0,
            /// <summary>
            /// MedianVol is an alias of Min, so both are 0. Num is 3, and 1 and 2 have no names.
            /// </summary>
            MedianVol = Min,
            Num = 3
        }

        internal enum Delta
        {
            Off = 0,
            U2 = 2
        }
    }

    internal static class LiiHighVolumeChange
    {
        internal enum Method
        {
            Percentage = 0,
            FixedValue = 1
        }
    }

    internal static class BarsHeat
    {
        internal enum Threshold
        {
            Off = 0,
            T2 = 2,
            T4 = 4
        }

        internal enum ModeType
        {
            /// <summary>
            /// DELTAVOL is 0, so an unset int mode reads as DELTAVOL.
            /// </summary>
            DELTAVOL = 0,
            ABSORPTION = 1
        }
    }

    /// <summary>
    /// Compared directly with the int StrategiesSettings.TrueAuctionHistoryDisplay.
    /// </summary>
    internal static class AdTrueAuctionHistoryDisplay
    {
        /// <summary>
        /// Values 0, 1, 2 and 4 are named; 3 is not, so an int setting of 3 matches none of these
        /// constants.
        /// </summary>
        internal const int Composite = 0;
        internal const int UnsatisfiedDepth = 1;
        internal const int DeltaImbalances = 2;
        internal const int UpdateFrequency = 4;
    }

    #endregion // Strategies

    #region Deltas

    internal enum AtPriceDeltasDisplayMode
    {
        Blanket = 0,
        BarsProfilesCumProfiles = 2
    }

    internal enum BarDeltasDisplayMode
    {
        TextAboveBelow = 0,
        ColorProfiles = 2
    }

    internal enum CumDeltasDisplayMode
    {
        TextAboveBelow = 0,
        BarsProfiles = 2
    }

    #endregion // Deltas

    #region Bars

    internal enum PinCount
    {
        Off = 0,
        P2 = 2
    }

    internal enum AdBarsOhlcPriceSeries
    {
        Open = 0,
        Close = 3
    }

    /// <summary>
    /// Compared directly with the int BarsSettings.ProfileStyle (and AuctionVisualizerSettings.IaCumVolumesProfileStyle).
    /// </summary>
    internal static class ProfileStyle
    {
        internal const int Normal = 0;
        internal const int SimpleTipsPlayback = 1;
        internal const int Centered = 2;
    }

    /// <summary>
    /// Compared directly with the int BarsSettings.ScaleProfiles.
    /// </summary>
    internal static class ProfileScale
    {
        internal const int EntireSession = 0;
        internal const int VisibleBars = 1;
        internal const int Individually = 2;
    }

    /// <summary>
    /// Assigned to the int AdBarDataComponent.BarDataApvsDisplayed (AdSettings.ApvsDisplayed flags).
    /// </summary>
    internal static class AbsorbedPriceVolumeSeries
    {
        internal const int NotUsed = 0;
        /// <summary>
        /// The two operands are ORed, so Expanded carries the bits of both AdSettings.ApvsDisplayed
        /// values. Because this is a const int, both of those must be int constants.
        /// </summary>
        internal const int Expanded = AdSettings.ApvsDisplayed.BarWeightedAverageTickSize | AdSettings.ApvsDisplayed.BarMaxTickSize;
    }

    #endregion // Bars

    #region SessionProfiles

    internal enum ProfilesDisplayStyle
    {
        Peace = 0,
        TIR = 1
    }

    internal enum ProfilesSessions
    {
        Options1 = 0,
        Options1only = 3
    }

    internal enum SessionProfilesAutoScales
    {
        Session = 0,
        VisibleBars = 2
    }

    internal enum PROFILE_SELECTION
    {
        SHOW_CURRENT_SESSION = 0,
        SHOW_CURRENT_AND_PRIOR_SESSIONS = 2,
        SHOW_CURRENT_AND_OVERLAY = 3
    }

    /// <summary>
    /// Compared directly with the int SessionProfilesSettings.DisplayStyle.
    /// </summary>
    internal static class AdPropsSessionProfilesDisplayStyle
    {
        /// <summary>
        /// Taken from an AdSettings constant, so a change to that value is picked up at compile
        /// time.
        /// </summary>
        internal const int Profiles = AdSettings.SessionProfilesDisplayStyle.Profiles;
    }

    /// <summary>
    /// Compared directly with the int SessionProfilesSettings.AutoScale.
    /// </summary>
    internal static class AdPropsSessionProfilesAutoScale
    {
        internal const int DoNotAutoScale = 0;
        internal const int CurrentProfileBalanceOnly = 1;
        internal const int AllProfilesBalance = 2;
    }

    /// <summary>
    /// Compared directly with the int SessionProfilesSettings.ProfileSelection.
    /// </summary>
    internal static class AdPropsSessionProfilesProfileSelection
    {
        /// <summary>
        /// Cast from PROFILE_SELECTION so these stay equal to 0, 2 and 3. No constant maps to value
        /// 1.
        /// </summary>
        internal const int CurrentSessionOnly = (int)PROFILE_SELECTION.SHOW_CURRENT_SESSION;
        internal const int OverlayWithRange = (int)PROFILE_SELECTION.SHOW_CURRENT_AND_PRIOR_SESSIONS;
        internal const int OverlayWithCurrent = (int)PROFILE_SELECTION.SHOW_CURRENT_AND_OVERLAY;
    }

    /// <summary>
    /// Assigned to the int AdProfileComponent.ProfileStyle.
    /// </summary>
    internal static class AdPlotsVolumeProfileStyle
    {
        /// <summary>
        /// Defined from AdSettings.ProfileStyle.InSessionBar, which must be an int constant for
        /// this const to compile.
        /// </summary>
        internal const int DiagonalLinesFill = AdSettings.ProfileStyle.InSessionBar;
    }

    #endregion // SessionProfiles

    #region Chart

    /// <summary>
    /// Compared directly with the int ChartSettings.DisplayMode: 0 full, 1 auction visualizer only, 2 chart without auction visualizer.
    /// </summary>
    internal static class AdChartDisplayMode
    {
        /// <summary>
        /// Several names share each value: NONE, Default and Ad are 0; the next four are 1; Chart,
        /// Wide and CONCISE are 2. A comparison with any name in a group therefore matches the same
        /// stored int.
        /// </summary>
        internal const int NONE = 0;
        internal const int Default = 0;
        internal const int Ad = 0;
        internal const int Manager = 1;
        internal const int Strike = 1;
        internal const int ValueAreas = 1;
        internal const int XAxis_In_Time = 1;
        internal const int Chart = 2;
        internal const int Wide = 2;
        internal const int CONCISE = 2;
    }

    internal static class ChartDisplayModes
    {
        internal const int CurrentBarOnly = 1;
    }

    internal static class AdChartDisplayModes
    {
        internal const int Profile = 1;
    }

    internal static class VerticalAuctionProfileDisplayMode
    {
        internal const int Combined = 2;
    }

    public enum LinkedChartId
    {
        /// <summary>
        /// Unlinked is 0, and One to Seven take 1 to 7 in order, so the int form of each member is
        /// its link number.
        /// </summary>
        Unlinked = 0,
        One,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven
    }

    internal enum ColorTransformMode
    {
        HSL = 0,
        HSB = 1
    }

    internal enum AdBarsAutoScaleMode
    {
        NONE = 0,
        AUTO = 3
    }

    #endregion // Chart

    /// <summary>
    /// Property names raised in AdPropertyChangedEventArgs.State.
    /// </summary>
    internal static class PN
    {
        /// <summary>
        /// Each value is spelled exactly like its constant's name, and string equality against
        /// State is case sensitive.
        /// </summary>
        internal const string ShowDeltasMode = "ShowDeltasMode";
        internal const string ShowSelectedDeltaAbsorptionOnly = "ShowSelectedDeltaAbsorptionOnly";
    }
}
