/*
 * Caches the largest per-price volumes that are used to scale price-axis volume drawing. Each
 * value is held as a pair of [unfiltered, filtered]. OnInitialize subscribes to settings and
 * session events, then fills a prior-session cache and a current-session cache under the
 * market-data lock. The event handlers only mark one or both caches dirty and raise a "Cache"
 * property change. The getters rebuild a dirty cache lazily before they read from it. Range and
 * profile-selection getters instead scan bars or sessions directly and return running maxima.
 */
#region Using declarations
using System;
using System.Collections.Generic;

using Com.CalriNo.MarketData;
using Com.CalriNo.Util;
using Com.CalriNo.TickUpDownVolume;
#endregion

namespace Com.AuctionDashboard.MarketData
{
    class	AdPriceScaleVolumeCache : AbstractAdComponent
    {
        // Data members
        // ------------
        private BarData						maxPriceVolumeBar;
        /// <summary>
        /// This field and the one above hold the bars that SessionData currently reports as having
        /// the session's largest per-price volume, unfiltered and filtered. They are kept so that
        /// handleMaxVolumePriceChanged can be detached from the old bar when SessionData nominates
        /// a new one.
        /// </summary>
        private BarData						maxPriceVolumeBarFiltered;

        // volume arrays of [ none filtered, filtered ] bar volumes
        private List<float[]>				priorSessionVolumes		= new List<float[]>( 5 );
        /// <summary>
        /// Each list holds one two-element array per prior session, index-aligned with
        /// SessionData.PriorSessions. The list above holds the max per-price volume of each
        /// session's largest bar. This list holds the max per-price volume of each session's
        /// session bar.
        /// </summary>
        private List<float[]>				priorSessionBarVolumes	= new List<float[]>( 5 );

        /// <summary>
        /// The same pair for the current session's largest bar. A missing value is stored as 0.
        /// </summary>
        private float[]						currentSessionVolumes	= new float[2];

        /// <summary>
        /// This flag also stays true after a rebuild when there are no prior sessions, or when any
        /// prior session lacked an unfiltered max volume price, so the next query retries.
        /// </summary>
        private bool						priorIsDirty			= true;				// true if internals must be updated
        /// <summary>
        /// This flag also stays true after a rebuild when the current max bar has no unfiltered max
        /// volume price. A missing filtered value does not keep it dirty.
        /// </summary>
        private bool						currentIsDirty			= true;				// true if internals must be updated


        // Properties
        // ----------
        SessionData							SessionData				{ get { return Ad.AdMarketData.SessionData; } }
        /// <summary>
        /// The handlers write the dirty flags and swap the per-bar subscriptions while holding this
        /// lock.
        /// </summary>
        object								MarketDataTreeLock		{ get { return Ad.AdMarketData.MarketDataTreeLock; } }


        // Construction-disposal
        // ---------------------
        internal	AdPriceScaleVolumeCache( NinjaTrader.Indicator.AuctionDashboard ad )
            :
            base( ad )
        {
            ExchangeManagedLogger( Ad.AdClientDebugger.MarketDataLogger );
        }

        /// <summary>
        /// The max-volume bars are read and subscribed under the lock, so the fields and their
        /// handlers match the tree's state. Both caches are then filled immediately.
        /// </summary>
        protected override void			OnInitialize()																		// use this method to subscribe to events
        {
            AdEvents.FilterEvent			+= handleFilterEvent;
            AdEvents.BarsEvent				+= handleBarsEvent;
            AdEvents.SessionProfilesEvent	+= handleSessionProfilesEvent;
            SessionData.BackFilled			+= handleBackFilled;
            SessionData.NewSession			+= handleNewSession;

            // A change on the session bar can only affect the current-session pair, so its handler
            // dirties only the current cache.
            SessionData.SessionBar.MaxVolumePriceChanged			+= handleSessionBarMaxVolumePriceChanged;
            // When SessionData nominates a different max-volume bar, the handler moves the per-bar
            // subscription to the new bar.
            SessionData.MaxPriceVolumeBarChanged					+= handleSessionMaxPriceVolumeBarChanged;

            lock( MarketDataTreeLock )
            {
                maxPriceVolumeBar	= SessionData.MaxPriceVolumeBar;
                if( maxPriceVolumeBar != null )
                    maxPriceVolumeBar.MaxVolumePriceChanged			+= handleMaxVolumePriceChanged;
                maxPriceVolumeBarFiltered	= SessionData.MaxPriceVolumeBarFiltered;
                if( maxPriceVolumeBarFiltered != null )
                    maxPriceVolumeBarFiltered.MaxVolumePriceChanged	+= handleMaxVolumePriceChanged;

                cachePriorPriceVolumes();
                cacheCurrentPriceVolumes();
            }
        }

