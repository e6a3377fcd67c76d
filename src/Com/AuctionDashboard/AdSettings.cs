/*
 * Holds the indicator's user settings: a root object with eight nested groups of lock-guarded
 * properties, each group an AbstractAdSettings. The group setters share one pattern. Under
 * ThreadLock they return early when the assigned value equals the stored one, then store it, some
 * through GetRangeLimitedValue or a Restrict helper. After releasing the lock they raise a
 * group-specific event that carries the property name and the stored value. The root passes Ad to
 * every group on Initialize and disposes them on Dispose, finds a group by type, and deep-copies
 * itself through XML. It also keeps a string dictionary and raises Serializing before writing XML.
 * Initialize must run before AddSerialized or RemoveSerialized, which throw while Ad is null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;

using Com.CalriNo.Util;

using NinjaTrader.Gui.Chart;

using Com.AuctionDashboard.UI;

namespace Com.AuctionDashboard
{
    /// <summary>
    /// These are the settings (Properties).
    /// </summary>
    public sealed class AdSettings : AbstractAdSettings
    {
        // implement AbstractAdSettings...

        #region FLAGS

        #region Fields

        [NonSerialized]
        private bool isDesignTime;

        /// <summary>
        /// Set once by the design-mode constructor and writable afterwards through ResetDefaults.
        /// Unlike isDesignTime it can change after construction. Both flags are read and written
        /// only under ThreadLock.
        /// </summary>
        [NonSerialized]
        private bool resetDefaults;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// There is no setter. The only assignment is in the AdSettings(bool) constructor, so this
        /// is true for objects built through that constructor and false for objects made with the
        /// parameterless constructor.
        /// </summary>
        internal bool IsDesignTime
        {
            get
            {
                lock( ThreadLock ) {
                    return isDesignTime;
                }
            }
        }

        /// <summary>
        /// Guarded by ThreadLock on both sides. Within this class it is read only by the debug log
        /// in OnInitialize and by ToString, so changing it here has no effect on the groups
        /// themselves.
        /// </summary>
        internal bool ResetDefaults
        {
            get
            {
                lock( ThreadLock ) {
                    return resetDefaults;
                }
            }
            set
            {
                lock( ThreadLock ) {
                    resetDefaults = value;
                }
            }
        }

        #endregion // Properties

        #endregion // FLAGS

        #region SUB SETTINGS

        #region Fields

        /// <summary>
        /// The eight groups are created eagerly with their own field defaults, so every group
        /// exists before Initialize is called. OnInitialize, OnDispose, Clone and
        /// GetSettingsObjectOfType all act on whatever objects these fields hold at the moment they
        /// run.
        /// </summary>
        private AuctionVisualizerSettings av = new AuctionVisualizerSettings();

        private FilterSettings filter = new FilterSettings();

        private StrategiesSettings strategies = new StrategiesSettings();

        private DeltasSettings deltas = new DeltasSettings();

        private BarsSettings bars = new BarsSettings();

        private SessionProfilesSettings sessionProfiles = new SessionProfilesSettings();

        private ChartSettings chart = new ChartSettings();

        private OneClickChartTradingSettings oneClickChartTrading = new OneClickChartTradingSettings();

        #endregion // Fields

        #region Properties

        /// <summary>
        /// The getter and setter only read or swap the group reference under ThreadLock and raise
        /// no event, and the same is true for the seven group properties below. A caller that kept
        /// a group obtained earlier goes on using that object after the field here is replaced.
        /// </summary>
        internal AuctionVisualizerSettings Av
        {
            get
            {
                lock( ThreadLock ) {
                    return av;
                }
            }
            set
            {
                lock( ThreadLock ) {
                    av = value;
                }
            }
        }

        /// <summary>
        /// Like Av: replacing the filter group here only swaps the reference under the lock;
        /// nothing in this setter initializes the new object or notifies anyone.
        /// </summary>
        internal FilterSettings Filter
        {
            get
            {
                lock( ThreadLock ) {
                    return filter;
                }
            }
            set
            {
                lock( ThreadLock ) {
                    filter = value;
                }
            }
        }

        /// <summary>
        /// Swaps the strategies group reference under the lock, with no event and no other side
        /// effect.
        /// </summary>
        internal StrategiesSettings Strategies
        {
            get
            {
                lock( ThreadLock ) {
                    return strategies;
                }
            }
            set
            {
                lock( ThreadLock ) {
                    strategies = value;
                }
            }
        }

        /// <summary>
        /// Swaps the deltas group reference under the lock, with no event.
        /// </summary>
        internal DeltasSettings Deltas
        {
            get
            {
                lock( ThreadLock ) {
                    return deltas;
                }
            }
            set
            {
                lock( ThreadLock ) {
                    deltas = value;
                }
            }
        }

        /// <summary>
        /// Swaps the bars group reference under the lock, with no event.
        /// </summary>
        internal BarsSettings Bars
        {
            get
            {
                lock( ThreadLock ) {
                    return bars;
                }
            }
            set
            {
                lock( ThreadLock ) {
                    bars = value;
                }
            }
        }

        /// <summary>
        /// Swaps the session profiles group reference under the lock, with no event.
        /// </summary>
        internal SessionProfilesSettings SessionProfiles
        {
            get 
            {
                lock( ThreadLock ) {
                    return sessionProfiles;
                }
            }
            set
            {
                lock( ThreadLock ) {
                    sessionProfiles = value;
                }
            }
        }

        /// <summary>
        /// Swaps the chart group reference under the lock, with no event.
        /// </summary>
        internal ChartSettings Chart
        {
            get
            {
                lock( ThreadLock ) {
                    return chart;
                }
            }
            set
            {
                lock( ThreadLock ) {
                    chart = value;
                }
            }
        }

        /// <summary>
        /// Swaps the one-click trading group reference under the lock, with no event.
        /// </summary>
        internal OneClickChartTradingSettings OneClickChartTrading
        {
            get 
            {
                lock( ThreadLock ) {
                    return oneClickChartTrading;
                }
            }
            set
            {
                lock( ThreadLock ) {
                    oneClickChartTrading = value;
                }
            }
        }

        #endregion // Properties

        #region Create / Init / Dispose

        /// <summary>
        /// Serialization constructor
        /// </summary>
        public AdSettings()
        {
        }

        /// <summary>
        /// OnDesignMode constructor
        /// </summary>
        internal AdSettings( bool resetDefaults )
            : this()
        {
            // This runs after the parameterless constructor (through this()), so the group fields
            // already hold fresh default objects. It then marks the object as design time and
            // records the reset request, both inside one lock so a reader never sees one flag set
            // without the other.
            lock( ThreadLock ) {
                isDesignTime = true;
                this.resetDefaults = resetDefaults;
            }
        }

        #endregion // Create / Init / Dispose

        #region Abstract Base Class

        /// <summary>
        /// Gives each group the same Ad reference, in field order, while holding ThreadLock, so no
        /// swap through the group properties can interleave with the initialization sequence.
        /// </summary>
        protected override void OnInitialize()
        {
            lock( ThreadLock ) {
                av.Initialize( Ad );
                filter.Initialize( Ad );
                strategies.Initialize( Ad );
                deltas.Initialize( Ad );
                bars.Initialize( Ad );
                sessionProfiles.Initialize( Ad );
                chart.Initialize( Ad );
                oneClickChartTrading.Initialize( Ad );
            }

            // The log runs after the lock is released. IsDesignTime and ResetDefaults each take
            // ThreadLock again on their own to read the flags.
            Logger.LogAndPrint( ManagedLogger.LogLevel.Debug, "AdSettings.OnInitialize(): IsDesignTime=", IsDesignTime, ", ResetDefaults=", ResetDefaults );
        }

        /// <summary>
        /// Nulls both event backing fields first, so handlers registered so far are no longer
        /// reachable from this object. It then disposes the eight groups in the same order
        /// OnInitialize set them up. The group fields keep pointing at the disposed objects
        /// afterwards.
        /// </summary>
        protected override void OnDispose()
        {
            lock( ThreadLock ) {
                serializingEventHandler = null;
                postPropertyChangedEventHandler = null;

                av.Dispose();
                filter.Dispose();
                strategies.Dispose();
                deltas.Dispose();
                bars.Dispose();
                sessionProfiles.Dispose();
                chart.Dispose();
                oneClickChartTrading.Dispose();
            }
        }

        /// <summary>
        /// gets the AbstractAdSettings object of type, else throws ArgumentException
        /// </summary>
        /// <param name="type"></param>
        /// <returns>the AbstractAdSettings reference of type</returns>
        internal AbstractAdSettings GetSettingsObjectOfType( Type type )
        {
            // Uses exact type equality, so only the eight nested group types match. A derived
            // type, AdSettings itself, or a null type (null equals none of the typeof values) all
            // fall through to the ArgumentException. Example: typeof(ChartSettings) returns the
            // chart field as it stands at the moment of the call.
            lock( ThreadLock ) {
                if( type == typeof( AuctionVisualizerSettings ) )
                    return av ;
                if( type == typeof( FilterSettings ) )
                    return filter;
                if( type == typeof( StrategiesSettings ) )
                    return strategies;
                if( type == typeof( DeltasSettings ) )
                    return deltas;
                if( type == typeof( BarsSettings ) )
                    return bars;
                if( type == typeof( SessionProfilesSettings ) )
                    return sessionProfiles;
                if( type == typeof( ChartSettings ) )
                    return chart;
                if( type == typeof( OneClickChartTradingSettings ) )
                    return oneClickChartTrading;

                // Reached for any type not listed above. The message includes the type text so the
                // unexpected argument shows up in logs.
                throw new ArgumentException( "AdSettings.GetSettingsObject: unknown AbstractAdSettings type: " + type + ".", "type" );
            }
        }

        #endregion // Abstract Base Class

        #region Clone

        /// <summary>
        /// Deep-copies by writing this object to an in-memory XML stream and reading it back with
        /// an XmlSerializer for the runtime type, all while ThreadLock is held. Only what the XML
        /// round trip carries reaches the copy, and the copy has not been through Initialize here.
        /// </summary>
        internal AdSettings Clone()
        {
            lock( ThreadLock ) {
                XmlSerializer serializer = new XmlSerializer( GetType() );
                using( MemoryStream writeMs = new MemoryStream() ) {

                    // Writing goes through the WriteXml override, so any Serializing subscribers
                    // on this instance run during Clone, while ThreadLock is still held by this
                    // method.
                    serializer.Serialize( writeMs, this );

                    // ToArray copies the written bytes, and the second stream is opened
                    // non-writable for the deserializer. Both streams are disposed by their using
                    // blocks before the copy is returned.
                    using( MemoryStream readMs = new MemoryStream( writeMs.ToArray(), false ) ) {
                        AdSettings clone = (AdSettings)serializer.Deserialize( readMs );

                        // The copy starts with an empty serialized dictionary whatever this
                        // instance holds, so values stored through AddSerialized are not carried
                        // into it.
                        clone.serialized.Clear();
                        return clone;
                    }
                }
            }
        }

        #endregion // Clone

        #endregion // SUB SETTINGS

        #region MAIN SETTINGS

        #region Fields

        /// <summary>
        /// Extra string key/value pairs kept beside the typed properties. Keys are unique; a second
        /// AddSerialized with the same key overwrites the first. All access goes through the three
        /// methods below, each under ThreadLock.
        /// </summary>
        private SerializableDictionary<string, string> serialized = new SerializableDictionary<string, string>();

        #endregion // Fields

        #region Methods

        /// <summary>
        /// Throws InvalidOperationException until Initialize has set Ad. A null key is ignored
        /// without error. A null value leaves any existing entry under that key untouched rather
        /// than removing it: AddSerialized("k","a") followed by AddSerialized("k",null) still
        /// leaves "a" stored.
        /// </summary>
        internal void AddSerialized( string key, string value )
        {
            lock( ThreadLock ) {
                if( Ad == null )
                    throw new InvalidOperationException( "AdSettings.AddSerialized: AdSettings has not been Initialized. key=" + key + "." );

                if( key == null ) return;
                else if( value != null ) {
                    serialized[key] = value;
                }
            }
        }

        /// <summary>
        /// Unlike the add and remove methods it does not check Ad, so lookups work before
        /// Initialize. A null key returns false with value set to null; otherwise the dictionary's
        /// TryGetValue decides both the result and the out value.
        /// </summary>
        internal bool TryGetSerialized( string key, out string value )
        {
            lock( ThreadLock ) {
                if( key == null ) {
                    value = null;
                    return false;
                } else {
                    return serialized.TryGetValue( key, out value );
                }
            }
        }

        /// <summary>
        /// Throws before Initialize, like AddSerialized. Returns false for a null key or a key that
        /// is not present, and true only when an entry was actually removed.
        /// </summary>
        internal bool RemoveSerialized( string key )
        {
            lock( ThreadLock ) {
                if( Ad == null )
                    throw new InvalidOperationException( "AdSettings.RemoveSerialized: AdSettings has not been Initialized. key=" + key + "." );

                if( key == null ) return false;
                else return serialized.Remove( key );
            }
        }

        #endregion // Methods

        #region Events

        #region Serializing

        /// <summary>
        /// Backing delegate for Serializing. The add and remove accessors lock on the instance
        /// through MethodImplOptions.Synchronized rather than taking ThreadLock, and OnDispose sets
        /// it to null.
        /// </summary>
        [NonSerialized]
        private EventHandler serializingEventHandler;

        /// <summary>
        /// Raised before the settings are serialized allowing other objects to take care of serialization themselves.
        /// This object will serialize after event and keep remaining (XmlIgnored) settings in  Serialized <dictionary>.
        /// </summary>
        internal event EventHandler Serializing
        {
            // Although there are no sender data for EventHandler sub-settings...
            // MUST register, and raise events in this, the Parent so that the SubSettings are not
            // effectively serialized twice. And really keep for convention also since registration
            // and raising (usually) occur at the Parent level.

            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                serializingEventHandler += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                serializingEventHandler -= value;
            }
        }

        public override void WriteXml( XmlWriter writer )
        {
            // Copying the field once means a concurrent remove that sets it to null cannot slip in
            // between the null check and the call. Combined delegates are immutable, so the copy
            // is a fixed list for this one raise.
            EventHandler h = serializingEventHandler;

            Logger.LogAndPrint( ManagedLogger.LogLevel.Debug, "AdSettings.WriteXml (will raise). Handler=", h, "." );
            // Subscribers run synchronously on the serializing thread before anything is written,
            // so settings they change are already in place when the base writes.
            if( h != null ) {
                h( this, EventArgs.Empty );
            }

            // Must stay after the event, so the base writes only after every Serializing
            // subscriber has done its part.
            base.WriteXml( writer );
        }

        #endregion // Serializing

        #region PostPropertyChanged

        /// <summary>
        /// Wraps the property name and new value in one AdPropertyView.PropertyValue and passes it
        /// as the payload to the generic base. The class adds no members of its own.
        /// </summary>
        internal class PostPropertyChangedEventArgs : AbstractAdEventArgs<AdPropertyView.PropertyValue>
        {
            internal PostPropertyChangedEventArgs( string propertyName, object newValue )
                : base( new AdPropertyView.PropertyValue( propertyName, newValue ) )
            {
            }
        }

        /// <summary>
        /// Backing delegate for PostPropertyChanged. Handlers are combined and removed under the
        /// instance lock by the accessors below, and OnDispose clears it.
        /// </summary>
        [NonSerialized]
        private EventHandler<PostPropertyChangedEventArgs> postPropertyChangedEventHandler;

        /// <summary>
        /// Raised after the property has been changed, well, after it has been assigned to the private Fields
        /// </summary>
        /// <remarks>
        /// Raise by calling InvokePostPropertyChangedEvent().
        /// </remarks>
        internal event EventHandler<PostPropertyChangedEventArgs> PostPropertyChanged
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                postPropertyChangedEventHandler += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                postPropertyChangedEventHandler -= value;
            }
        }

        /// <summary>
        /// Reads Ad once into a local so the null check and the dispatch see the same object. While
        /// Ad is null nothing is dispatched and the call returns silently. Otherwise the sender, a
        /// fresh args object and the current delegate go to AdEvents.DispatchEvent. Because the
        /// delegate is read at call time, handlers added after this point are not part of that
        /// dispatch.
        /// </summary>
        internal void InvokePostPropertyChangedEvent( AbstractAdSettings sender, string propertyName, object newValue )
        {
            NinjaTrader.Indicator.AuctionDashboard ad = Ad;
            if( ad != null ) {
                ad.AdEvents.DispatchEvent<PostPropertyChangedEventArgs>( sender, new PostPropertyChangedEventArgs( propertyName, newValue ), postPropertyChangedEventHandler, false );
            }
        }

        #endregion // PostPropertyChanged

        #endregion // Events

        #region Overrides

        public override string ToString()
        {
            // A diagnostic string built from the two flags and, when Ad is set, Ad.GetToString;
            // while Ad is null the text contains Ad=null instead.
            return "AdSettings[IsDesignTime=" + IsDesignTime + ", ResetDefaults=" + ResetDefaults + ( Ad == null ? "Ad=null" : "Ad=" + Ad.GetToString) + "]";
        }

        #endregion // Overrides

        #region AuctionVisualizer

        /// <summary>
        /// Visualizer group: visibility switches, level II and inside-auction display, digit
        /// counts, auto-reset policy and timing. Its setters raise AdAvEventArgs events, and the
        /// state passed (VisibilityChanged, SizesChanged, IaPolicyChanged and so on) is what
        /// listeners see. A new property has to be given the state that matches its concern.
        /// </summary>
        public class AuctionVisualizerSettings : AbstractAdSettings
        {
            public AuctionVisualizerSettings()
            {
                // With the current defaults, Volume and Text|Profiles, both helpers return their
                // input unchanged. This line only matters if a default is edited to a value the
                // helpers reject.
                iaCumVolumesDisplay = RestrictVolumeDisplayMode( iaCumVolumesDisplay );
                iaCumVolumesBarDisplayMode = RestrictBarDisplayMode( iaCumVolumesBarDisplayMode );
            }

            /// <summary>
            /// Repeats the two restrictions after the base has read stored values, so a loaded
            /// value outside the allowed set falls back to the helper default. Example: a stored
            /// IaCumVolumesBarDisplayMode of Profiles|TrueAuctionDeltaAtPrice (0x06) becomes
            /// Text|Profiles (0x03).
            /// </summary>
            public override void ReadXml( XmlReader reader )
            {
                base.ReadXml( reader );

                iaCumVolumesDisplay = RestrictVolumeDisplayMode( iaCumVolumesDisplay );
                iaCumVolumesBarDisplayMode = RestrictBarDisplayMode( iaCumVolumesBarDisplayMode );
            }

            #region Av

            #region QuickHide

            /// <summary>
            /// Starts false. The ShowLii, ShowIa and ShowLiiUpdates setters also clear it inside
            /// their own locks, without a QuickHide event.
            /// </summary>
            private bool quickHide = false;

            /// <summary>
            /// Raises VisibilityChanged after the lock is released, so handlers do not run while
            /// this setter holds ThreadLock. The payload reads quickHide at that later moment.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool QuickHide
            {
                get
                {
                    lock( ThreadLock ) {
                        return quickHide;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        // The early return means assigning the stored value again raises no event;
                        // only real changes reach listeners.
                        if( quickHide == value )
                            return;
                        quickHide = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.VisibilityChanged ),
                        "QuickHide", quickHide );
                }
            }

            #endregion // QuickHide

            #region ShowLii

            private bool showLii = true;

            /// <summary>
            /// A change here also sets quickHide to false within the same lock, so toggling ShowLii
            /// always leaves quick-hide off. Only one event goes out, under the name ShowLii;
            /// listeners get no separate QuickHide notification.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowLii
            {
                get
                {
                    lock( ThreadLock ) {
                       return showLii;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showLii == value )
                            return;
                        showLii = value;
                        quickHide = false;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.VisibilityChanged ),
                        "ShowLii", showLii );
                }
            }

            #endregion // ShowLii

            #region ShowIa

            private bool showIa = true;

            [AdPropertyView( true, false, true )]
            internal bool ShowIa
            {
                get
                {
                    lock( ThreadLock ) {
                        return showIa;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showIa == value )
                            return;
                        showIa = value;
                        // The same silent quick-hide reset as ShowLii: a change clears quickHide
                        // and reports only ShowIa through VisibilityChanged.
                        quickHide = false;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.VisibilityChanged ),
                        "ShowIa", showIa );
                }
            }

            #endregion // ShowIa

            #endregion // Av

            #region Lii

            #region LiiDisplayMode

            /// <summary>
            /// Stored as an int rather than the LevelIiDisplayMode enum. The enum's NONE is both
            /// the default and the lower RangeLimit bound, and TicksImbalancesAndPotentials is the
            /// upper bound.
            /// </summary>
            private int liiDisplayMode = (int)LevelIiDisplayMode.NONE;

            /// <summary>
            /// Which lii stacked imbalances to show; currently a slider value 0-->2.
            /// </summary>
            [RangeLimit( (int)LevelIiDisplayMode.NONE, (int)LevelIiDisplayMode.TicksImbalancesAndPotentials )]
            [AdPropertyView( true, false, true )]
            internal int LiiDisplayMode
            {
                get
                {
                    return liiDisplayMode;
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiDisplayMode == value )
                            return;

                        // Stores whatever GetRangeLimitedValue returns for this name; the string
                        // equals the property name, as in every range-limited setter in this file.
                        // The early return compares the raw input, so an out-of-range assignment
                        // that limits back to the stored value still raises LiiDisplayChanged.
                        liiDisplayMode = GetRangeLimitedValue( "LiiDisplayMode", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.LiiDisplayChanged ),
                        "LiiDisplayMode", liiDisplayMode );
                }
            }

            #endregion // LiiDisplayMode

            #region ShowLiiUpdates

            /// <summary>
            /// The third visibility flag that clears quickHide. Like ShowLii and ShowIa, it reports
            /// through VisibilityChanged under its own name only.
            /// </summary>
            private bool showLiiUpdates = true;

            [AdPropertyView( true, false, true )]
            internal bool ShowLiiUpdates
            {
                get
                {
                    lock( ThreadLock ) {
                        return showLiiUpdates;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showLiiUpdates == value )
                            return;
                        showLiiUpdates = value;
                        quickHide = false;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.VisibilityChanged ),
                        "ShowLiiUpdates", showLiiUpdates );
                }
            }

            #endregion // ShowImbalancesUpdates

            #region LiiUpdatesAccumulate

            /// <summary>
            /// Reports LiiSettingsChanged rather than a visibility state; default true.
            /// </summary>
            private bool liiUpdatesAccumulate = true;

            [AdPropertyView( false, false, false )]
            internal bool LiiUpdatesAccumulate
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiUpdatesAccumulate;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiUpdatesAccumulate == value )
                            return;

                        liiUpdatesAccumulate = value;
                    }

                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.LiiSettingsChanged ),
                        "LiiUpdatesAccumulate", liiUpdatesAccumulate );
                }
            }

            #endregion // LiiUpdatesAccumulate

            #region LiiUpdateCumPolicy

            /// <summary>
            /// Defaults to ResetAfter, which is also the upper RangeLimit bound. ResetAtBarOpen is
            /// the lower bound, both from LevelIiUpdatingAccumulatedPolicy, a different enum from
            /// the AutoResetPolicy used by IaAutoResetPolicy.
            /// </summary>
            private int liiUpdateCumPolicy = (int)LevelIiUpdatingAccumulatedPolicy.ResetAfter;

            [AdPropertyView( false, false, false )]
            [RangeLimit( (int)LevelIiUpdatingAccumulatedPolicy.ResetAtBarOpen, (int)LevelIiUpdatingAccumulatedPolicy.ResetAfter )]
            internal int LiiUpdateCumPolicy
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiUpdateCumPolicy;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiUpdateCumPolicy == value )
                            return;

                        liiUpdateCumPolicy = GetRangeLimitedValue( "LiiUpdateCumPolicy", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.LiiSettingsChanged ),
                        "LiiUpdateCumPolicy", liiUpdateCumPolicy );
                }
            }

            #endregion // LiiUpdateCumPolicy

            #region ShowLiiMaxTouches

            private bool showLiiMaxTouches = false;

            /// <summary>
            /// Reports LiiSettingsChanged, whereas the two touch-scaling flags below report
            /// LiiDisplayChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowLiiMaxTouches
            {
                get
                {
                    lock( ThreadLock ) {
                        return showLiiMaxTouches;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showLiiMaxTouches == value )
                            return;
                        showLiiMaxTouches = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.LiiSettingsChanged ),
                        "ShowLiiMaxTouches", showLiiMaxTouches );
                }
            }

            #endregion // ShowLiiMaxTouches

            #region LiiInsideTouchesMode

            /// <summary>
            /// The default 3 and the RangeLimit -1..3 match the span of the LiiInsideTouchesMode
            /// enum declared near the end of AdSettings: -1 is None and 3 is LeftBehindAskBidDepth.
            /// The property holds an int, so comparisons with the enum need a cast.
            /// </summary>
            private int liiInsideTouchesMode = 3;

            [RangeLimit( -1, 3 )]
            [AdPropertyView( true, false, true )]
            internal int LiiInsideTouchesMode
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiInsideTouchesMode;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiInsideTouchesMode == value )
                            return;

                        liiInsideTouchesMode = GetRangeLimitedValue( "LiiInsideTouchesMode", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.LiiSettingsChanged ),
                        "LiiInsideTouchesMode", liiInsideTouchesMode );
                }
            }

            #endregion // LiiInsideTouchesMode

            #region LiiScaleTouches

            private bool liiScaleTouches = false;

            /// <summary>
            /// Reports LiiDisplayChanged, like LiiScaleLooksTouches below and LiiDisplayMode above;
            /// default false.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool LiiScaleTouches
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiScaleTouches;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiScaleTouches == value )
                            return;
                        liiScaleTouches = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.LiiDisplayChanged ),
                        "LiiScaleTouches", liiScaleTouches );
                }
            }

            #endregion // LiiScaleTouches

            #region LiiScaleLooksTouches

            private bool liiScaleLooksTouches = false;

            /// <summary>
            /// A separate flag from LiiScaleTouches with its own field. Both default to false and
            /// both report LiiDisplayChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool LiiScaleLooksTouches
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiScaleLooksTouches;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiScaleLooksTouches == value )
                            return;
                        liiScaleLooksTouches = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.LiiDisplayChanged ),
                        "LiiScaleLooksTouches", liiScaleLooksTouches );
                }
            }

            #endregion // LiiScaleLooksTouches

            #region LiiVolumeDigits

            /// <summary>
            /// Default 4 within 3..12. Its setter raises SizesChanged, the state used by every
            /// digit-count setting in this group.
            /// </summary>
            private int liiVolumeDigits = 4;

            [AdPropertyView( false, true, true )]
            [RangeLimit( 3, 12 )]
            internal int LiiVolumeDigits
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiVolumeDigits;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiVolumeDigits == value )
                            return;

                        liiVolumeDigits = GetRangeLimitedValue( "LiiVolumeDigits", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.SizesChanged ),
                        "LiiVolumeDigits", liiVolumeDigits );
                }
            }

            #endregion // LiiVolumeDigits

            #region LiiVolumeChangeDigits

            /// <summary>
            /// Default 3, the lowest value its RangeLimit allows; it also reports SizesChanged.
            /// </summary>
            private int liiVolumeChangeDigits = 3;

            [RangeLimit( 3, 12 )]
            [AdPropertyView( false, true, true )]
            internal int LiiVolumeChangeDigits
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiVolumeChangeDigits;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiVolumeChangeDigits == value )
                            return;

                        liiVolumeChangeDigits = GetRangeLimitedValue( "LiiVolumeChangeDigits", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.SizesChanged ),
                        "LiiVolumeChangeDigits", liiVolumeChangeDigits );
                }
            }

            #endregion // LiiVolumeRatioDigits

            #endregion // Lii

            #region Ia

            #region UnderlineIaInsideVolumes

            private bool underlineIaInsideVolumes = true;

            /// <summary>
            /// Reports IaSettingsChanged, as does UnderlineIaDeltaMaxChanges below; both default to
            /// true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool UnderlineIaInsideVolumes
            {
                get
                {
                    lock( ThreadLock ) {
                        return underlineIaInsideVolumes;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( underlineIaInsideVolumes == value )
                            return;
                        underlineIaInsideVolumes = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaSettingsChanged ),
                        "UnderlineIaInsideVolumes", underlineIaInsideVolumes );
                }
            }

            #endregion // UnderlineIaInsideVolumes

            #region UnderlineIaDeltaMaxChanges

            private bool underlineIaDeltaMaxChanges = true;

            [AdPropertyView( true, false, true )]
            internal bool UnderlineIaDeltaMaxChanges
            {
                get
                {
                    lock( ThreadLock ) {
                        return underlineIaDeltaMaxChanges;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( underlineIaDeltaMaxChanges == value )
                            return;
                        underlineIaDeltaMaxChanges = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaSettingsChanged ),
                        "UnderlineIaDeltaMaxChanges", underlineIaDeltaMaxChanges );
                }
            }

            #endregion // UnderlineIaDeltaMaxChanges

            #region IaRange

            /// <summary>
            /// Paired with IaRange below: both report IaRangeChanged. IaRange keeps its own stored
            /// value (default 50) whatever this flag holds; neither setter changes the other field.
            /// </summary>
            private bool iaRangeUnlimited = true;

            [AdPropertyView( false, false, false )]
            internal bool IaRangeUnlimited
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaRangeUnlimited;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaRangeUnlimited == value )
                            return;

                        iaRangeUnlimited = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaRangeChanged ),
                        "IaRangeUnlimited", iaRangeUnlimited );
                }
            }

            private int iaRange = 50;

            /// <summary>
            /// Range 2..256. With 50 stored, assigning 50 returns at once with no event. Assigning
            /// 300 passes the equality check, stores GetRangeLimitedValue's result and raises
            /// IaRangeChanged carrying that stored value.
            /// </summary>
            [AdPropertyView( false, false, false )]
            [RangeLimit( 2, 256 )]
            internal int IaRange
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaRange;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaRange == value )
                            return;

                        iaRange = GetRangeLimitedValue( "IaRange", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaRangeChanged ),
                        "IaRange", iaRange );
                }
            }

            #endregion // IaRange

            #region IaAccepted

            #region IaAcceptedDeltasReadjustOnLiftsLowers

            private bool iaAcceptedDeltasReadjustOnLiftsLowers = false;

            /// <summary>
            /// First of seven settings, through IaAutoResetOnlyAfterConsumedOrPulled, that all
            /// report IaPolicyChanged; default false.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool IaAcceptedDeltasReadjustOnLiftsLowers
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaAcceptedDeltasReadjustOnLiftsLowers;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaAcceptedDeltasReadjustOnLiftsLowers == value )
                            return;

                        iaAcceptedDeltasReadjustOnLiftsLowers = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaPolicyChanged ),
                        "IaAcceptedDeltasReadjustOnLiftsLowers", iaAcceptedDeltasReadjustOnLiftsLowers );
                }
            }

            #endregion // IaAccpetedDeltasReadjustOnLiftsLowers

            #region IaDeltasAwaitAcceptance

            private bool iaDeltasAwaitAcceptance = true;

            /// <summary>
            /// Default true; reports IaPolicyChanged.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool IaDeltasAwaitAcceptance
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaDeltasAwaitAcceptance;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaDeltasAwaitAcceptance == value )
                            return;

                        iaDeltasAwaitAcceptance = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaPolicyChanged ),
                        "IaDeltasAwaitAcceptance", iaDeltasAwaitAcceptance );
                }
            }

            #endregion // IaDeltasAwaitAcceptance

            #region IaDeltasReadjustOnLiftsLowers

            private bool iaDeltasReadjustOnLiftsLowers = false;

            /// <summary>
            /// Its own field, separate from IaAcceptedDeltasReadjustOnLiftsLowers above although
            /// the names are close; default false.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool IaDeltasReadjustOnLiftsLowers
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaDeltasReadjustOnLiftsLowers;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaDeltasReadjustOnLiftsLowers == value )
                            return;

                        iaDeltasReadjustOnLiftsLowers = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaPolicyChanged ),
                        "IaDeltasReadjustOnLiftsLowers", iaDeltasReadjustOnLiftsLowers );
                }
            }

            #endregion // IaDeltasReadjustOnLiftsLowers

            #region IaUseAutoReset

            private bool iaUseAutoReset = true;

            /// <summary>
            /// Default true. The auto-reset policy, timeout and consumed-or-pulled flag below are
            /// stored independently and are not cleared when this is turned off.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool IaUseAutoReset
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaUseAutoReset;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaUseAutoReset == value )
                            return;

                        iaUseAutoReset = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaPolicyChanged ),
                        "IaUseAutoReset", iaUseAutoReset );
                }
            }

            #endregion // IaUseAutoReset

            #region IaAutoResetPolicy

            /// <summary>
            /// Defaults to AutoResetPolicy.ResetAfter, which is the upper end of its RangeLimit,
            /// with ResetAtBarOpen at the lower end.
            /// </summary>
            private int iaAutoResetPolicy = (int)AutoResetPolicy.ResetAfter;

            [RangeLimit( (int)AutoResetPolicy.ResetAtBarOpen, (int)AutoResetPolicy.ResetAfter )]
            [AdPropertyView( false, false, false )]
            internal int IaAutoResetPolicy
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaAutoResetPolicy;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaAutoResetPolicy == value )
                            return;
                        iaAutoResetPolicy = GetRangeLimitedValue( "IaAutoResetPolicy", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaPolicyChanged ),
                        "IaAutoResetPolicy", iaAutoResetPolicy );
                }
            }

            #endregion // IaAutoResetPolicy

            #region IaAutoResetTimeoutMsecs

            /// <summary>
            /// Milliseconds, default 5000 (5 s). The upper bound 30 * 60 * 1000 evaluates to
            /// 1,800,000 ms, which is 30 minutes, and the lower bound 1 keeps it positive. The
            /// field is a long while the attribute arguments are int expressions.
            /// </summary>
            private long iaAutoResetTimeoutMsecs = 5000;

            [RangeLimit( 1, 30 * 60 * 1000 )]
            [AdPropertyView( false, false, false )]
            internal long IaAutoResetTimeoutMsecs
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaAutoResetTimeoutMsecs;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaAutoResetTimeoutMsecs == value )
                            return;

                        iaAutoResetTimeoutMsecs = GetRangeLimitedValue( "IaAutoResetTimeoutMsecs", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaPolicyChanged ),
                        "IaAutoResetTimeoutMsecs", iaAutoResetTimeoutMsecs );
                }
            }

            #endregion // IaAutoResetTimeoutMsecs

            #region IaAutoResetOnlyAfterConsumedOrPulled

            private bool iaAutoResetOnlyAfterConsumedOrPulled = true;

            /// <summary>
            /// Default true; reports IaPolicyChanged like the rest of the accepted-auction group.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool IaAutoResetOnlyAfterConsumedOrPulled
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaAutoResetOnlyAfterConsumedOrPulled;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaAutoResetOnlyAfterConsumedOrPulled == value )
                            return;

                        iaAutoResetOnlyAfterConsumedOrPulled = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaPolicyChanged ),
                        "IaAutoResetOnlyAfterConsumedOrPulled", iaAutoResetOnlyAfterConsumedOrPulled );
                }
            }

            #endregion // IaAutoResetOnlyAfterConsumedOrPulled

            #endregion // IaAccepted

            #region DimIaActivityResets

            private bool dimIaActivityResets = true;

            /// <summary>
            /// Reports IaSettingsChanged; default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool DimIaActivityResets
            {
                get
                {
                    lock( ThreadLock ) {
                        return dimIaActivityResets;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( dimIaActivityResets == value )
                            return;
                        dimIaActivityResets = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaSettingsChanged ),
                    "DimIaActivityResets", dimIaActivityResets );
                }
            }

            #endregion // DimIaActivityResets
            
            #region IaTrade

            #region ShowIaTradeVolume

            private bool showIaTradeVolume = true;

            /// <summary>
            /// Reports VisibilityChanged like ShowLii, but unlike ShowLii, ShowIa and
            /// ShowLiiUpdates this setter leaves quickHide alone.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowIaTradeVolume
            {
                get
                {
                    lock( ThreadLock ) {
                        return showIaTradeVolume;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showIaTradeVolume == value )
                            return;
                        showIaTradeVolume = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.VisibilityChanged ),
                        "ShowIaTradeVolume", showIaTradeVolume );
                }
            }

            #endregion // ShowIaTradeVolume

            #region IaTradesAccumulate

            private bool iaTradesAccumulate = true;

            /// <summary>
            /// Reports IaSettingsChanged rather than a policy state; default true.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool IaTradesAccumulate
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaTradesAccumulate;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaTradesAccumulate == value )
                           return;

                        iaTradesAccumulate = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaSettingsChanged ),
                        "IaTradesAccumulate", iaTradesAccumulate );
                }
            }

            #endregion // IaTradesAccumulate

            #endregion // IaTrade

            #region IaCum

            #region ShowIaCumVolumes

            private bool showIaCumVolumes = true;

            /// <summary>
            /// Another VisibilityChanged flag that does not touch quickHide; default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowIaCumVolumes
            {
                get
                {
                    lock( ThreadLock ) {
                        return showIaCumVolumes;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showIaCumVolumes == value )
                            return;
                        showIaCumVolumes = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.VisibilityChanged ),
                        "ShowIaCumVolumes", showIaCumVolumes );
                }
            }

            #endregion // ShowIaCumVolumes

            #region IaCumVolumesUseTrueAuctionBalance

            private bool iaCumVolumesUseTrueAuctionBalance = false;

            /// <summary>
            /// Default false; reports IaSettingsChanged.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool IaCumVolumesUseTrueAuctionBalance
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaCumVolumesUseTrueAuctionBalance;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaCumVolumesUseTrueAuctionBalance == value )
                            return;
                        iaCumVolumesUseTrueAuctionBalance = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaSettingsChanged ),
                        "IaCumVolumesUseTrueAuctionBalance", iaCumVolumesUseTrueAuctionBalance );
                }
            }

            #endregion // IaCumVolumesUseTrueAuctionBalance

            #region IaCumVolumesDisplay

            /// <summary>
            /// Holds exactly one VolumeDisplayMode member. RestrictVolumeDisplayMode, applied in
            /// the setter, the constructor and ReadXml, turns anything else, for example
            /// Volume|Delta (0x06), into Volume.
            /// </summary>
            private VolumeDisplayMode iaCumVolumesDisplay = VolumeDisplayMode.Volume;

            [AdPropertyView( true, false, true )]
            internal VolumeDisplayMode IaCumVolumesDisplay
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaCumVolumesDisplay;
                    }
                }
                set 
                {
                    lock( ThreadLock ) {
                        if( iaCumVolumesDisplay == value )
                            return;

                        // Have to use only flags that I designed.
                        iaCumVolumesDisplay = RestrictVolumeDisplayMode( value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaSettingsChanged ),
                        "IaCumVolumesDisplay", iaCumVolumesDisplay );
                }
            }

            #endregion // DisplayMode

            #region IaCumVolumesProfileStyle

            /// <summary>
            /// The RangeLimit uses the int constants of the nested ProfileStyle class, Bars 0 to
            /// SegmentsColoredBars 2, so InSessionBar (3) cannot be stored here. The default is the
            /// upper bound, 2.
            /// </summary>
            private int iaCumVolumesProfileStyle = (int)ProfileStyle.SegmentsColoredBars;

            [AdPropertyView( true, false, true )]
            [RangeLimit( (int)ProfileStyle.Bars, (int)ProfileStyle.SegmentsColoredBars )]
            internal int IaCumVolumesProfileStyle
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaCumVolumesProfileStyle;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaCumVolumesProfileStyle == value )
                            return;

                        iaCumVolumesProfileStyle = GetRangeLimitedValue( "IaCumVolumesProfileStyle", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaSettingsChanged ),
                        "IaCumVolumesProfileStyle", iaCumVolumesProfileStyle );
                }
            }

            #endregion // IaCumVolumesProfileStyle

            #region IaCumVolumesBarDisplayMode

            /// <summary>
            /// Default Text|Profiles (0x03), one of the four combinations RestrictBarDisplayMode
            /// accepts. Any other assigned combination is replaced by that same 0x03.
            /// </summary>
            private BarDisplayMode iaCumVolumesBarDisplayMode = BarDisplayMode.Text | BarDisplayMode.Profiles;

            [AdPropertyView( true, false, true )]
            internal BarDisplayMode IaCumVolumesBarDisplayMode
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaCumVolumesBarDisplayMode;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaCumVolumesBarDisplayMode == value )
                            return;

                        // Have to use only flags that I designed.
                        iaCumVolumesBarDisplayMode = RestrictBarDisplayMode( value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaSettingsChanged ),
                        "IaCumVolumesBarDisplayMode", iaCumVolumesBarDisplayMode );
                }
            }

            #endregion // IaCumVolumesBarDisplayMode

            #endregion // IaCum

            #region IaDigits

            #region IaInsideVolumeDigits

            /// <summary>
            /// Default 4 within 3..12; reports SizesChanged.
            /// </summary>
            private int iaInsideVolumeDigits = 4;

            [AdPropertyView( false, true, true )]
            [RangeLimit( 3, 12 )]
            internal int IaInsideVolumeDigits
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaInsideVolumeDigits;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaInsideVolumeDigits == value )
                            return;

                        iaInsideVolumeDigits = GetRangeLimitedValue( "IaInsideVolumeDigits", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.SizesChanged ),
                        "IaInsideVolumeDigits", iaInsideVolumeDigits );
                }
            }

            #endregion // IaInsideVolumeDigits

            #region IaTradesVolumeDigits

            /// <summary>
            /// Default 3, the minimum allowed; reports SizesChanged.
            /// </summary>
            private int iaTradeVolumeDigits = 3;

            [AdPropertyView( false, true, true )]
            [RangeLimit( 3, 12 )]
            internal int IaTradeVolumeDigits
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaTradeVolumeDigits;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaTradeVolumeDigits == value )
                            return;

                        iaTradeVolumeDigits = GetRangeLimitedValue( "IaTradeVolumeDigits", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.SizesChanged ),
                        "IaTradeVolumeDigits", iaTradeVolumeDigits );
                }
            }

            #endregion // IaTradeVolumeDigits

            #region IaDeltaDigits

            /// <summary>
            /// Default 4 within 3..12; reports SizesChanged.
            /// </summary>
            private int iaDeltaDigits = 4;

            [AdPropertyView( false, true, true )]
            [RangeLimit( 3, 12 )]
            internal int IaDeltaDigits
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaDeltaDigits;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaDeltaDigits == value )
                            return;

                        iaDeltaDigits = GetRangeLimitedValue( "IaDeltaDigits", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.SizesChanged ),
                        "IaDeltaDigits", iaDeltaDigits );
                }
            }

            #endregion // IaDeltaDigits

            #region IaDeltaAbsorptionDigits

            private int iaCumVolumeDigits = 4;

            /// <summary>
            /// Default 4 within 3..12; reports SizesChanged like the other digit counts.
            /// </summary>
            [AdPropertyView( false, true, true )]
            [RangeLimit( 3, 12 )]
            internal int IaCumVolumeDigits
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaCumVolumeDigits;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaCumVolumeDigits == value )
                            return;

                        iaCumVolumeDigits = GetRangeLimitedValue( "IaCumVolumeDigits", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.SizesChanged ),
                        "IaCumVolumeDigits", iaCumVolumeDigits );
                }
            }

            #endregion // IaCumVolumeDigits

            #endregion // IaDigits

            #region IaCumVolumeCalcs

            #region ShowIaCumVolumeDeltaStrength

            private bool showIaCumVolumeDeltaStrength = true;

            /// <summary>
            /// Default true; reports IaSettingsChanged, as does ShowIaCumVolumeAbsorptionMarkers
            /// below.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowIaCumVolumeDeltaStrength
            {
                get
                {
                    lock( ThreadLock ) {
                        return showIaCumVolumeDeltaStrength;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showIaCumVolumeDeltaStrength == value )
                            return;
                        showIaCumVolumeDeltaStrength = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaSettingsChanged ),
                        "ShowIaCumVolumeDeltaStrength", showIaCumVolumeDeltaStrength );
                }
            }

            #endregion // ShowIaCumVolumeDeltaStrength

            #region ShowIaCumVolumeAbsorptionMarkers

            private bool showIaCumVolumeAbsorptionMarkers = true;

            /// <summary>
            /// Default true; reports IaSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowIaCumVolumeAbsorptionMarkers
            {
                get
                {
                    lock( ThreadLock ) {
                        return showIaCumVolumeAbsorptionMarkers;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showIaCumVolumeAbsorptionMarkers == value )
                            return;
                        showIaCumVolumeAbsorptionMarkers = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaSettingsChanged ),
                        "ShowIaCumVolumeAbsorptionMarkers", showIaCumVolumeAbsorptionMarkers );
                }
            }

            #endregion // ShowIaCumVolumeAbsorptionMarkers

            #endregion // IaCumVolumeCalcs

            #region IaDisplayMode

            /// <summary>
            /// Default 1, the upper end of 0..1. The setter is the only one that raises
            /// IaDisplayModeChanged.
            /// </summary>
            private int iaDisplayMode = 1;

            /// <summary>
            /// How the Ia is drawn: as Chart Values or Top of Window.
            /// </summary>
            [RangeLimit( 0, 1 )]
            [AdPropertyView( true, false, true )]
            internal int IaDisplayMode
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaDisplayMode;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaDisplayMode == value ) return;

                        iaDisplayMode = GetRangeLimitedValue( "IaDisplayMode", value );

                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.IaDisplayModeChanged ),
                        "IaDisplayMode", iaDisplayMode );
                }
            }

            #endregion // IaDisplayMode

            #endregion // Ia

            #region EventLingerMsecs

            /// <summary>
            /// Milliseconds, default 1250. Its bounds, 1 to 1,800,000, are the same as
            /// IaAutoResetTimeoutMsecs. It is the only setter that raises EventLingerChanged.
            /// </summary>
            private long eventLingerMsecs = 1250L;

            [RangeLimit( 1L, 30 * 60 * 1000 )]
            [AdPropertyView( true, false, true )]
            internal long EventLingerMsecs
            {
                get
                {
                    lock( ThreadLock ) {
                        return eventLingerMsecs;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( eventLingerMsecs == value )
                            return;
                        eventLingerMsecs = GetRangeLimitedValue( "EventLingerMsecs", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.EventLingerChanged ),
                        "EventLingerMsecs", eventLingerMsecs );
                }
            }

            #endregion // EventLingerMsecs

            #region RefreshRate

            /// <summary>
            /// Default 400 within 1..1,800,000. It is the only setter that reports
            /// RefreshRateChanged.
            /// </summary>
            private int refreshRate = 400;

            [AdPropertyView( true, false, true )]
            [RangeLimit( 1, 30 * 60 * 1000)]
            internal int RefreshRate
            {
                get
                {
                    lock( ThreadLock ) {
                        return refreshRate;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( refreshRate == value )
                            return;
                        refreshRate = GetRangeLimitedValue( "RefreshRate", value );
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.RefreshRateChanged ),
                        "RefreshRate", refreshRate );
                }
            }

            #endregion // RefreshRate

            #region AutoAdjustTimingsOnReplay

            private bool autoAdjustTimingsOnReplay = true;

            /// <summary>
            /// Default true. It has its own event state, AutoAdjustTimingsOnReplayChanged, used by
            /// no other setter.
            /// </summary>
            [AdPropertyView( true, false, false )]
            internal bool AutoAdjustTimingsOnReplay
            {
                get
                {
                    lock( ThreadLock ) {
                       return autoAdjustTimingsOnReplay;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( autoAdjustTimingsOnReplay == value )
                            return;

                        autoAdjustTimingsOnReplay = value;
                    }
                    InvokeEvent<AdAvEventArgsState>( new AdAvEventArgs( AdAvEventArgsState.AutoAdjustTimingsOnReplayChanged ),
                        "AutoAdjustTimingsOnReplay", autoAdjustTimingsOnReplay );
                }
            }

            #endregion // AutoAdjustTimingsOnReplay
        }

        #endregion // AuctionVisualizer

        #region Filter

        /// <summary>
        /// Main filter and level II filter settings, reported through AdFilterEventArgs as
        /// OnOffChanged, SizeChanged, UseAggregationChanged, FilterSettingsChanged or
        /// LiiFilterSettingsChanged depending on the property.
        /// </summary>
        public class FilterSettings : AbstractAdSettings
        {
            public FilterSettings()
            {
            }

            #region FilterOn

            private bool filterOn = false;

            /// <summary>
            /// Default false; the only setter that raises OnOffChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool FilterOn
            {
                get
                {
                    lock( ThreadLock ) {
                        return filterOn;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( filterOn == value )
                            return;
                        filterOn = value;
                    }
                    InvokeEvent<AdFilterEventArgsState>( new AdFilterEventArgs( AdFilterEventArgsState.OnOffChanged ),
                        "FilterOn", filterOn );
                }
            }

            #endregion // FilterOn

            #region FilterSize

            private long filterSize = 100;

            /// <summary>
            /// Default 100 within 2..99,999,999 and reports SizeChanged. LiiFilterSize has the same
            /// bounds but reports LiiFilterSettingsChanged.
            /// </summary>
            [AdPropertyView( false, false, false )]
            [RangeLimit( 2, 99999999 )]
            internal long FilterSize
            {
                get
                {
                    lock( ThreadLock ) {
                        return filterSize;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( filterSize == value )
                            return;

                        filterSize = GetRangeLimitedValue( "FilterSize", value );
                    }
                    InvokeEvent<AdFilterEventArgsState>( new AdFilterEventArgs( AdFilterEventArgsState.SizeChanged ),
                        "FilterSize", filterSize );
                }
            }

            #endregion // FilterSize

            #region FilterUseAggregation

            private bool useAggregation = true;

            /// <summary>
            /// The property and field are named UseAggregation, without the Filter prefix the
            /// region uses. Default true; it has its own UseAggregationChanged state.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool UseAggregation
            {
                get
                {
                    lock( ThreadLock ) {
                        return useAggregation;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( useAggregation == value )
                            return;
                        useAggregation = value;
                    }
                    InvokeEvent<AdFilterEventArgsState>( new AdFilterEventArgs( AdFilterEventArgsState.UseAggregationChanged ),
                        "UseAggregation", useAggregation );
                }
            }

            #endregion // FilterUseAggregation

            #region FilterUnderlineFilterVolume

            private bool underlineFilterVolume = false;

            /// <summary>
            /// Default false. This and the next three switches report FilterSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool UnderlineFilterVolume
            {
                get
                {
                    lock( ThreadLock ) {
                        return underlineFilterVolume;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( underlineFilterVolume == value )
                            return;
                        underlineFilterVolume = value;
                    }
                    InvokeEvent<AdFilterEventArgsState>( new AdFilterEventArgs( AdFilterEventArgsState.FilterSettingsChanged ),
                        "UnderlineFilterVolume", underlineFilterVolume );
                }
            }

            #endregion // FilterUnderlineFilterVolume

            #region FilterIa

            private bool filterIa = true;

            /// <summary>
            /// Default true; reports FilterSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool FilterIa
            {
                get
                {
                    lock( ThreadLock ) {
                        return filterIa;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( filterIa == value )
                            return;
                        filterIa = value;
                    }
                    InvokeEvent<AdFilterEventArgsState>( new AdFilterEventArgs( AdFilterEventArgsState.FilterSettingsChanged ),
                        "FilterIa", filterIa );
                }
            }

            #endregion // FilterIa

            #region FilterSessionProfiles

            private bool filterSessionProfiles = true;

            /// <summary>
            /// Default true; reports FilterSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool FilterSessionProfiles
            {
                get
                {
                    lock( ThreadLock ) {
                        return filterSessionProfiles;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( filterSessionProfiles == value )
                            return;
                        filterSessionProfiles = value;
                    }
                    InvokeEvent<AdFilterEventArgsState>( new AdFilterEventArgs( AdFilterEventArgsState.FilterSettingsChanged ),
                        "FilterSessionProfiles", filterSessionProfiles );
                }
            }

            #endregion // FilterSessionProfiles

            #region FilterBackgroundProfiles

            private bool filterBackgroundCompositeProfiles = true;

            /// <summary>
            /// Default true; reports FilterSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool FilterBackgroundCompositeProfiles
            {
                get
                {
                    lock( ThreadLock ) {
                        return filterBackgroundCompositeProfiles;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( filterBackgroundCompositeProfiles == value )
                            return;
                        filterBackgroundCompositeProfiles = value;
                    }
                    InvokeEvent<AdFilterEventArgsState>( new AdFilterEventArgs( AdFilterEventArgsState.FilterSettingsChanged ),
                        "FilterBackgroundCompositeProfiles", filterBackgroundCompositeProfiles );
                }
            }

            #endregion // FilterBackgroundProfiles

            #region LiiFilterOn

            private bool liiFilterOn = false;

            /// <summary>
            /// Default false. It is stored independently of FilterOn: none of these setters copies
            /// one into the other, even while LiiFilterOnOffFollowsMain is true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool LiiFilterOn
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiFilterOn;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiFilterOn == value )
                            return;
                        liiFilterOn = value;
                    }
                    InvokeEvent<AdFilterEventArgsState>( new AdFilterEventArgs( AdFilterEventArgsState.LiiFilterSettingsChanged ),
                        "LiiFilterOn", liiFilterOn );
                }
            }

            #endregion // LiiFilterOn

            #region LiiFilterOnOffFollowsMain

            private bool liiFilterOnOffFollowsMain = true;

            /// <summary>
            /// Default true. Like the other level II filter settings it reports
            /// LiiFilterSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool LiiFilterOnOffFollowsMain
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiFilterOnOffFollowsMain;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiFilterOnOffFollowsMain == value )
                            return;
                        liiFilterOnOffFollowsMain = value;
                    }
                    InvokeEvent<AdFilterEventArgsState>( new AdFilterEventArgs( AdFilterEventArgsState.LiiFilterSettingsChanged ),
                        "LiiFilterOnOffFollowsMain", liiFilterOnOffFollowsMain );
                }
            }

            #endregion // LiiFilterOnOffFollowsMain

            #region LiiFilterSize

            private long liiFilterSize = 40;

            /// <summary>
            /// Default 40, lower than FilterSize's 100, with the same 2..99,999,999 bounds.
            /// </summary>
            [AdPropertyView( false, false, false )]
            [RangeLimit( 2, 99999999 )]
            internal long LiiFilterSize
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiFilterSize;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiFilterSize == value )
                            return;

                        liiFilterSize = GetRangeLimitedValue( "LiiFilterSize", value );
                    }
                    InvokeEvent<AdFilterEventArgsState>( new AdFilterEventArgs( AdFilterEventArgsState.LiiFilterSettingsChanged ),
                        "LiiFilterSize", liiFilterSize );
                }
            }

            #endregion // LiiFilterSize
        }

        #endregion // Filter

        #region Strategy

        /// <summary>
        /// Thresholds and method selectors for the strategy calculations, many of them doubles with
        /// fractional RangeLimit bounds. Setters report through AdStrategiesEventArgs, with states
        /// grouping related settings: CompositesSettingsChanged, ApvSettingsChanged,
        /// IaHighDeltaSettingsChanged, LiiHighVolumeChangeChanged, MvpPercentChanged,
        /// BarsHeatSettingsChanged and StrategiesSettingsChanged.
        /// </summary>
        public class StrategiesSettings : AbstractAdSettings
        {
            public StrategiesSettings()
            {
            }

            #region General

            #region TrueAuctionHistory

            #region TrueAuctionHistoryPercentOfCum

            private double trueAuctionHistoryPercentOfCum = 0.5;

            /// <summary>
            /// Default 0.5 within 0.001..1. The early return is an exact double comparison, so
            /// assigning 0.5000001 after 0.5 counts as a change and raises
            /// CompositesSettingsChanged.
            /// </summary>
            [RangeLimit( 0.001, 1 )]
            [AdPropertyView( false, false, false )]
            internal double TrueAuctionHistoryPercentOfCum
            {
                get
                {
                    lock( ThreadLock ) {
                        return trueAuctionHistoryPercentOfCum;
                    }
                }
                set 
                {
                    lock( ThreadLock ) {
                        if( trueAuctionHistoryPercentOfCum == value )
                            return;
                        trueAuctionHistoryPercentOfCum = GetRangeLimitedValue( "TrueAuctionHistoryPercentOfCum", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.CompositesSettingsChanged ),
                        "TrueAuctionHistoryPercentOfCum", trueAuctionHistoryPercentOfCum );
                }
            }

            #endregion // TrueAuctionHistoryPercentOfCum

            #region TrueAuctionHistoryDisplay

            private int trueAuctionHistoryDisplay = 4;

            /// <summary>
            /// Default 4 within 0..7; reports CompositesSettingsChanged like the setting above.
            /// </summary>
            [RangeLimit( 0, 7 )]
            [AdPropertyView( false, false, false )]
            internal int TrueAuctionHistoryDisplay
            {
                get
                {
                    lock( ThreadLock ) {
                        return trueAuctionHistoryDisplay;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( trueAuctionHistoryDisplay == value )
                            return;

                        trueAuctionHistoryDisplay = GetRangeLimitedValue( "TrueAuctionHistoryDisplay", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.CompositesSettingsChanged ),
                        "TrueAuctionHistoryDisplay", trueAuctionHistoryDisplay );
                }
            }

            #endregion // TrueAuctionHistoryDisplay

            #region ApvsEtc

            #region ApvPeriod

            private int apvPeriod = 30;

            /// <summary>
            /// Default 30 within 1..527040. This and the two Apvs flags below report
            /// ApvSettingsChanged.
            /// </summary>
            [AdPropertyView( false, false, false )]
            [RangeLimit( 1, 527040 )]
            internal int ApvPeriod
            {
                get
                {
                    lock( ThreadLock )
                    { 
                        return apvPeriod;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( apvPeriod == value )
                            return;

                        apvPeriod = GetRangeLimitedValue( "ApvPeriod", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.ApvSettingsChanged ),
                        "ApvPeriod", apvPeriod );
                }
            }

            #endregion // ApvPeriod

            #region ApvsUseMinutes

            private bool apvsUseMinutes = true;

            /// <summary>
            /// Default true; reports ApvSettingsChanged.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool ApvsUseMinutes
            {
                get
                {
                    lock( ThreadLock ) {
                        return apvsUseMinutes;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( apvsUseMinutes == value )
                            return;
                        apvsUseMinutes = value;
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.ApvSettingsChanged ),
                        "ApvsUseMinutes", apvsUseMinutes );
                }
            }

            #endregion // ApvsUseMinutes

            #region ApvCrossSessions

            private bool apvsCrossSessions = false;

            /// <summary>
            /// Default false; reports ApvSettingsChanged.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool ApvsCrossSessions
            {
                get
                {
                    lock( ThreadLock ) {
                        return apvsCrossSessions;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( apvsCrossSessions == value )
                            return;
                        apvsCrossSessions = value;
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.ApvSettingsChanged ),
                        "ApvsCrossSessions", apvsCrossSessions );
                }
            }

            #endregion // ApvCrossSessions

            #endregion // ApvsEtc

            #endregion // TrueAuctionHistory

            #endregion // General

            #region IaHighDelta

            #region IaHighDeltaVolume

            #region IaHighDeltaVolumeBase

            private int iaHighDeltaVolumeBase = (int) IaHighDelta.Base.MedianVol;

            /// <summary>
            /// Default MedianVol. The upper bound is Num - 1, the member just before Num, so Num
            /// itself can never be stored. This and the next five settings report
            /// IaHighDeltaSettingsChanged.
            /// </summary>
            [AdPropertyView( false, false, false )]
            [RangeLimit( (int)IaHighDelta.Base.Min, (int)IaHighDelta.Base.Num - 1 )]
            internal int IaHighDeltaVolumeBase
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaHighDeltaVolumeBase;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaHighDeltaVolumeBase == value )
                            return;

                        iaHighDeltaVolumeBase = GetRangeLimitedValue( "IaHighDeltaVolumeBase", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.IaHighDeltaSettingsChanged ),
                        "IaHighDeltaVolumeBase", iaHighDeltaVolumeBase );
                }
            }

            #endregion // IaHighDeltaVolumeBase
            
            #region IaHighDeltaVolumeScaler

            private double iaHighDeltaVolumeScaler = 2.382;

            /// <summary>
            /// Default 2.382 within 0.000001..999; the lower bound keeps the scaler above zero.
            /// </summary>
            [AdPropertyView( false, false, false )]
            [RangeLimit( 0.000001, 999 )]
            internal double IaHighDeltaVolumeScaler
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaHighDeltaVolumeScaler;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaHighDeltaVolumeScaler == value )
                            return;

                        iaHighDeltaVolumeScaler = GetRangeLimitedValue( "IaHighDeltaVolumeScaler", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.IaHighDeltaSettingsChanged ),
                        "IaHighDeltaVolumeScaler", iaHighDeltaVolumeScaler );
                }
            }

            #endregion // IaHighDeltaVolumeScaler
            
            #region IaHighDeltaVolumeFixedValue

            private long iaHighDeltaVolumeFixedValue = 100;

            /// <summary>
            /// A long with default 100 within 1..999,999,999.
            /// </summary>
            [RangeLimit( 1, 999999999 )]
            [AdPropertyView( false, false, false )]
            internal long IaHighDeltaVolumeFixedValue
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaHighDeltaVolumeFixedValue;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaHighDeltaVolumeFixedValue == value )
                            return;

                        iaHighDeltaVolumeFixedValue = GetRangeLimitedValue( "IaHighDeltaVolumeFixedValue", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.IaHighDeltaSettingsChanged ),
                        "IaHighDeltaVolumeFixedValue", iaHighDeltaVolumeFixedValue );
                }
            }

            #endregion // IaHighDeltaVolumeFixedValue
            
            #region IaHighDeltaDelta

            private int iaHighDeltaDelta = (int) IaHighDelta.Delta.Off;

            /// <summary>
            /// Default Off, the lower end of the Off..U2 range.
            /// </summary>
            [AdPropertyView( false, false, false )]
            [RangeLimit( (int)IaHighDelta.Delta.Off, (int)IaHighDelta.Delta.U2 )]
            internal int IaHighDeltaDelta
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaHighDeltaDelta;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaHighDeltaDelta == value )
                            return;

                        iaHighDeltaDelta = GetRangeLimitedValue( "IaHighDeltaDelta", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.IaHighDeltaSettingsChanged ),
                        "IaHighDeltaDelta", iaHighDeltaDelta );
                }
            }

            #endregion // IaHighDeltaDelta
            
            #region IaHighDeltaSampleIterations

            private int iaHighDeltaSampleIterations = 2;

            /// <summary>
            /// Only 1 or 2 are in range; the default 2 is the maximum.
            /// </summary>
            [RangeLimit( 1, 2 )]
            [AdPropertyView( false, false, false )]
            internal int IaHighDeltaSampleIterations
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaHighDeltaSampleIterations;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaHighDeltaSampleIterations == value )
                            return;

                        iaHighDeltaSampleIterations = GetRangeLimitedValue( "IaHighDeltaSampleIterations", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.IaHighDeltaSettingsChanged ),
                        "IaHighDeltaSampleIterations", iaHighDeltaSampleIterations );
                }
            }

            #endregion // IaHighDeltaSampleIterations
            
            #region IaHighDeltaInsideVolumeScaler

            private double iaHighDeltaInsideVolumeScaler = 0.5;

            /// <summary>
            /// Default 0.5 within 0.01..10.
            /// </summary>
            [RangeLimit( 0.01, 10 )]
            [AdPropertyView( false, false, false )]
            internal double IaHighDeltaInsideVolumeScaler
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaHighDeltaInsideVolumeScaler;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaHighDeltaInsideVolumeScaler == value )
                            return;

                        iaHighDeltaInsideVolumeScaler = GetRangeLimitedValue( "IaHighDeltaInsideVolumeScaler", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.IaHighDeltaSettingsChanged ),
                        "IaHighDeltaInsideVolumeScaler", iaHighDeltaInsideVolumeScaler );
                }
            }

            #endregion // IaHighDeltaInsideVolumeScaler

            #endregion // IaHighDeltaVolume

            #endregion // IaHighDelta

            #region IaCum

            #region IaCumVolumePriceAbsorbtionMarkerPercent

            private double iaCumVolumePriceAbsorptionMarkerPercent = 0.415;

            /// <summary>
            /// Default 0.415. The bounds 0.000001..0.999999 stop just short of 0 and 1. It reports
            /// the general StrategiesSettingsChanged state.
            /// </summary>
            [RangeLimit( 0.000001, 0.999999 )]
            [AdPropertyView( true, false, true )]
            internal double IaCumVolumePriceAbsorptionMarkerPercent
            {
                get
                {
                    lock( ThreadLock ) {
                        return iaCumVolumePriceAbsorptionMarkerPercent;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( iaCumVolumePriceAbsorptionMarkerPercent == value )
                            return;

                        iaCumVolumePriceAbsorptionMarkerPercent = GetRangeLimitedValue( "IaCumVolumePriceAbsorptionMarkerPercent", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.StrategiesSettingsChanged ),
                        "IaCumVolumePriceAbsorptionMarkerPercent", iaCumVolumePriceAbsorptionMarkerPercent );
                }
            }

            #endregion // IaCumVolumePriceAbsorptionMarkerPercent

            #endregion // IaCum

            #region Lii

            #region LiiHighVolumeChange

            #region LiiHighVolumeChangeMethod

            private int liiHighVolumeChangeMethod = (int)LiiHighVolumeChange.Method.Percentage;

            /// <summary>
            /// Default Percentage, range Percentage..FixedValue. The percent and fixed-value
            /// settings below keep their own stored values whichever method is chosen; all three
            /// report LiiHighVolumeChangeChanged.
            /// </summary>
            [AdPropertyView( false, false, false )]
            [RangeLimit( (int)LiiHighVolumeChange.Method.Percentage, (int)LiiHighVolumeChange.Method.FixedValue )]
            internal int LiiHighVolumeChangeMethod
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiHighVolumeChangeMethod;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiHighVolumeChangeMethod == value )
                            return;

                        liiHighVolumeChangeMethod = GetRangeLimitedValue( "LiiHighVolumeChangeMethod", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.LiiHighVolumeChangeChanged ),
                        "LiiHighVolumeChangeMethod", liiHighVolumeChangeMethod );
                }
            }

            #endregion // LiiHighVolumeChangeMethod

            #region LiiHighVolumeChangePercent

            private double liiHighVolumeChangePercent = 0.01236;

            /// <summary>
            /// Default 0.01236 within 0.000001..0.999999.
            /// </summary>
            [AdPropertyView( false, false, false )]
            [RangeLimit( 0.000001, 0.999999 )]
            internal double LiiHighVolumeChangePercent
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiHighVolumeChangePercent;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiHighVolumeChangePercent == value )
                            return;

                        liiHighVolumeChangePercent = GetRangeLimitedValue( "LiiHighVolumeChangePercent", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.LiiHighVolumeChangeChanged ),
                        "LiiHighVolumeChangePercent", liiHighVolumeChangePercent );
                }
            }

            #endregion // LiiHighVolumeChangePercent

            #region LiiHighVolumeChangeFixedValue

            private long liiHighVolumeChangeFixedValue = 100;

            /// <summary>
            /// A long with default 100 within 1..999,999,999.
            /// </summary>
            [RangeLimit( 1, 999999999 )]
            [AdPropertyView( false, false, false )]
            internal long LiiHighVolumeChangeFixedValue
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiHighVolumeChangeFixedValue;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiHighVolumeChangeFixedValue == value )
                            return;

                        liiHighVolumeChangeFixedValue = GetRangeLimitedValue( "LiiHighVolumeChangeFixedValue", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.LiiHighVolumeChangeChanged ),
                        "LiiHighVolumeChangeFixedValue", liiHighVolumeChangeFixedValue );
                }
            }

            #endregion // LiiHighVolumeChangeFixedValue

            #endregion // LiiHighVolumeChange

            #region LiiHighDelta

            #region LiiHighDeltaPercent

            private double liiHighDeltaPercent = 124;

            /// <summary>
            /// A double on a scale whose bounds are 100..999, unlike the fractional percents above.
            /// The default is 124; it reports StrategiesSettingsChanged.
            /// </summary>
            [RangeLimit( 100, 999 )]
            [AdPropertyView( false, false, false )]
            internal double LiiHighDeltaPercent
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiHighDeltaPercent;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiHighDeltaPercent == value )
                            return;

                        liiHighDeltaPercent = GetRangeLimitedValue( "LiiHighDeltaPercent", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.StrategiesSettingsChanged ),
                        "LiiHighDeltaPercent", liiHighDeltaPercent );
                }
            }

            #endregion // LiiHighDeltaPercent

            #endregion // LiiHighDelta

            #region LiiImbalanceRatio

            private float liiImbalanceRatio = 1.236f;

            /// <summary>
            /// A float with default 1.236f. The RangeLimit bounds 1.001..10 are written as doubles,
            /// and the early return compares floats exactly.
            /// </summary>
            [RangeLimit( 1.001, 10 )]
            [AdPropertyView( false, false, false )]
            internal float LiiImbalanceRatio
            {
                get
                {
                    lock( ThreadLock ) {
                        return liiImbalanceRatio;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( liiImbalanceRatio == value )
                            return;

                        liiImbalanceRatio = GetRangeLimitedValue( "LiiImbalanceRatio", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.StrategiesSettingsChanged ),
                        "LiiImbalanceRatio", liiImbalanceRatio );
                }
            }

            #endregion // LiiImbalanceRatio

            #endregion // Lii

            #region Price

            #region PriceAbsorptionMarkerPercent

            private double priceAbsorptionMarkerPercent = 0.5;

            /// <summary>
            /// Default 0.5 within 0.000001..0.999999; reports StrategiesSettingsChanged.
            /// </summary>
            [RangeLimit( 0.000001, 0.999999 )]
            [AdPropertyView( true, false, true )]
            internal double PriceAbsorptionMarkerPercent
            {
                get
                {
                    lock( ThreadLock ) {
                        return priceAbsorptionMarkerPercent;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( priceAbsorptionMarkerPercent == value )
                            return;

                        priceAbsorptionMarkerPercent = GetRangeLimitedValue( "PriceAbsorptionMarkerPercent", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.StrategiesSettingsChanged ),
                        "PriceAbsorptionMarkerPercent", priceAbsorptionMarkerPercent );
                }
            }

            #endregion // PriceAbsorptionMarkerPercent

            #region PriceAbsorptionMarkerVolumePercent

            private double priceAbsorptionMarkerVolumePercent = 0.25;

            /// <summary>
            /// Default 0.25, but its upper bound is 4.5, so unlike its neighbour it can exceed 1.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( 0.000001, 4.5 )]
            internal double PriceAbsorptionMarkerVolumePercent
            {
                get
                {
                    lock( ThreadLock ) {
                        return priceAbsorptionMarkerVolumePercent;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( priceAbsorptionMarkerVolumePercent == value )
                            return;

                        priceAbsorptionMarkerVolumePercent = GetRangeLimitedValue( "PriceAbsorptionMarkerVolumePercent", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.StrategiesSettingsChanged ),
                        "PriceAbsorptionMarkerVolumePercent", priceAbsorptionMarkerVolumePercent );
                }
            }

            #endregion // PriceAbsorptionMarkerVolumePercent

            #endregion // Price

            #region Mvp

            #region MvpStrategyPercent

            private double mvpStrategyPercent = 0.667;

            /// <summary>
            /// Default 0.667 within 0.000001..0.999999. It is the only setter that raises
            /// MvpPercentChanged.
            /// </summary>
            [RangeLimit( 0.000001, 0.999999 )]
            [AdPropertyView( false, false, false )]
            internal double MvpStrategyPercent
            {
                get
                {
                    lock( ThreadLock ) {
                        return mvpStrategyPercent;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( mvpStrategyPercent == value )
                            return;

                        mvpStrategyPercent = GetRangeLimitedValue( "MvpStrategyPercent", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.MvpPercentChanged ),
                        "MvpStrategyPercent", mvpStrategyPercent );
                }
            }

            #endregion // MvpStrategyPercent

            #endregion // Mvp

            #region TrueAuctionBalance

            #region TrueAuctionBalanceVolumePolicy

            private Com.CalriNo.TickUpDownVolume.AbsorbedVolumePolicy trueAuctionBalanceVolumePolicy = Com.CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.AddAbsorbedContractsAtPrice;

            /// <summary>
            /// Stored as the enum itself with no range limiting; default
            /// AddAbsorbedContractsAtPrice. DeltasSettings.TrueAuctionDeltaVolumePolicy is a
            /// separate field of the same type.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal Com.CalriNo.TickUpDownVolume.AbsorbedVolumePolicy TrueAuctionBalanceVolumePolicy
            {
                get
                {
                    lock( ThreadLock ) {
                        return trueAuctionBalanceVolumePolicy;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( trueAuctionBalanceVolumePolicy == value )
                            return;
                        trueAuctionBalanceVolumePolicy = value;
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.StrategiesSettingsChanged ),
                        "TrueAuctionBalanceVolumePolicy", trueAuctionBalanceVolumePolicy );
                }
            }

            #endregion // TrueAuctionBalanceVolumePolicy

            #endregion // TrueAuctionBalance

            #region Bars

            #region BarsHeatThreshold

            private int barsHeatThreshold = (int) BarsHeat.Threshold.T2;

            /// <summary>
            /// Default T2 within Off..T4. This and BarsHeatMode report BarsHeatSettingsChanged.
            /// </summary>
            [RangeLimit( (int)BarsHeat.Threshold.Off, (int)BarsHeat.Threshold.T4 )]
            [AdPropertyView( false, false, false )]
            internal int BarsHeatThreshold
            {
                get
                {
                    lock( ThreadLock ) {
                        return barsHeatThreshold;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( barsHeatThreshold == value )
                            return;

                        barsHeatThreshold = GetRangeLimitedValue( "BarsHeatThreshold", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.BarsHeatSettingsChanged ),
                        "BarsHeatThreshold", barsHeatThreshold );
                }
            }

            #endregion // BarsHeatThreshold

            #region BarsHeatMode

            private int barsHeatMode = (int) BarsHeat.ModeType.DELTAVOL;

            /// <summary>
            /// Default DELTAVOL, the lower bound; ABSORPTION is the upper. The static BarsHeatMode
            /// class near the end of AdSettings gives these two values other names.
            /// </summary>
            [RangeLimit( (int)BarsHeat.ModeType.DELTAVOL, (int)BarsHeat.ModeType.ABSORPTION )]
            [AdPropertyView( false, false, false )]
            internal int BarsHeatMode
            {
                get
                {
                    lock( ThreadLock ) {
                        return barsHeatMode;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( barsHeatMode == value )
                            return;

                        barsHeatMode = GetRangeLimitedValue( "BarsHeatMode", value );
                    }
                    InvokeEvent<AdStrategiesEventArgsState>( new AdStrategiesEventArgs( AdStrategiesEventArgsState.BarsHeatSettingsChanged ),
                        "BarsHeatMode", barsHeatMode );
                }
            }

            #endregion // BarsHeatMode

            #endregion // Bars
        }

        #endregion // Strategy

        #region Deltas

        /// <summary>
        /// Cumulative delta scaling, at-price and per-bar delta display choices, and true auction
        /// delta thresholds. Changes are reported through AdDeltasEventArgs as DeltaScaleChanged,
        /// DeltaDisplayChanged or TrueAuctionDeltaSettingsChanged.
        /// </summary>
        public class DeltasSettings : AbstractAdSettings
        {
            public DeltasSettings()
            {
            }

            #region DeltaCum

            #region CumDeltasUseAuctionDeltas

            private bool useAuctionDeltas = true;

            /// <summary>
            /// Default true. It reports DeltaScaleChanged, the same state as DeltaScale and
            /// WeightDeltaScale, not a display state.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool UseAuctionDeltas
            {
                get
                {
                    lock( ThreadLock ) {
                        return useAuctionDeltas;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( useAuctionDeltas == value )
                            return;

                        useAuctionDeltas = value;
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaScaleChanged ),
                        "UseAuctionDeltas", useAuctionDeltas );
                }
            }

            #endregion // UseAuctionDeltas

            #region DeltaScale

            private double deltaScale = 3.2;

            /// <summary>
            /// Default 3.2. The lower bound 1.000001 sits just above 1, so a scale of exactly 1 is
            /// outside the range.
            /// </summary>
            [RangeLimit( 1.000001, 999 )]
            [AdPropertyView( false, false, false )]
            internal double DeltaScale
            {
                get
                {
                    lock( ThreadLock ) {
                        return deltaScale;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( deltaScale == value )
                            return;
                        deltaScale = GetRangeLimitedValue( "DeltaScale", value );
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaScaleChanged ),
                        "DeltaScale", deltaScale );
                }
            }

            #endregion // DeltaScale

            #region WeightDeltaScale

            private bool weightDeltaScale = true;

            /// <summary>
            /// Default true; reports DeltaScaleChanged.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool WeightDeltaScale
            {
                get
                {
                    lock( ThreadLock ) {
                        return weightDeltaScale;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( weightDeltaScale == value )
                            return;
                        weightDeltaScale = value;
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaScaleChanged ),
                        "WeightDeltaScale", weightDeltaScale );
                }
            }

            #endregion // WeightDeltaScale

            #region ShowDeltaScale

            private bool showDeltaScale = true;

            /// <summary>
            /// Default true. From here down to ShowBarDeltasWhenNarrow every setter reports
            /// DeltaDisplayChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowDeltaScale
            {
                get
                {
                    lock( ThreadLock ) {
                        return showDeltaScale;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showDeltaScale == value )
                            return;
                        showDeltaScale = value;
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaDisplayChanged ),
                        "ShowDeltaScale", showDeltaScale );
                }
            }

            #endregion // ShowDeltaScale

            #region DeltaScaleShowPolicy

            private int deltaScaleShowPolicy = 0;

            /// <summary>
            /// Default 0 within 0..3.
            /// </summary>
            [RangeLimit( 0, 3 )]
            [AdPropertyView( true, false, true )]
            internal int DeltaScaleShowPolicy
            {
                get
                {
                    lock( ThreadLock ) {
                        return deltaScaleShowPolicy;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( deltaScaleShowPolicy == value )
                            return;

                        deltaScaleShowPolicy = GetRangeLimitedValue( "DeltaScaleShowPolicy", value );
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaDisplayChanged ),
                        "DeltaScaleShowPolicy", deltaScaleShowPolicy );
                }
            }

            #endregion // DeltaScaleShowPolicy

            #region DeltaScaleMaxFont

            private int deltaMaxScaleFont = 1;

            /// <summary>
            /// Default 1 within 0..3.
            /// </summary>
            [RangeLimit( 0, 3 )]
            [AdPropertyView( true, false, true )]
            internal int DeltaMaxScaleFont
            {
                get
                {
                    lock( ThreadLock ) {
                        return deltaMaxScaleFont;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( deltaMaxScaleFont == value )
                            return;

                        deltaMaxScaleFont = GetRangeLimitedValue( "DeltaMaxScaleFont", value );
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaDisplayChanged ),
                        "DeltaMaxScaleFont", deltaMaxScaleFont );
                }
            }

            #endregion // DeltaScaleMaxFont

            #endregion // DeltaCum

            #region DeltaAtPrice

            #region AtPriceDeltasDisplay

            private int atPriceDeltasDisplay = (int) AtPriceDeltasDisplayMode.Blanket;

            /// <summary>
            /// Default Blanket, the lower end of the Blanket..BarsProfilesCumProfiles range.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( (int)AtPriceDeltasDisplayMode.Blanket, (int)AtPriceDeltasDisplayMode.BarsProfilesCumProfiles )]
            internal int AtPriceDeltasDisplay
            {
                get
                {
                    lock( ThreadLock ) {
                        return atPriceDeltasDisplay;
                    }
                }
                set 
                {
                    lock( ThreadLock ) {
                        if( atPriceDeltasDisplay == value )
                            return;
                        atPriceDeltasDisplay = value;
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaDisplayChanged ),
                        "AtPriceDeltasDisplay", atPriceDeltasDisplay );
                }
            }

            #endregion // AtPriceDeltasDisplay

            #region BarDeltasDisplay

            private int barDeltasDisplay = (int) BarDeltasDisplayMode.TextAboveBelow;

            /// <summary>
            /// Default TextAboveBelow, the lower end of the TextAboveBelow..ColorProfiles range.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( (int)BarDeltasDisplayMode.TextAboveBelow, (int)BarDeltasDisplayMode.ColorProfiles )]
            internal int BarDeltasDisplay
            {
                get
                {
                    lock( ThreadLock ) {
                        return barDeltasDisplay;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( barDeltasDisplay == value )
                            return;
                        barDeltasDisplay = value;
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaDisplayChanged ),
                        "BarDeltasDisplay", barDeltasDisplay );
                }
            }

            #endregion // BarDeltasDisplay

            #region CumDeltasDisplay

            private int cumDeltasDisplay = (int)CumDeltasDisplayMode.TextAboveBelow;
        
            /// <summary>
            /// Default TextAboveBelow within TextAboveBelow..BarsProfiles, an enum of its own
            /// separate from the bar deltas one.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( (int)CumDeltasDisplayMode.TextAboveBelow, (int)CumDeltasDisplayMode.BarsProfiles )]
            internal int CumDeltasDisplay
            {
                get
                {
                    lock( ThreadLock ) {
                        return cumDeltasDisplay;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( cumDeltasDisplay == value )
                            return;

                        cumDeltasDisplay = value;
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaDisplayChanged ),
                        "CumDeltasDisplay", cumDeltasDisplay );
                }
            }

            #endregion // CumDeltasDisplay

            #region ShowBarVolumes

            /// <summary>
            /// This and the next four fields have no access modifier, which in C# makes them
            /// private like the others. Default true.
            /// </summary>
            bool showBarVolumes = true;

            [AdPropertyView( true, false, true )]
            internal bool ShowBarVolumes
            {
                get
                {
                    lock( ThreadLock ) {
                        return showBarVolumes;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showBarVolumes == value )
                            return;
                        showBarVolumes = value;
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaDisplayChanged ),
                        "ShowBarVolumes", showBarVolumes );
                }
            }

            #endregion // ShowBarVolumes

            #region ShowBarDeltas

            bool showBarDeltas = true;

            /// <summary>
            /// Default true; reports DeltaDisplayChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowBarDeltas
            {
                get
                {
                    lock( ThreadLock ) {
                        return showBarDeltas;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showBarDeltas == value )
                            return;
                        showBarDeltas = value;
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaDisplayChanged ),
                        "ShowBarDeltas", showBarDeltas );
                }
            }

            #endregion // ShowBarDeltas

            #region BarDeltasShowText

            bool barDeltasShowText = true;

            /// <summary>
            /// Default true; reports DeltaDisplayChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool BarDeltasShowText
            {
                get
                {
                    lock( ThreadLock ) {
                        return barDeltasShowText;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( barDeltasShowText == value )
                            return;
                        barDeltasShowText= value;
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaDisplayChanged ),
                        "BarDeltasShowText", barDeltasShowText );
                }
            }

            #endregion // BarDeltasShowText

            #region ShowBarAbsorptionDeltas

            bool showBarAbsorptionDeltas = true;

            /// <summary>
            /// Default true; reports DeltaDisplayChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowBarAbsorptionDeltas
            {
                get
                {
                    lock( ThreadLock ) {
                        return showBarAbsorptionDeltas;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showBarAbsorptionDeltas == value )
                            return;
                        showBarAbsorptionDeltas = value;
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaDisplayChanged ),
                        "ShowBarAbsorptionDeltas", showBarAbsorptionDeltas );
                }
            }

            #endregion // ShowBarAbsorptionDeltas

            #region BarAbsorptionDeltasShowText

            bool barAbsorptionDeltasShowText = true;

            /// <summary>
            /// Default true; reports DeltaDisplayChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool BarAbsorptionDeltasShowText
            {
                get
                {
                    lock( ThreadLock ) {
                        return barAbsorptionDeltasShowText;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( barAbsorptionDeltasShowText == value )
                            return;
                        barAbsorptionDeltasShowText = value;
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaDisplayChanged ),
                        "BarAbsorptionDeltasShowText", barAbsorptionDeltasShowText );
                }
            }

            #endregion // BarAbsorptionDeltasShowText

            #region ShowBarDeltasWhenNarrow

            private bool showBarDeltasWhenNarrow = false;

            /// <summary>
            /// Default false, the only delta display flag here that starts off.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowBarDeltasWhenNarrow
            {
                get
                {
                    lock( ThreadLock ) {
                        return showBarDeltasWhenNarrow;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showBarDeltasWhenNarrow == value )
                            return;
                        showBarDeltasWhenNarrow = value;
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.DeltaDisplayChanged ),
                        "ShowBarDeltasWhenNarrow", showBarDeltasWhenNarrow );
                }
            }

            #endregion // ShowBarDeltasWhenNarrow

            #endregion // DeltaAtPrice

            #region TrueAuctionDelta

            #region TrueAuctionDeltaPowerTolerance

            private double trueAuctionDeltaPowerTolerance = 1.0;

            /// <summary>
            /// Default 1.0, equal to the lower bound of 1..10. This and the next three settings
            /// report TrueAuctionDeltaSettingsChanged.
            /// </summary>
            [RangeLimit( 1, 10 )]
            [AdPropertyView( false, false, false )]
            internal double TrueAuctionDeltaPowerTolerance
            {
                get
                {
                    lock( ThreadLock ) {
                        return trueAuctionDeltaPowerTolerance;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( trueAuctionDeltaPowerTolerance == value )
                            return;

                        trueAuctionDeltaPowerTolerance = GetRangeLimitedValue( "TrueAuctionDeltaPowerTolerance", value );
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.TrueAuctionDeltaSettingsChanged ),
                        "TrueAuctionDeltaPowerTolerance", trueAuctionDeltaPowerTolerance );
                }
            }

            #endregion // TrueAuctionDeltaPowerTolerance

            #region TrueAuctionDeltaVolumePolicy

            /// <summary>
            /// Has no initializer, so it starts at the enum's default value, whereas the Strategies
            /// field of the same type is set to AddAbsorbedContractsAtPrice explicitly.
            /// </summary>
            private Com.CalriNo.TickUpDownVolume.AbsorbedVolumePolicy trueAuctionDeltaVolumePolicy;

            [AdPropertyView( false, false, false )]
            internal Com.CalriNo.TickUpDownVolume.AbsorbedVolumePolicy TrueAuctionDeltaVolumePolicy
            {
                get
                {
                    lock( ThreadLock ) {
                        return trueAuctionDeltaVolumePolicy;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( trueAuctionDeltaVolumePolicy == value )
                            return;
                        trueAuctionDeltaVolumePolicy = value;
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.TrueAuctionDeltaSettingsChanged ),
                        "TrueAuctionDeltaVolumePolicy", trueAuctionDeltaVolumePolicy );
                }
            }

            #endregion // TrueAuctionDeltaVolumePolicy

            #region TranzitionZonesBreakWhenCrossed

            private bool tranzitionZonesBreakWhenCrossed = false;

            /// <summary>
            /// Default false; reports TrueAuctionDeltaSettingsChanged.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool TranzitionZonesBreakWhenCrossed
            {
                get
                {
                    lock( ThreadLock ) {
                        return tranzitionZonesBreakWhenCrossed;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( tranzitionZonesBreakWhenCrossed == value )
                            return;

                        tranzitionZonesBreakWhenCrossed = value;
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.TrueAuctionDeltaSettingsChanged ),
                        "TranzitionZonesBreakWhenCrossed", tranzitionZonesBreakWhenCrossed );
                }
            }

            #endregion // TranzitionZonesBreakWhenCrossed

            #region ImbalanceThreshold

            private double barTrueAuctionDeltasImbalanceThreshold = 0.559;

            /// <summary>
            /// Default 0.559 within 0.5..0.9999.
            /// </summary>
            [RangeLimit( 0.5, 0.9999 )]
            [AdPropertyView( false, false, false )]
            internal double BarTrueAuctionDeltasImbalanceThreshold
            {
                get
                {
                    lock( ThreadLock ) {
                        return barTrueAuctionDeltasImbalanceThreshold;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( barTrueAuctionDeltasImbalanceThreshold == value )
                            return;

                        barTrueAuctionDeltasImbalanceThreshold = GetRangeLimitedValue( "BarTrueAuctionDeltasImbalanceThreshold", value );
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.TrueAuctionDeltaSettingsChanged ),
                        "BarTrueAuctionDeltasImbalanceThreshold", barTrueAuctionDeltasImbalanceThreshold );
                }
            }

            #endregion // ImbalanceThreshold

            #region BarTrueAuctionDeltasVolumeThreshold

            private double barTrueAuctionDeltasVolumeThreshold = 0.618;

            /// <summary>
            /// Default 0.618 within 0..10. Zero is allowed here, unlike most fractional thresholds
            /// in this file.
            /// </summary>
            [RangeLimit( 0, 10 )]
            [AdPropertyView( false, false, false )]
            internal double BarTrueAuctionDeltasVolumeThreshold
            {
                get
                {
                    lock( ThreadLock ) {
                        return barTrueAuctionDeltasVolumeThreshold;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( barTrueAuctionDeltasVolumeThreshold == value )
                            return;

                        barTrueAuctionDeltasVolumeThreshold = GetRangeLimitedValue( "BarTrueAuctionDeltasVolumeThreshold", value );
                    }
                    InvokeEvent<AdDeltasEventArgsState>( new AdDeltasEventArgs( AdDeltasEventArgsState.TrueAuctionDeltaSettingsChanged ),
                        "BarTrueAuctionDeltasVolumeThreshold", barTrueAuctionDeltasVolumeThreshold );
                }
            }

            #endregion // BarTrueAuctionDeltasVolumeThreshold

            #endregion // TrueAuctionDelta
        }

        #endregion // Deltas

        #region Bars

        /// <summary>
        /// Per-bar display options: pinning, true auction history, display and volume modes,
        /// profile style and scaling, strategy marker toggles and the OHLC series used for
        /// charting. Every setter here reports BarsSettingsChanged through AdBarsEventArgs, except
        /// ChartingOhlcSource, which reports ChartingChanged.
        /// </summary>
        public class BarsSettings : AbstractAdSettings
        {
            public BarsSettings()
            {
                // The defaults Volume and Text|TrueAuctionDeltaAtPrice (0x05) are both accepted
                // values, so these calls leave them unchanged.
                volumeDisplay = RestrictVolumeDisplayMode( volumeDisplay );
                barDisplayMode = RestrictBarDisplayMode( barDisplayMode );
            }

            public override void ReadXml(XmlReader reader)
            {
                // Re-applies the restrictions to loaded values. A stored BarDisplayMode of all
                // three bits (0x07), for instance, becomes Text|Profiles (0x03).
                base.ReadXml( reader );
                volumeDisplay = RestrictVolumeDisplayMode( volumeDisplay );
                barDisplayMode = RestrictBarDisplayMode( barDisplayMode );
            }

            #region PinBars

            #region PinCurrentBars

            private bool pinCurrentBars = true;

            /// <summary>
            /// Default true; reports BarsSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool PinCurrentBars
            {
                get
                {
                    lock( ThreadLock ) {
                        return pinCurrentBars;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( pinCurrentBars == value )
                            return;
                        pinCurrentBars = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "PinCurrentBars", pinCurrentBars );
                }
            }

            #endregion // PinCurrentBars

            #region PinCurrentBarsCount

            private int pinCurrentBarsCount = (int) PinCount.P2;

            /// <summary>
            /// Default P2, the upper end of the Off..P2 range.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( (int)PinCount.Off, (int)PinCount.P2 )]
            internal int PinCurrentBarsCount
            {
                get
                {
                    lock( ThreadLock ) {
                        return pinCurrentBarsCount;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( pinCurrentBarsCount == value )
                            return;

                        pinCurrentBarsCount = GetRangeLimitedValue( "PinCurrentBarsCount", value );
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "PinCurrentBarsCount", pinCurrentBarsCount );
                }
            }

            #endregion // PinCurrentBarsCount

            #endregion // PinBars

            #region TrueAuctionHistory

            #region ShowTrueAuctionHistory

            private bool showTrueAuctionHistory = false;

            /// <summary>
            /// Default false. The WhenNarrow variant below has its own field, defaulting to true;
            /// neither setter changes the other.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowTrueAuctionHistory
            {
                get
                {
                    lock( ThreadLock ) {
                        return showTrueAuctionHistory;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showTrueAuctionHistory == value )
                            return;
                        showTrueAuctionHistory = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ShowTrueAuctionHistory", showTrueAuctionHistory );
                }
            }

            #endregion // ShowTrueAuctionHistory

            #region ShowTrueAuctionHistoryWhenNarrow

            private bool showTrueAuctionHistoryWhenNarrow = true;

            /// <summary>
            /// Default true; reports BarsSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowTrueAuctionHistoryWhenNarrow
            {
                get
                {
                    lock( ThreadLock ) {
                        return showTrueAuctionHistoryWhenNarrow;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showTrueAuctionHistoryWhenNarrow == value )
                            return;
                        showTrueAuctionHistoryWhenNarrow = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ShowTrueAuctionHistoryWhenNarrow", showTrueAuctionHistoryWhenNarrow );
                }
            }

            #endregion // ShowTrueAuctionHistoryWhenNarrow

            #region DrawBarsInTrueAuctionValue

            private bool drawBarsInTrueAuctionValue = false;

            /// <summary>
            /// Default false, while the WhenNarrow variant below defaults to true; the two are
            /// stored independently.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool DrawBarsInTrueAuctionValue
            {
                get
                {
                    lock( ThreadLock ) {
                        return drawBarsInTrueAuctionValue;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( drawBarsInTrueAuctionValue == value )
                            return;
                        drawBarsInTrueAuctionValue = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "DrawBarsInTrueAuctionValue", drawBarsInTrueAuctionValue );
                }
            }

            #endregion // DrawBarsInTrueAuctionValue

             #region DrawBarsInTrueAuctionValueWhenNarrow

            private bool drawBarsInTrueAuctionValueWhenNarrow = true;

            /// <summary>
            /// Default true; reports BarsSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool DrawBarsInTrueAuctionValueWhenNarrow
            {
                get
                {
                    lock( ThreadLock ) {
                        return drawBarsInTrueAuctionValueWhenNarrow;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( drawBarsInTrueAuctionValueWhenNarrow == value )
                            return;
                        drawBarsInTrueAuctionValueWhenNarrow = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "DrawBarsInTrueAuctionValueWhenNarrow", drawBarsInTrueAuctionValueWhenNarrow );
                }
            }

             #endregion // DrawBarsInTrueAuctionValueWhenNarrow

            #endregion

            #region BarDisplayMode

            private BarDisplayMode barDisplayMode = BarDisplayMode.Text | BarDisplayMode.TrueAuctionDeltaAtPrice;

            /// <summary>
            /// Default Text|TrueAuctionDeltaAtPrice (0x05). That is the only accepted combination
            /// that includes the TrueAuctionDeltaAtPrice bit, so any other value carrying that bit
            /// is replaced with Text|Profiles.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal BarDisplayMode BarDisplayMode
            {
                get
                {
                    lock( ThreadLock ) {
                        return barDisplayMode;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( barDisplayMode == value )
                            return;

                        // Have to use only flags that I designed.
                        barDisplayMode = RestrictBarDisplayMode( value );
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "BarDisplayMode", barDisplayMode );
                }
            }

            #endregion // DisplayMode

            #region UseTrueAuctionBalance

            private bool useTrueAuctionBalance = false;

            /// <summary>
            /// Default false. It is separate from the field of the same name in
            /// SessionProfilesSettings.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool UseTrueAuctionBalance
            {
                get
                {
                    lock( ThreadLock ) {
                        return useTrueAuctionBalance;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( useTrueAuctionBalance == value )
                            return;

                        useTrueAuctionBalance = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "UseTrueAuctionBalance", useTrueAuctionBalance );
                }
            }

            #endregion // UseTrueAuctionBalance

            #region VolumeDisplay

            private VolumeDisplayMode volumeDisplay = VolumeDisplayMode.Volume;

            /// <summary>
            /// Holds one VolumeDisplayMode member, normalized by RestrictVolumeDisplayMode in the
            /// setter, the constructor and ReadXml.
            /// </summary>
            [AdPropertyView( false, false, true )]
            internal VolumeDisplayMode VolumeDisplay
            {
                get
                {
                    lock( ThreadLock ) {
                        return volumeDisplay;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( volumeDisplay == value )
                            return;

                        // Have to use only flags that I designed.
                        volumeDisplay = RestrictVolumeDisplayMode( value );
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "VolumeDisplay", volumeDisplay );
                }
            }

            #endregion // VolumeDisplay

            #region ProfileStyle

            private int profileStyle = 2;

            /// <summary>
            /// Default 2 within 0..2, written as literals. The value 2 equals the nested
            /// ProfileStyle.SegmentsColoredBars constant, and InSessionBar (3) lies outside the
            /// range.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( 0, 2 )]
            internal int ProfileStyle
            {
                get
                {
                    lock( ThreadLock ) {
                        return profileStyle;
                    }
                }
                set 
                {
                    lock( ThreadLock ) {
                        if( profileStyle == value )
                            return;
                        profileStyle = GetRangeLimitedValue( "ProfileStyle", value );
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ProfileStyle", profileStyle );
                }
            }

            #endregion // ProfileStyle

            #region ScaleProfiles

            private int scaleProfiles = 1;

            /// <summary>
            /// Default 1 within 0..2.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( 0, 2 )]
            internal int ScaleProfiles
            {
                get
                {
                    lock( ThreadLock ) {
                        return scaleProfiles;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( scaleProfiles == value )
                            return;
                        scaleProfiles = GetRangeLimitedValue( "ScaleProfiles", value );
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ScaleProfiles", scaleProfiles );
                }
            }

            #endregion // ScaleProfiles

            #region Strategies

            #region ShowMvp

            private bool showMvp = true;

            /// <summary>
            /// Default true. This starts the strategy marker toggles, which all report
            /// BarsSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowMvp
            {
                get
                {
                    lock( ThreadLock ) {
                        return showMvp;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showMvp == value )
                            return;
                        showMvp = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ShowMvp", showMvp );
                }
            }

            #endregion // ShowMvp

            #region ShowPenetration

            private bool showPenetration = true;

            /// <summary>
            /// Default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowPenetration
            {
                get
                {
                    lock( ThreadLock ) {
                        return showPenetration;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showPenetration == value )
                            return;
                        showPenetration = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ShowPenetration", showPenetration );
                }
            }

            #endregion // ShowPenetration

            #region ShowValueArea

            private bool showValueArea = true;

            /// <summary>
            /// Default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowValueArea
            {
                get
                {
                    lock( ThreadLock ) {
                        return showValueArea;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showValueArea == value )
                            return;
                        showValueArea = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ShowValueArea", showValueArea );
                }
            }

            #endregion // ShowValueArea

            #region ShowPoc

            private bool showPoc = true;

            /// <summary>
            /// Default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowPoc
            {
                get
                {
                    lock( ThreadLock ) {
                        return showPoc;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showPoc == value )
                            return;
                        showPoc = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ShowPoc", showPoc );
                }
            }

            #endregion // ShowPoc

            #region ApvsDisplayed

            /// <summary>
            /// A byte bit mask over the nested ApvsDisplayed constants. The default 12 is
            /// 0x04|0x08, BarWeightedAverageTickSize plus BarMaxTickSize. The upper bound 15 is
            /// 0x01+0x02+0x04+0x08, so every combination of the four bits is in range.
            /// </summary>
            private byte apvsDisplayed = 12;

            [AdPropertyView( true, false, true )]
            [RangeLimit( 0, 15 )]
            internal byte ApvsDisplayed
            {
                get
                {
                    lock( ThreadLock ) {
                        return apvsDisplayed;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( apvsDisplayed == value )
                            return;
                        apvsDisplayed = GetRangeLimitedValue( "ApvsDisplayed", value );
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ApvsDisplayed", apvsDisplayed );
                }
            }

            #endregion // ApvsDisplayed

            #region ShowBarTav

            private bool showBarTav = true;

            /// <summary>
            /// Default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowBarTav
            {
                get
                {
                    lock( ThreadLock ) {
                        return showBarTav;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showBarTav == value )
                            return;
                        showBarTav = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ShowBarTav", showBarTav );
                }
            }

            #endregion // ShowBarTav

            #region ShowHeat

            private bool showHeat = true;

            /// <summary>
            /// Default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowHeat
            {
                get
                {
                    lock( ThreadLock ) {
                        return showHeat;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showHeat == value )
                            return;
                        showHeat = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ShowHeat", showHeat );
                }
            }

            #endregion // ShowHeat

            #region ShowLiftedLoweredAuctions

            private bool showLiftedLoweredAuctions = true;

            /// <summary>
            /// Default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowLiftedLoweredAuctions
            {
                get
                {
                    lock( ThreadLock ) {
                        return showLiftedLoweredAuctions;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showLiftedLoweredAuctions == value )
                            return;
                        showLiftedLoweredAuctions = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ShowLiftedLoweredAuctions", showLiftedLoweredAuctions );
                }
            }

            #endregion // ShowLiftedLoweredAuctions

            #region ShowPriceAbsorptionMarkers

            private bool showPriceAbsorptionMarkers = true;

            /// <summary>
            /// Default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowPriceAbsorptionMarkers
            {
                get
                {
                    lock( ThreadLock ) {
                        return showPriceAbsorptionMarkers;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showPriceAbsorptionMarkers == value )
                            return;
                        showPriceAbsorptionMarkers = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ShowPriceAbsorptionMarkers", showPriceAbsorptionMarkers );
                }
            }

            #endregion // ShowPriceAbsorptionMarkers

            #region ShowCumTaDeltaZeros

            private bool showCumTaDeltaZeros = true;

            /// <summary>
            /// Default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowCumTaDeltaZeros
            {
                get
                {
                    lock( ThreadLock ) {
                        return showCumTaDeltaZeros;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showCumTaDeltaZeros == value )
                            return;
                        showCumTaDeltaZeros = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ShowCumTaDeltaZeros", showCumTaDeltaZeros );
                }
            }

            #endregion // ShowCumTaDeltaZeros

            #region ShowMarkersWhenNarrow

            private bool showMarkersWhenNarrow = false;

            /// <summary>
            /// Default false, the only marker toggle here that starts off.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowMarkersWhenNarrow
            {
                get
                {
                    lock( ThreadLock ) {
                        return showMarkersWhenNarrow;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showMarkersWhenNarrow == value )
                            return;
                        showMarkersWhenNarrow = value;
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.BarsSettingsChanged ),
                        "ShowMarkersWhenNarrow", showMarkersWhenNarrow );
                }
            }

            #endregion // ShowMarkersWhenNarrow

            #endregion // Strategies

            #region ChartingOhlcPriceSeries

            private int chartingOhlcSource = (int) AdBarsOhlcPriceSeries.Close;

            /// <summary>
            /// Default Close, the upper end of the Open..Close range; it raises ChartingChanged
            /// rather than BarsSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( (int)AdBarsOhlcPriceSeries.Open, (int)AdBarsOhlcPriceSeries.Close ) ]
            internal int ChartingOhlcSource
            {
                get
                {
                    lock( ThreadLock ) {
                        return chartingOhlcSource;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( chartingOhlcSource == value )
                            return;
                        chartingOhlcSource = GetRangeLimitedValue( "ChartingOhlcSource", value );
                    }
                    InvokeEvent<AdBarsEventArgsState>( new AdBarsEventArgs( AdBarsEventArgsState.ChartingChanged ),
                        "ChartingOhlcSource", chartingOhlcSource );
                }
            }
            #endregion // ChartingOhlcPriceSeries
        }

        #endregion // Bars

        #region Session Profiles

        /// <summary>
        /// Session profile display. Changes are reported through AdSessionProfilesEventArgs:
        /// VisibilityChanged for Hide, DisplayStyleChanged, ProfileSelectionChanged for
        /// ProfileSelection and PriorSessions, AutoScaleChanged, and SessionProfilesSettingsChanged
        /// for the rest.
        /// </summary>
        public class SessionProfilesSettings : AbstractAdSettings
        {
            public SessionProfilesSettings()
            {
                // The defaults Volume and Text|Profiles are accepted values, so these calls leave
                // them unchanged.
                volumeDisplay = RestrictVolumeDisplayMode( volumeDisplay );
                barDisplayMode = RestrictBarDisplayMode( barDisplayMode );
            }

            public override void ReadXml( XmlReader reader )
            {
                // Re-applies both restrictions after loading, so an unaccepted stored value falls
                // back to Volume or Text|Profiles.
                base.ReadXml( reader );

                volumeDisplay = RestrictVolumeDisplayMode( volumeDisplay );
                barDisplayMode = RestrictBarDisplayMode( barDisplayMode );
            }

            #region Profile Settings
            #region Hide

            private bool hide = false;

            /// <summary>
            /// True hides, the opposite sense of the Show flags in other groups. Default false;
            /// reports VisibilityChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool Hide
            {
                get
                {
                    lock( ThreadLock ) {
                        return hide;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( hide == value )
                            return;
                        hide = value;
                    }
                    InvokeEvent<AdSessionProfilesEventArgsState>( new AdSessionProfilesEventArgs( AdSessionProfilesEventArgsState.VisibilityChanged ),
                        "Hide", hide );
                }
            }

            #endregion // ShowSessionProfiles

            #region DisplayStyle

            private int displayStyle = (int)ProfilesDisplayStyle.TIR;

            /// <summary>
            /// Default TIR, the upper bound, with Peace as the lower bound. The nested
            /// SessionProfilesDisplayStyle.Profiles constant equals TIR.
            /// </summary>
            [RangeLimit( (int)ProfilesDisplayStyle.Peace, (int)ProfilesDisplayStyle.TIR )]
            [AdPropertyView( true, false, true )]
            internal int DisplayStyle
            {
                get
                {
                    lock( ThreadLock ) {
                        return displayStyle;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( displayStyle == value )
                            return;

                        displayStyle = GetRangeLimitedValue( "DisplayStyle", value );
                    }
                    InvokeEvent<AdSessionProfilesEventArgsState>( new AdSessionProfilesEventArgs( AdSessionProfilesEventArgsState.DisplayStyleChanged ),
                        "DisplayStyle", displayStyle );
                }
            }

            #endregion // DisplayStyle

            #region ProfileSelection

            private int profileSelection = (int)ProfilesSessions.Options1;

            /// <summary>
            /// Default Options1, the lower end of the Options1..Options1only range; reports
            /// ProfileSelectionChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( (int)ProfilesSessions.Options1, (int)ProfilesSessions.Options1only )]
            internal int ProfileSelection
            {
                get
                {
                    lock( ThreadLock ) {
                        return profileSelection;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( profileSelection == value )
                            return;

                        profileSelection = GetRangeLimitedValue( "ProfileSelection", value );
                    }
                    InvokeEvent<AdSessionProfilesEventArgsState>( new AdSessionProfilesEventArgs( AdSessionProfilesEventArgsState.ProfileSelectionChanged ),
                        "ProfileSelection", profileSelection );
                }
            }

            #endregion // ChartSelection

            #region PriorSessions

            private int priorSessions = 5;

            /// <summary>
            /// Default 5 within 1..255. It reports the same ProfileSelectionChanged state as
            /// ProfileSelection.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( 1, 255 )]
            internal int PriorSessions
            {
                get
                {
                    lock( ThreadLock ) {
                        return priorSessions;
                    }
                }
                set 
                {
                    lock( ThreadLock ) {
                        if( priorSessions == value )
                            return;

                        priorSessions = GetRangeLimitedValue( "PriorSessions", value );
                    }
                    InvokeEvent<AdSessionProfilesEventArgsState>( new AdSessionProfilesEventArgs( AdSessionProfilesEventArgsState.ProfileSelectionChanged ),
                        "PriorSessions", priorSessions );
                }
            }

            #endregion // PriorSessionsDays

            #region DisplayMode

            private BarDisplayMode barDisplayMode = BarDisplayMode.Text | BarDisplayMode.Profiles;

            /// <summary>
            /// Default Text|Profiles (0x03), normalized through RestrictBarDisplayMode.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal BarDisplayMode BarDisplayMode 
            {
                get
                {
                    lock( ThreadLock ) {
                        return barDisplayMode;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( barDisplayMode == value )
                            return;
                        
                        // Have to use only flags that I designed.
                        barDisplayMode = RestrictBarDisplayMode( value );
                    }
                    InvokeEvent<AdSessionProfilesEventArgsState>( new AdSessionProfilesEventArgs( AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged ),
                        "BarDisplayMode", barDisplayMode );
                }
            }

            #endregion // DisplayMode

            #region ShowCurrentSessionPricesOnly

            private bool showCurrentSessionPricesOnly = true;

            /// <summary>
            /// Default true; reports SessionProfilesSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowCurrentSessionPricesOnly
            {
                get
                {
                    lock( ThreadLock ) {
                        return showCurrentSessionPricesOnly;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showCurrentSessionPricesOnly == value )
                            return;

                        showCurrentSessionPricesOnly = value;
                    }
                    InvokeEvent<AdSessionProfilesEventArgsState>( new AdSessionProfilesEventArgs( AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged ),
                        "ShowCurrentSessionPricesOnly", showCurrentSessionPricesOnly );
                }
            }

            #endregion // ShowProfilePricesOnly

            #region ScaleProfilesTogether

            private bool scaleProfilesTogether = false;

            /// <summary>
            /// Default false; reports SessionProfilesSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ScaleProfilesTogether
            {
                get
                {
                    lock( ThreadLock ) {
                        return scaleProfilesTogether;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( scaleProfilesTogether == value )
                            return;
                        scaleProfilesTogether = value;
                    }
                    InvokeEvent<AdSessionProfilesEventArgsState>( new AdSessionProfilesEventArgs( AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged ),
                        "ScaleProfilesTogether", scaleProfilesTogether );
                }
            }

            #endregion // ScaleTogether

            #region UseTrueAuctionBalance

            private bool useTrueAuctionBalance = false;

            /// <summary>
            /// Default false and independent of BarsSettings.UseTrueAuctionBalance.
            /// </summary>
            [AdPropertyView( false, false, false )]
            internal bool UseTrueAuctionBalance
            {
                get
                {
                    lock( ThreadLock ) {
                        return useTrueAuctionBalance;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( useTrueAuctionBalance == value )
                            return;

                        useTrueAuctionBalance = value;
                    }
                    InvokeEvent<AdSessionProfilesEventArgsState>( new AdSessionProfilesEventArgs( AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged ),
                        "UseTrueAuctionBalance", useTrueAuctionBalance );
                }
            }

            #endregion // UseTrueAuctionBalance

            #region VolumeDisplay

            private VolumeDisplayMode volumeDisplay = VolumeDisplayMode.Volume;

            /// <summary>
            /// Normalized by RestrictVolumeDisplayMode like the other volume display fields.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal VolumeDisplayMode VolumeDisplay
            {
                get
                {
                    lock( ThreadLock ) {
                        return volumeDisplay;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( volumeDisplay == value )
                            return;

                        // Have to use only flags that I designed.
                        volumeDisplay = RestrictVolumeDisplayMode( value );
                    }
                    InvokeEvent<AdSessionProfilesEventArgsState>( new AdSessionProfilesEventArgs( AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged ),
                        "VolumeDisplay", volumeDisplay );
                }
            }

            #endregion // VolumeDisplay

            #region ProfileStyle

            private int profileStyle = 1;
        
            /// <summary>
            /// Default 1 within 0..2, unlike the bars group's default of 2.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( 0, 2 )]
            internal int ProfileStyle
            {
                get
                {
                    lock( ThreadLock ) {
                        return profileStyle;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( profileStyle == value )
                            return;
                        profileStyle = GetRangeLimitedValue( "ProfileStyle", value );
                    }
                    InvokeEvent<AdSessionProfilesEventArgsState>( new AdSessionProfilesEventArgs( AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged ),
                        "ProfileStyle", profileStyle );
                }
            }

            #endregion // ProfileStyle

            #region AutoScale

            private int autoScale = (int) SessionProfilesAutoScales.Session;

            /// <summary>
            /// Default Session, the lower end of the Session..VisibleBars range. It is the only
            /// setter here that raises AutoScaleChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( (int)SessionProfilesAutoScales.Session, (int)SessionProfilesAutoScales.VisibleBars )]
            internal int AutoScale
            {
                get 
                {
                    lock( ThreadLock ) {
                        return autoScale;
                    }
                }
                set 
                {
                    lock( ThreadLock ) {
                        if( autoScale == value )
                            return;

                        autoScale = GetRangeLimitedValue( "AutoScale", value );
                    }
                    InvokeEvent<AdSessionProfilesEventArgsState>( new AdSessionProfilesEventArgs( AdSessionProfilesEventArgsState.AutoScaleChanged ),
                        "AutoScale", autoScale );
                }
            }

            #endregion // AutoScale

            #endregion // Profile
        }

        #endregion // Session Profiles

        #region Chart

        /// <summary>
        /// Chart-wide options: font size, cumulative series toggles, transition zones, the Apv
        /// group mask, auto-scaling and spacing, price markers and alerts, display mode, linked
        /// chart, toolbar buttons and profile drawing styles. Each concern has its own
        /// AdChartEventArgs state.
        /// </summary>
        public class ChartSettings : AbstractAdSettings
        {
            public ChartSettings()
            {
                // Passes the initial marker mask through AdPriceMarker.RestrictAdPriceMarkerType,
                // as ReadXml and the setter do for loaded and assigned values.
                autoPriceMarkerTypes = AdPriceMarker.RestrictAdPriceMarkerType( autoPriceMarkerTypes );
            }

            public override void ReadXml(XmlReader reader)
            {
                // Restricts the loaded marker mask after the base read, so a stored value goes
                // through the same check as an assigned one.
                base.ReadXml( reader );

                autoPriceMarkerTypes = AdPriceMarker.RestrictAdPriceMarkerType( autoPriceMarkerTypes );
            }

            #region ChartSettings

            #region FontSize

            private int fontSize = 0;

            /// <summary>
            /// Default 0, the middle of -2..2; it raises FontSizeChanged.
            /// </summary>
            [RangeLimit( -2, 2 )]
            [AdPropertyView( true, false, true )]
            internal int FontSize
            {
                get
                {
                    lock( ThreadLock ) {
                        return fontSize;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( fontSize == value )
                            return;
                        fontSize = GetRangeLimitedValue( "FontSize", value );
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.FontSizeChanged ),
                        "FontSize", fontSize );
                }
            }

            #endregion // FontSize

            #region GlobalColors

            #region ShowCumTrueAuctionDelta

            private bool showCumTrueAuctionDelta = false;

            /// <summary>
            /// Default false. This and the next five settings, through
            /// CumDeltaUsesTrueAuctionBalance, report ShowCumVolumesChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowCumTrueAuctionDelta
            {
                get
                {
                    lock( ThreadLock ) {
                        return showCumTrueAuctionDelta;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showCumTrueAuctionDelta == value )
                            return;
                        showCumTrueAuctionDelta = value;
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.ShowCumVolumesChanged ),
                        "ShowCumTrueAuctionDelta", showCumTrueAuctionDelta );
                }
            }

            #endregion // ShowCumTrueAuctionDelta

            #region ShowCumDelta

            private bool showCumDelta = true;

            /// <summary>
            /// Default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowCumDelta
            {
                get
                {
                    lock( ThreadLock ) {
                        return showCumDelta;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showCumDelta == value )
                            return;
                        showCumDelta = value;
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.ShowCumVolumesChanged ),
                        "ShowCumDelta", showCumDelta );
                }
            }

            #endregion // ShowCumDelta

            #region ShowCumAbsorption

            private bool showCumAbsorption = true;

            /// <summary>
            /// Default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowCumAbsorption
            {
                get
                {
                    lock( ThreadLock ) {
                        return showCumAbsorption;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showCumAbsorption == value )
                            return;
                        showCumAbsorption = value;
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.ShowCumVolumesChanged ),
                        "ShowCumAbsorption", showCumAbsorption );
                }
            }

            #endregion // ShowCumAbsorption

            #region ShowCumVolume

            private bool showCumVolume = true;

            /// <summary>
            /// Default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowCumVolume
            {
                get
                {
                    lock( ThreadLock ) {
                        return showCumVolume;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showCumVolume == value )
                            return;
                        showCumVolume = value;
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.ShowCumVolumesChanged ),
                        "ShowCumVolume", showCumVolume );
                }
            }

            #endregion // ShowCumVolume

            #region ShowVolumeAdjust

            private bool showVolumeAdjust = true;

            /// <summary>
            /// Default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowVolumeAdjust
            {
                get
                {
                    lock( ThreadLock ) {
                        return showVolumeAdjust;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showVolumeAdjust == value )
                            return;
                        showVolumeAdjust = value;
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.ShowCumVolumesChanged ),
                        "ShowVolumeAdjust", showVolumeAdjust );
                }
            }

            #endregion // ShowVolumeAdjust

            #region CumDeltaUsesTrueAuctionBalance

            private bool cumDeltaUsesTrueAuctionBalance = false;

            /// <summary>
            /// Default false. It is grouped with the cumulative toggles by its
            /// ShowCumVolumesChanged state.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool CumDeltaUsesTrueAuctionBalance
            {
                get
                {
                    lock( ThreadLock ) {
                        return cumDeltaUsesTrueAuctionBalance;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( cumDeltaUsesTrueAuctionBalance == value )
                            return;
                        cumDeltaUsesTrueAuctionBalance = value;
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.ShowCumVolumesChanged ),
                        "CumDeltaUsesTrueAuctionBalance", cumDeltaUsesTrueAuctionBalance );
                }
            }

            #endregion // CumDeltaUsesTrueAuctionBalance

            #region ShowTransitionZones

            private bool showTransitionZones = true;

            /// <summary>
            /// Default true. This and ShowPriorTransitionZones report PriceZonesSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowTransitionZones
            {
                get
                {
                    lock( ThreadLock ) {
                        return showTransitionZones;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showTransitionZones == value )
                            return;
                        showTransitionZones = value;
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.PriceZonesSettingsChanged ),
                        "ShowTransitionZones", showTransitionZones );
                }
            }

            #endregion // ShowTransitionZones

            #region ShowPriorTransitionZones

            private bool showPriorTransitionZones = false;

            /// <summary>
            /// Default false.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowPriorTransitionZones
            {
                get
                {
                    lock( ThreadLock ) {
                        return showPriorTransitionZones;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showPriorTransitionZones == value )
                            return;
                        showPriorTransitionZones = value;
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.PriceZonesSettingsChanged ),
                        "ShowPriorTransitionZones", showPriorTransitionZones );
                }
            }

            #endregion // ShowPriorTransitionZones

            #endregion // GlobalColors

            #region ApvsDisplayed

            /// <summary>
            /// An int mask over the nested ApvsGroup constants, whose five bits sum to 0x1F = 31.
            /// The default 31 turns all five on, and the range is 0..31. It raises ShowApvsChanged
            /// and is separate from the byte BarsSettings.ApvsDisplayed.
            /// </summary>
            private int apvsDisplayed = 31;

            [AdPropertyView( true, false, true )]
            [RangeLimit( 0, 31 )]
            internal int ApvsDisplayed
            {
                get
                {
                    lock( ThreadLock ) {
                        return apvsDisplayed;
                    }
                }
                set 
                {
                    lock( ThreadLock ) {
                        if( apvsDisplayed == value )
                            return;
                        apvsDisplayed = GetRangeLimitedValue( "ApvsDisplayed", value );
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.ShowApvsChanged ),
                        "ApvsDisplayed", apvsDisplayed );
                }
            }

            #endregion // ApvsDisplayed

            #region BarsAutoScaleMode

            private int barsAutoScaleMode = (int) AdBarsAutoScaleMode.AUTO;

            /// <summary>
            /// Default AUTO, the upper end of the NONE..AUTO range. This, PreferredLineSpacing and
            /// LevelIIForceVisibleDepth report AutoScaleChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( (int)AdBarsAutoScaleMode.NONE, (int)AdBarsAutoScaleMode.AUTO )]
            internal int BarsAutoScaleMode
            {
                get
                {
                    lock( ThreadLock ) {
                        return barsAutoScaleMode;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( barsAutoScaleMode == value )
                            return;

                        barsAutoScaleMode = GetRangeLimitedValue( "BarsAutoScaleMode", value );
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.AutoScaleChanged ),
                        "BarsAutoScaleMode", barsAutoScaleMode );
                }
            }

            #endregion // BarsAutoSizbleMode

            #region PreferredBarSpacing

            private float preferredLineSpacing = 1.35f;

            /// <summary>
            /// A float with default 1.35f within 0.5..10.
            /// </summary>
            [RangeLimit( 0.5, 10 )]
            [AdPropertyView( true, false, true )]
            internal float PreferredLineSpacing
            {
                get
                {
                    lock( ThreadLock ) {
                        return preferredLineSpacing;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( preferredLineSpacing == value )
                            return;
                        preferredLineSpacing = GetRangeLimitedValue( "PreferredLineSpacing", value );
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.AutoScaleChanged ),
                        "PreferredLineSpacing", preferredLineSpacing );
                }
            }
            #endregion // PreferredBarSpacing

            #region LevelIIForceVisibleDepth

            /// <summary>
            /// Default -1, the lowest value the -1..1000 range allows.
            /// </summary>
            private int levelIIForceVisibleDepth = -1;

            [RangeLimit( -1, 1000 )]
            [AdPropertyView( true, false, true )]
            internal int LevelIIForceVisibleDepth
            {
                get
                {
                    lock( ThreadLock ) {
                        return levelIIForceVisibleDepth;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( levelIIForceVisibleDepth == value )
                            return;
                        levelIIForceVisibleDepth = GetRangeLimitedValue( "LevelIIForceVisibleDepth", value );
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.AutoScaleChanged ),
                        "LevelIIForceVisibleDepth", levelIIForceVisibleDepth );
                }
            }

            #endregion // LevelIIForceVisibleDepth

            #region UserAddedBarMarginRight

            private int userAddedBarMarginRight = 0;

            /// <summary>
            /// Default 0 within 0..99999; it raises AddedBarMarginRightChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( 0, 99999 )]
            internal int UserAddedBarMarginRight
            {
                get
                {
                    lock( ThreadLock ) {
                        return userAddedBarMarginRight;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( userAddedBarMarginRight == value )
                            return;
                        userAddedBarMarginRight = GetRangeLimitedValue( "UserAddedBarMarginRight", value );
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.AddedBarMarginRightChanged ),
                        "UserAddedBarMarginRight", userAddedBarMarginRight );
                }
            }

            #endregion // UserAddedBarMarginRight
            #endregion // ChartSettings

            #region PriceAndAlerts

            #region ShowPriceMarkers

            private bool showPriceMarkers = true;

            /// <summary>
            /// Default true. This, AutoPriceMarkerTypes, PlotVwap and ShowPriceMarkerChartText
            /// report PriceMarkerSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowPriceMarkers
            {
                get
                {
                    lock( ThreadLock ) {
                        return showPriceMarkers;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showPriceMarkers == value )
                            return;
                        showPriceMarkers = value;
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.PriceMarkerSettingsChanged ),
                        "ShowPriceMarkers", showPriceMarkers );
                }
            }

            #endregion // ShowPriceMarkers

            #region AutoPriceMarkerTypes

            /// <summary>
            /// Initialized from an int cast to the marker type. The constructor runs it through
            /// RestrictAdPriceMarkerType before the object is used.
            /// </summary>
            private AdPriceMarker.AdPriceMarkerType autoPriceMarkerTypes =
                    (AdPriceMarker.AdPriceMarkerType)30;

            [AdPropertyView( true, false, true )]
            internal AdPriceMarker.AdPriceMarkerType AutoPriceMarkerTypes
            {
                get
                {
                    lock( ThreadLock ) {
                        return autoPriceMarkerTypes;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( autoPriceMarkerTypes == value )
                            return;

                        autoPriceMarkerTypes = AdPriceMarker.RestrictAdPriceMarkerType( value );
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.PriceMarkerSettingsChanged ),
                        "AutoPriceMarkerTypes", autoPriceMarkerTypes );
                }
            }

            #endregion // AutoPriceMarkerTypes

            #region PlotVwap

            private bool plotVwap = false;

            /// <summary>
            /// Default false.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool PlotVwap
            {
                get
                {
                    lock( ThreadLock ) {
                        return plotVwap;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( plotVwap == value )
                            return;
                        plotVwap = value;
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.PriceMarkerSettingsChanged ),
                        "PlotVwap", plotVwap );
                }
            }

            #endregion // PlotVwap

            #region ShowPriceMarkerChartText

            private bool showPriceMarkerChartText = true;

            /// <summary>
            /// Default true.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowPriceMarkerChartText
            {
                get
                {
                    lock( ThreadLock ) {
                        return showPriceMarkerChartText;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showPriceMarkerChartText == value )
                            return;
                        showPriceMarkerChartText = value;
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.PriceMarkerSettingsChanged ),
                        "ShowPriceMarkerChartText", showPriceMarkerChartText );
                }
            }

            #endregion // ShowPriceMarkerChartText

            #region ShowAlerts

            private bool showAlerts = true;

            /// <summary>
            /// Default true; the only setter that raises AlertSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowAlerts
            {
                get
                {
                    lock( ThreadLock ) {
                        return showAlerts;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showAlerts == value )
                            return;

                        showAlerts = value;
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.AlertSettingsChanged ),
                        "ShowAlerts", showAlerts );
                }
            }

            #endregion // ShowAlerts
            #endregion // Alerts

            #region DisplayMode

            private int displayMode = (int)AdChartDisplayMode.NONE;

            /// <summary>
            /// Default NONE, the lower end of the NONE..CONCISE range; it raises
            /// DisplayModeChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            [RangeLimit( (int)AdChartDisplayMode.NONE, (int)AdChartDisplayMode.CONCISE )]
            internal int DisplayMode
            {
                get
                {
                    lock( ThreadLock ) {
                        return displayMode;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( displayMode == value )
                            return;
                        displayMode = GetRangeLimitedValue( "DisplayMode", value );
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.DisplayModeChanged ),
                        "DisplayMode", displayMode );
                }
            }

            #endregion // DisplayMode

            #region LinkedChartId

            /// <summary>
            /// Has no initializer and is stored as assigned, without range limiting; changes raise
            /// LinkedChartIdChanged.
            /// </summary>
            private LinkedChartId linkedChartId;

            [AdPropertyView( true, false, true )]
            internal LinkedChartId LinkedChartId
            {
                get
                {
                    lock( ThreadLock ) {
                        return linkedChartId;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( linkedChartId == value )
                            return;
                        linkedChartId = value;
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.LinkedChartIdChanged ),
                        "LinkedChartId", linkedChartId );
                }
            }

            #endregion // LinkedChartId

            #region OneClick Chart Trading
            #region ShowToolBarButtonsOnChart

            /// <summary>
            /// Default false; the only setter here that raises ChartSettingsChanged.
            /// </summary>
            private bool showToolBarButtonsOnChart = false;

            /// <summary>
            /// Show the OneClick, chart links, ?? toolbars in addition to the Profile lite buttons.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ShowToolBarButtonsOnChart
            {
                get
                {
                    lock( ThreadLock ) {
                        return showToolBarButtonsOnChart;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( showToolBarButtonsOnChart == value )
                            return;

                        showToolBarButtonsOnChart =  value;
                    }
                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.ChartSettingsChanged ),
                        "ShowToolBarButtonsOnChart", showToolBarButtonsOnChart );
                }
            }

            #endregion // ShowToolBarButtonsOnChart
            #endregion // OneClick Chart Trading

            #region TrueAuctionBalance

            #region ProfileSegmentsUseBuySellColors

            private bool profileSegmentsUseBuySellColors = false;

            /// <summary>
            /// Default false. This and the two hollow-drawing flags report
            /// VolumeProfileSettingsChanged.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool ProfileSegmentsUseBuySellColors
            {
                get
                {
                    lock( ThreadLock ) {
                        return profileSegmentsUseBuySellColors;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( profileSegmentsUseBuySellColors == value )
                            return;
                        profileSegmentsUseBuySellColors = value;
                    }

                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.VolumeProfileSettingsChanged ),
                        "ProfileSegmentsUseBuySellColors", profileSegmentsUseBuySellColors );
                }
            }

            #endregion // ProfileSegmentsUseBuySellColors

            #region DrawBarProfilesHollow

            private bool drawBarProfilesHollow = false;

            /// <summary>
            /// Default false.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool DrawBarProfilesHollow
            {
                get
                {
                    lock( ThreadLock ) {
                        return drawBarProfilesHollow;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( drawBarProfilesHollow == value )
                            return;
                        drawBarProfilesHollow = value;
                    }

                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.VolumeProfileSettingsChanged ),
                        "DrawBarProfilesHollow", drawBarProfilesHollow );
                }
            }

            #endregion // DrawBarProfilesHollow

            #region DrawBackgroundProfilesHollow

            private bool drawBackgroundProfilesHollow = false;

            /// <summary>
            /// Default false.
            /// </summary>
            [AdPropertyView( true, false, true )]
            internal bool DrawBackgroundProfilesHollow
            {
                get
                {
                    lock( ThreadLock ) {
                        return drawBackgroundProfilesHollow;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( drawBackgroundProfilesHollow == value )
                            return;
                        drawBackgroundProfilesHollow = value;
                    }

                    InvokeEvent<AdChartEventArgsState>( new AdChartEventArgs( AdChartEventArgsState.VolumeProfileSettingsChanged ),
                        "DrawBackgroundProfilesHollow", drawBackgroundProfilesHollow );
                }
            }

            #endregion // DrawBackgroundProfilesHollow

            #endregion // TrueAuctionBalance
        }

        #endregion // Chart

        #region OneClickChartTradinging

        /// <summary>
        /// A single user switch, starting false, whose changes raise
        /// OneClickChartTradingSettingsChanged.
        /// </summary>
        public class OneClickChartTradingSettings :  AbstractAdSettings
        {
            public OneClickChartTradingSettings()
            {
            }

            #region IsUserOneClickChartTradingEnabled

            private bool isUserOneClickChartTradingEnabled = false;

            /// <summary>
            /// User off/on switch for OneClick chart trading.
            /// </summary>
            [AdPropertyView( false, false, true )]
            internal bool IsUserOneClickChartTradingEnabled
            {
                get
                {
                    lock( ThreadLock ) {
                        return isUserOneClickChartTradingEnabled;
                    }
                }
                set
                {
                    lock( ThreadLock ) {
                        if( isUserOneClickChartTradingEnabled == value )
                            return;
                        isUserOneClickChartTradingEnabled = value;
                    }
                    InvokeEvent<AdOneClickChartTradingEventArgsState>( new AdOneClickChartTradingEventArgs( AdOneClickChartTradingEventArgsState.OneClickChartTradingSettingsChanged ),
                        "IsUserOneClickChartTradingEnabled ", isUserOneClickChartTradingEnabled );
                }
            }

            #endregion // IsUserOneClickChartTradingEnabled
        }

        #endregion // OneClickChartTradinging

        #region Enumerations

        /// <summary>
        /// Accepts only a value equal to one declared member and turns anything else, including
        /// bitwise combinations, into Volume. Delta (0x04) and Off (0x00) pass through; 0x01 or
        /// Volume|Delta (0x06) come back as Volume. Enum.GetValues runs on every call, so each call
        /// scans all declared members.
        /// </summary>
        internal static VolumeDisplayMode RestrictVolumeDisplayMode( VolumeDisplayMode volumeDisplayMode )
        {
            Array values = Enum.GetValues( typeof( VolumeDisplayMode ) );
            foreach( VolumeDisplayMode mode in values )
                if( volumeDisplayMode == mode )
                    return mode;

            return VolumeDisplayMode.Volume; // default on invalid value ...
        }

        /// <summary>
        /// BarDisplayMode flags ...
        /// </summary>
        [Flags]
        public enum BarDisplayMode
        {
            /// <summary>
            /// The bits can combine, but RestrictBarDisplayMode accepts only 0x01, 0x02, 0x03 and
            /// 0x05 out of the eight possible combinations.
            /// </summary>
            Text = 0x01,
            Profiles = 0x02,
            TrueAuctionDeltaAtPrice = 0x04
        }

        /// <summary>
        /// Checks against an explicit list of four values and returns Text|Profiles (0x03) for
        /// anything else. Profiles (0x02) passes; TrueAuctionDeltaAtPrice alone (0x04), 0x06, 0x07
        /// and 0 all become 0x03. A new combination must be added to this list, or it is replaced
        /// on every assignment and load.
        /// </summary>
        internal static BarDisplayMode RestrictBarDisplayMode( BarDisplayMode barDisplayMode )
        {
            List<BarDisplayMode> values = new List<BarDisplayMode>(){ BarDisplayMode.Text, BarDisplayMode.Profiles, BarDisplayMode.Text | BarDisplayMode.Profiles , BarDisplayMode.Text | BarDisplayMode.TrueAuctionDeltaAtPrice };
            foreach( BarDisplayMode enun in values )
                if( barDisplayMode == enun )
                    return enun;

            return BarDisplayMode.Text | BarDisplayMode.Profiles; // default on invalid value ...
        }

        /// <summary>
        /// Each member is a single bit, but RestrictVolumeDisplayMode lets through only one member
        /// at a time, so the setters that use it never hold combinations.
        /// </summary>
        public enum VolumeDisplayMode
        {
            Off = 0x00, // I don't have 0x01 ...

            Volume = 0x02,
            Delta = 0x04,
            TrueAuctionDelta = 0x08,
            Absorption = 0x10,
            AbsorptionDelta = 0x20,

            MaxTradeSize = 0x40, // DO NOT EVER WANT TO VIEW THIS HORRIBLE SETTING !!
            AverageTradeSize = 0x80,
            WeightedAverageTradeSize = 0x0100,

            /// <summary>
            /// An alias with the same value as Off, so the two are indistinguishable once stored.
            /// </summary>
            NoVolumeDisplay = Off
        }

        /// <summary>
        /// A single-member enum, distinct from ChartSettings.DisplayMode, which is an int property
        /// limited by AdChartDisplayMode.
        /// </summary>
        internal enum DisplayMode
        {
            ShowCvd = 2
        }

        internal enum LevelIIDisplayModes
        {
            /// <summary>
            /// Consecutive values 0..2.
            /// </summary>
            Normal = 0,
            HighsOnly = 1,
            AskBidDepth = 2
        }

        internal enum LiiInsideTouchesMode
        {
            /// <summary>
            /// Its members span -1..3, the same span as the RangeLimit and default of
            /// AuctionVisualizerSettings.LiiInsideTouchesMode, which stores an int.
            /// </summary>
            None = -1,
            MaxSinceLiftLower = 0,
            AskBidInitialDepth = 1,
            AskBidFirstAcceptedDepth = 2,
            LeftBehindAskBidDepth = 3
        }

        internal enum ShowDeltasMode
        {
            /// <summary>
            /// Consecutive values 0..5.
            /// </summary>
            ShowSelectedDeltas = 0,
            ShowAcceptedDeltas = 1,
            ShowStrictDeltas = 2,
            ShowAllTimeDeltas = 3,
            ShowCumVolumeAbsorption = 4,
            ShowAllTimeDeltasSinceReset = 5
        }

        // The following are compared directly with the int settings, hence constants.

        /// <summary>
        /// BarsSettings.ApvsDisplayed flags ...
        /// </summary>
        internal static class ApvsDisplayed
        {
            /// <summary>
            /// Four single-bit masks summing to 15, the upper bound of BarsSettings.ApvsDisplayed.
            /// Test a bit with (value &amp; mask) != 0; inside BarsSettings and ChartSettings the
            /// name ApvsDisplayed refers to the property, not this class.
            /// </summary>
            internal const int None = 0x00;
            internal const int BarAverageVolume = 0x01;
            internal const int BarAverageTad = 0x02;
            internal const int BarWeightedAverageTickSize = 0x04;
            internal const int BarMaxTickSize = 0x08;
        }

        /// <summary>
        /// ChartSettings.ApvsDisplayed flags ...
        /// </summary>
        internal static class ApvsGroup
        {
            /// <summary>
            /// Five single-bit masks summing to 31, both the bound and the default of
            /// ChartSettings.ApvsDisplayed.
            /// </summary>
            internal const int Apvs = 0x01;
            internal const int Aads = 0x02;
            internal const int Abvs = 0x04;
            internal const int Wats = 0x08;
            internal const int Mts = 0x10;
        }

        internal static class BarDeltasDisplay
        {
            /// <summary>
            /// Only 0 and 2 are named; there is no constant for 1.
            /// </summary>
            internal const int Absolute = 0;
            internal const int Ratio = 2;
        }

        internal static class BarsAutoScaleMode
        {
            /// <summary>
            /// Values 0..3. Inside ChartSettings the name BarsAutoScaleMode refers to the int
            /// property instead, whose range comes from AdBarsAutoScaleMode.
            /// </summary>
            internal const int NeverAutoScale = 0;
            internal const int AlwaysAutoScale = 1;
            internal const int AutoScaleBelowText = 2;
            internal const int AutoScaleWhenNarrow = 3;
        }

        internal static class BarsHeatMode
        {
            /// <summary>
            /// Alternative names for the two BarsHeat.ModeType values that bound
            /// StrategiesSettings.BarsHeatMode.
            /// </summary>
            internal const int ShowUnsatisfiedAuction = (int)BarsHeat.ModeType.DELTAVOL;
            internal const int ShowBarFrequency = (int)BarsHeat.ModeType.ABSORPTION;
        }

        internal static class PriceScaleDisplayMode
        {
            /// <summary>
            /// Values 1 and 2; no constant is defined for 0.
            /// </summary>
            internal const int Normal = 1;
            internal const int Off = 2;
        }

        internal static class WndDisplayMode
        {
            /// <summary>
            /// Values 0 and 2; no constant is defined for 1.
            /// </summary>
            internal const int Full = 0;
            internal const int BarChart = 2;
        }

        /// <summary>
        /// AdProfileComponent.ProfileStyle values ...
        /// </summary>
        internal static class ProfileStyle
        {
            /// <summary>
            /// Values 0, 2 and 3. InSessionBar (3) lies outside the 0..2 RangeLimit on the
            /// ProfileStyle properties in this file. In BarsSettings and SessionProfilesSettings
            /// the name ProfileStyle refers to their own int property.
            /// </summary>
            internal const int Bars = 0;
            internal const int SegmentsColoredBars = 2;
            internal const int InSessionBar = 3;
        }

        internal static class SessionProfilesDisplayStyle
        {
            /// <summary>
            /// Equal to TIR, which is both the default and the upper bound of
            /// SessionProfilesSettings.DisplayStyle.
            /// </summary>
            internal const int Profiles = (int)ProfilesDisplayStyle.TIR;
        }

        #endregion // Enumerations

        #endregion
    }
}