        /// <summary>
        /// Detaches every handler added here or by later subscription swaps. It then drops the bar
        /// references, empties the prior lists and marks both caches dirty, so any later query or
        /// re-initialization rebuilds from scratch.
        /// </summary>
        protected override void			OnDispose()																			// use this method to unsubscribe from events
        {
            AdEvents.FilterEvent			-= handleFilterEvent;
            AdEvents.BarsEvent				-= handleBarsEvent;
            AdEvents.SessionProfilesEvent	-= handleSessionProfilesEvent;
            SessionData.BackFilled			-= handleBackFilled;
            SessionData.NewSession			-= handleNewSession;

            SessionData.SessionBar.MaxVolumePriceChanged			-= handleSessionBarMaxVolumePriceChanged;
            SessionData.MaxPriceVolumeBarChanged					-= handleSessionMaxPriceVolumeBarChanged;

            lock( MarketDataTreeLock )
            {
                if( maxPriceVolumeBar != null )
                    maxPriceVolumeBar.MaxVolumePriceChanged			-= handleMaxVolumePriceChanged;
                if( maxPriceVolumeBarFiltered != null )
                    maxPriceVolumeBarFiltered.MaxVolumePriceChanged	-= handleMaxVolumePriceChanged;
            }

            maxPriceVolumeBar			= null;
            maxPriceVolumeBarFiltered	= null;

            priorSessionVolumes.Clear();
            priorSessionBarVolumes.Clear();

            priorIsDirty				= true;
            currentIsDirty				= true;
        }


        // Event handling
        // --------------
        #region Event handlers

        // AdEvents events
        // ---------------
        private void	handleFilterEvent( object sender, AdFilterEventArgs e )
        {
            // Only a size change or an aggregation change invalidates the caches. Any other filter
            // state is ignored.
            var state	= ( AdFilterEventArgsState ) e.State;

            if( state == AdFilterEventArgsState.SizeChanged ||
                state == AdFilterEventArgsState.UseAggregationChanged
                )
            {
                lock( MarketDataTreeLock )
                {
                    priorIsDirty			= true;
                    currentIsDirty			= true;
                }

                // This is raised after the lock is released, so a listener that queries the cache
                // finds it dirty and triggers a rebuild.
                OnPropertyChanged( "Cache" );
            }
        }

        private void	handleBarsEvent( object sender, AdBarsEventArgs e )
        {
            var state	= ( AdBarsEventArgsState ) e.State;

            // Only a change of bar settings invalidates both caches. Other bar states are ignored.
            if( state == AdBarsEventArgsState.BarsSettingsChanged )
            {
                lock( MarketDataTreeLock )
                {
                    priorIsDirty			= true;
                    currentIsDirty			= true;
                }

                OnPropertyChanged( "Cache" );
            }
        }

        private void	handleSessionProfilesEvent( object sender, AdSessionProfilesEventArgs e )
        {
            var state	= ( AdSessionProfilesEventArgsState ) e.State;

            // Only a change of session-profile settings invalidates both caches.
            if( state == AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged )
            {
                lock( MarketDataTreeLock )
                {
                    priorIsDirty			= true;
                    currentIsDirty			= true;
                }

                OnPropertyChanged( "Cache" );
            }
        }


        // SessionData events
        // ------------------
        private void	handleBackFilled( object sender, EventArgs e )
        {
            // A backfill invalidates both the prior and the current caches.
            lock( MarketDataTreeLock )
            {
                priorIsDirty				= true;
                currentIsDirty				= true;
            }

            BeginInvokePropertyChanged( "Cache" );
        }

        private void	handleNewSession( object sender, EventArgs e )
        {
            // The prior arrays are index-aligned with PriorSessions, so a new session invalidates
            // them as well as the current pair.
            lock( MarketDataTreeLock )
            {
                priorIsDirty				= true;
                currentIsDirty				= true;
            }

            BeginInvokePropertyChanged( "Cache" );
        }

        private void	handleSessionBarMaxVolumePriceChanged( object sender, EventArgs e )
        {
            // Only the current pair depends on the live session bar, so the prior cache is left as
            // it is.
            lock( MarketDataTreeLock )
            {
                currentIsDirty				= true;
            }

            BeginInvokePropertyChanged( "Cache" );
        }

        private void	handleSessionMaxPriceVolumeBarChanged( object sender, EventArgs e )
        {
            // The handler is unsubscribed from the old bar before the field is replaced. Otherwise
            // the old bar would keep calling handleMaxVolumePriceChanged, and a later swap could
            // no longer detach it. Either new bar may be null, and it is only subscribed when
            // present.
            lock( MarketDataTreeLock )
            {
                currentIsDirty				= true;

                if( maxPriceVolumeBar != null )
                    maxPriceVolumeBar.MaxVolumePriceChanged			-= handleMaxVolumePriceChanged;
                maxPriceVolumeBar			= SessionData.MaxPriceVolumeBar;
                if( maxPriceVolumeBar != null )
                    maxPriceVolumeBar.MaxVolumePriceChanged			+= handleMaxVolumePriceChanged;								// may be null

                if( maxPriceVolumeBarFiltered != null )
                    maxPriceVolumeBarFiltered.MaxVolumePriceChanged	-= handleMaxVolumePriceChanged;
                maxPriceVolumeBarFiltered	= SessionData.MaxPriceVolumeBarFiltered;
                if( maxPriceVolumeBarFiltered != null )
                    maxPriceVolumeBarFiltered.MaxVolumePriceChanged	+= handleMaxVolumePriceChanged;
            }

            BeginInvokePropertyChanged( "Cache" );
        }


        // Data handling events
        // --------------------
        private void	handleMaxVolumePriceChanged( object sender, EventArgs e )
        {
            // Both the unfiltered and the filtered max bar call this handler, and either one
            // firing invalidates only the current pair.
            lock( MarketDataTreeLock )
            {
                currentIsDirty				= true;
            }

            BeginInvokePropertyChanged( "Cache" );
        }

        #endregion Event handling


        // Methods
        // -------
        private void	cachePriorPriceVolumes()
        {
            // Rebuilds both prior lists from scratch. With no prior sessions the lists stay empty
            // and priorIsDirty stays true, so every query tries again.
            priorSessionVolumes.Clear();
            priorSessionBarVolumes.Clear();

            if( SessionData.PriorSessions.Count == 0 )
            {
                priorIsDirty				= true;
                return;
            }

            // The cache is assumed clean, then reset to dirty by any missing unfiltered value
            // below. A missing filtered value leaves 0 without dirtying the cache.
            priorIsDirty					= false;

            foreach( var priorSession in SessionData.PriorSessions )						// may be tens of sessions
            {
                // Both arrays are added before they are filled, so list indexes stay aligned with
                // PriorSessions even when a value is missing and left at 0.
                float[] priorSessionVolume		= new float[2];
                float[] priorSessionBarVolume	= new float[2];
                priorSessionVolumes.Add( priorSessionVolume );
                priorSessionBarVolumes.Add( priorSessionBarVolume );

                // For example, if the second of three prior sessions has no max volume price yet,
                // its [0] stays 0 and priorIsDirty ends true, so the next getter call rebuilds all
                // three.
                if( priorSession.MaxPriceVolumeBar != null &&
                    priorSession.MaxPriceVolumeBar.MaxVolumePrice != null
                    )
                    priorSessionVolume[0]		= priorSession.MaxPriceVolumeBar.MaxVolumePrice.Volume( TickType.Total );
                else
                    priorIsDirty				= true;

                if( priorSession.SessionBar.MaxVolumePrice != null )
                    priorSessionBarVolume[0]	= priorSession.SessionBar.MaxVolumePrice.Volume( TickType.Total );
                else
                    priorIsDirty				= true;

                if( priorSession.MaxPriceVolumeBarFiltered != null &&
                    priorSession.MaxPriceVolumeBarFiltered.MaxVolumePriceFiltered != null
                    )
                    priorSessionVolume[1]		= priorSession.MaxPriceVolumeBarFiltered.MaxVolumePriceFiltered.Volume( TickType.Total, true );

                if( priorSession.SessionBar.MaxVolumePriceFiltered != null )
                    priorSessionBarVolume[1]	= priorSession.SessionBar.MaxVolumePriceFiltered.Volume( TickType.Total, true );
            }
        }

        private void	cacheCurrentPriceVolumes()
        {
            // The cache is assumed clean, and only a missing unfiltered value sets it dirty again.
            currentIsDirty					= false;

            if( SessionData.MaxPriceVolumeBar != null &&
                SessionData.MaxPriceVolumeBar.MaxVolumePrice != null
                )
                currentSessionVolumes[0]	= SessionData.MaxPriceVolumeBar.MaxVolumePrice.Volume( TickType.Total );
            else
            {
                currentSessionVolumes[0]	= 0;
                currentIsDirty				= true;
            }

            if( SessionData.MaxPriceVolumeBarFiltered != null &&
                SessionData.MaxPriceVolumeBarFiltered.MaxVolumePriceFiltered != null
                )
                currentSessionVolumes[1]	= SessionData.MaxPriceVolumeBarFiltered.MaxVolumePriceFiltered.Volume( TickType.Total, true );
            else
                currentSessionVolumes[1]	= 0;
        }


        // Methods - public
        // --------------
        internal bool					IncludeTpoBackFillBarsInScaling			{ get; set; }

        /// <summary>
        /// Returns a new [unfiltered, filtered] pair for scaling one bar, and BarId picks the
        /// source. Ids -3 and -2 read the bar's own max volume prices. Id -1 reads the current
        /// session bar directly, or a prior session bar from the cache. Any other id uses the
        /// cached pair for the largest bar of its parent session.
        /// </summary>
        internal float[]				GetBarDataPriceScaleVolumes( BarData barData )
        {
            switch( barData.BarId )
            {
                case	-3:
                case	-2:
                    // Ids -3 and -2 are computed fresh on every call and never cached. A missing
                    // price yields 0.
                    return new float[]
                        {
                            barData.MaxVolumePrice != null		? barData.MaxVolumePrice.Volume( TickType.Total ) : 0,
                            barData.MaxVolumePriceFiltered != null
                            ? barData.MaxVolumePriceFiltered.Volume( TickType.Total, true ) : 0
                        };

                case	-1:
                    if( barData == SessionData.SessionBar )
                        return new float[]
                            {
                                barData.MaxVolumePrice != null		? barData.MaxVolumePrice.Volume( TickType.Total ) : 0,
                                barData.MaxVolumePriceFiltered != null
                                ? barData.MaxVolumePriceFiltered.Volume( TickType.Total, true ) : 0
                            };
                    else
                    {
                        // The cache is rebuilt when it is dirty or when its length no longer
                        // matches PriorSessions.Count, which keeps the index lookup below in
                        // range.
                        if( priorIsDirty ||
                            priorSessionBarVolumes.Count != SessionData.PriorSessions.Count
                            )
                            cachePriorPriceVolumes();

                        // IndexOf gives -1 when the bar's parent is not a prior session. Control
                        // then breaks out of the switch and a zero pair is returned.
                        int	priorSessionBarIndex	= SessionData.PriorSessions.IndexOf( barData.Parent );
                        if( priorSessionBarIndex >= 0 )
                            return new float[]
                                {
                                    priorSessionBarVolumes[ priorSessionBarIndex ][ 0 ],
                                    priorSessionBarVolumes[ priorSessionBarIndex ][ 1 ]
                                };
                    }
                    break;

                default:
                    // Every bar of the current session shares the single cached current pair, so
                    // all of them scale to that session's largest per-price volume.
                    if( barData.Parent == SessionData )
                    {
                        if( currentIsDirty )
                            cacheCurrentPriceVolumes();

                        return new float[]
                            {
                                currentSessionVolumes[ 0 ],
                                currentSessionVolumes[ 1 ]
                            };
                    }
                    else
                    {
                        // The same length check as the -1 branch, here against the prior
                        // largest-bar list.
                        if( priorIsDirty ||
                            priorSessionVolumes.Count != SessionData.PriorSessions.Count
                            )
                            cachePriorPriceVolumes();

                        int	priorSessionIndex	= SessionData.PriorSessions.IndexOf( barData.Parent );
                        if( priorSessionIndex >= 0 )
                            return new float[]
                                {
                                    priorSessionVolumes[ priorSessionIndex ][ 0 ],
                                    priorSessionVolumes[ priorSessionIndex ][ 1 ]
                                };
                    }
                    break;
            }

            // Reached when no session matched the bar. The result is [0, 0].
            return new float[2];
        }

        /// <summary>
        /// Ordinary bars (BarId &gt;= 0) that have a parent take their parent session's max down
        /// and up volumes, so every bar of a session gets the same pair. Bars with a negative id,
        /// or with no parent, use their own values. Element 0 comes from GetMaxUpDownVolume(false)
        /// and element 1 from GetMaxUpDownVolume(true).
        /// </summary>
        internal float[]				GetBarDataPriceScaleDownUpVolumes( BarData barData )
        {
            if( barData.BarId >= 0 &&
                barData.Parent != null
                )
                return new float[]
                    {
                        barData.Parent.GetMaxUpDownVolume( false ),
                        barData.Parent.GetMaxUpDownVolume( true )
                    };

            return new float[]
                {
                    barData.GetMaxUpDownVolume( false ),
                    barData.GetMaxUpDownVolume( true )
                };
        }

        /// <summary>
        /// Takes a running maximum over the inclusive range startBarId..endBarId. Ids that
        /// TryGetBar cannot find are skipped. Bars whose DataType is TpoBackFill or higher are also
        /// skipped, unless IncludeTpoBackFillBarsInScaling is set. For example, unfiltered volumes
        /// of 120, 340 and 90 give volumes[0] = 340. A range with start greater than end returns
        /// [0, 0].
        /// </summary>
        internal float[]				GetBarDataPriceScaleVolumesForRange( int startBarId, int endBarId )
        {
            float[]	volumes	= new float[2];

            for( int barId = startBarId; barId <= endBarId; barId++ )							// can be thousands of bars
            {
                BarData	barData;
                if( SessionData.TryGetBar( barId, out barData ) &&
                    ( IncludeTpoBackFillBarsInScaling || barData.DataType < DataType.TpoBackFill )
                    )
                {
                    if( barData.MaxVolumePrice != null )
                        volumes[ 0 ]	= Math.Max( volumes[ 0 ], ( float ) barData.MaxVolumePrice.Volume( TickType.Total ) );

                    if( barData.MaxVolumePriceFiltered != null )
                        volumes[ 1 ]	= Math.Max( volumes[ 1 ], ( float ) barData.MaxVolumePriceFiltered.Volume( TickType.Total, true ) );
                }
            }

            return volumes;
        }

        /// <summary>
        /// Uses the same range walk and the same filters as above, but takes maxima of each bar's
        /// max down and up volumes.
        /// </summary>
        internal float[]				GetBarDataPriceScaleDownUpVolumesForRange( int startBarId, int endBarId )
        {
            float[]	volumes	= new float[2];

            for( int barId = startBarId; barId <= endBarId; barId++ )							// can be thousands of bars
            {
                BarData	barData;
                if( SessionData.TryGetBar( barId, out barData ) &&
                    ( IncludeTpoBackFillBarsInScaling || barData.DataType < DataType.TpoBackFill )
                    )
                {
                    volumes[ 0 ]	= Math.Max( volumes[ 0 ], ( float ) barData.GetMaxUpDownVolume( false ) );
                    volumes[ 1 ]	= Math.Max( volumes[ 1 ], ( float ) barData.GetMaxUpDownVolume( true ) );
                }
            }

            return volumes;
        }

        /// <summary>
        /// Starts from the current session bar's pair and widens it according to the profile
        /// selection. Selections 0 and 1 leave the pair unchanged. Selection 2 also takes maxima
        /// over the last PriorSessions entries of the cached session-bar list. Selection 3 also
        /// takes maxima over priorOverlayBar when one is given. Any other selection value leaves
        /// the starting pair.
        /// </summary>
        internal float[]				GetMaxSelectedProfileVolumes( BarData priorOverlayBar )
        {
            float[]	volumes	= new float[2];

            if( SessionData.SessionBar.MaxVolumePrice != null )
                volumes[ 0 ]	= SessionData.SessionBar.MaxVolumePrice.Volume( TickType.Total );
            if( SessionData.SessionBar.MaxVolumePriceFiltered != null )
                volumes[ 1 ]	= SessionData.SessionBar.MaxVolumePriceFiltered.Volume( TickType.Total, true );


            switch( AdProps.SessionProfiles.ProfileSelection )
            {
                case	0:		// current
                    break;
                case	1:		// prior
                    break;
                case	2:		// multiple
                    if( priorIsDirty ||
                        priorSessionBarVolumes.Count != SessionData.PriorSessions.Count
                        )
                        cachePriorPriceVolumes();

                    // The loop walks back from the end of the list. For example, with 10 entries
                    // and PriorSessions = 3, b runs 9, 8, 7. If PriorSessions exceeds the count,
                    // the lower bound clamps to 0, so every entry is used.
                    for( int b = priorSessionBarVolumes.Count - 1;
                         b >= Math.Max( 0, priorSessionBarVolumes.Count - AdProps.SessionProfiles.PriorSessions );
                         b--
                        )
                    {
                        volumes[ 0 ]	= Math.Max( volumes[ 0 ], priorSessionBarVolumes[ b ][ 0 ] );
                        volumes[ 1 ]	= Math.Max( volumes[ 1 ], priorSessionBarVolumes[ b ][ 1 ] );
                    }
                    break;
                case	3:		// overlay
                    if( priorOverlayBar != null )
                    {
                        if( priorOverlayBar.MaxVolumePrice != null )
                            volumes[ 0 ]	= Math.Max( volumes[ 0 ], ( float ) priorOverlayBar.MaxVolumePrice.Volume( TickType.Total ) );
                        if( priorOverlayBar.MaxVolumePriceFiltered != null )
                            volumes[ 1 ]	= Math.Max( volumes[ 1 ], ( float ) priorOverlayBar.MaxVolumePriceFiltered.Volume( TickType.Total, true ) );
                    }
                    break;
            }

            return volumes;
        }

        /// <summary>
        /// Has the same shape as GetMaxSelectedProfileVolumes, but reads max down and up volumes
        /// directly from SessionData, its PriorSessions and priorOverlayBar. No cache is involved.
        /// </summary>
        internal float[]				GetMaxSelectedProfileDownUpVolumes( BarData priorOverlayBar )
        {
            float[]	volumes	= new float[2];

            volumes[ 0 ]		= SessionData.GetMaxUpDownVolume( false );
            volumes[ 1 ]		= SessionData.GetMaxUpDownVolume( true );

            switch( AdProps.SessionProfiles.ProfileSelection )
            {
                case	0:		// current
                    break;
                case	1:		// prior
                    break;
                case	2:		// multiple
                    // The bound clamps to 0 in the same way, so with fewer prior sessions than
                    // requested, all of them are scanned.
                    for( int b = SessionData.PriorSessions.Count - 1;
                         b >= Math.Max( 0, SessionData.PriorSessions.Count - AdProps.SessionProfiles.PriorSessions );
                         b--
                        )
                    {
                        volumes[ 0 ]	= Math.Max( volumes[ 0 ], ( float ) SessionData.PriorSessions[ b ].GetMaxUpDownVolume( false ) );
                        volumes[ 1 ]	= Math.Max( volumes[ 1 ], ( float ) SessionData.PriorSessions[ b ].GetMaxUpDownVolume( true ) );
                    }
                    break;
                case	3:		// overlay
                    if( priorOverlayBar != null )
                    {
                        volumes[ 0 ]	= Math.Max( volumes[ 0 ], ( float ) priorOverlayBar.GetMaxUpDownVolume( false ) );
                        volumes[ 1 ]	= Math.Max( volumes[ 1 ], ( float ) priorOverlayBar.GetMaxUpDownVolume( true ) );
                    }
                    break;
            }

            return volumes;
        }
    }
}
