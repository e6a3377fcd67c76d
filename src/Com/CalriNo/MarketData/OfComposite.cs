/*
 * Keeps ask and bid update counters for one price level of a composite pair, and reports each
 * increment to the sorted-pairs parent with that level's price. The derived percentage weighs this
 * level's counts against the level-1 counts of the adjacent ticks, reached through Parent.Parent.
 * ImmutableOfComposite holds a fixed copy or sum of counts and caches that percentage on first
 * read, while the mutable class recomputes it on every access.
 */
namespace Com.CalriNo.MarketData {
	using System.Collections.Generic;

	internal abstract class OfComposite : IOfComposite {
		protected int askUpdateCount = 0;
		protected int bidUpdateCount = 0;
		protected OfCompositeCollection.ISortedOfCompositePairsParent SortedPairsParent;
		
		internal void Accumulate(IOfComposite iOfComposite) {
		}
		
		internal virtual void Reset() {
			this.askUpdateCount = 0;
			this.bidUpdateCount = 0;
		}
				
		/// <summary>
		/// Increments one side and then notifies SortedPairsParent with Parent.Price, so both must
		/// be set by the constructor before any update.
		/// </summary>
		internal void UpdateUpdateCount(bool ask) {
			if(ask)
				askUpdateCount++;
			else
				bidUpdateCount++;
			
			SortedPairsParent.NotifyUpdated(Parent.Price);
		}		
		
		public IOfCompositePair Parent { get; private set; }
		
		public int UpdateCount(bool ask) {
			return ask ? askUpdateCount : bidUpdateCount;
		}		
		
		protected OfComposite(IOfCompositePair parent, OfCompositeCollection.ISortedOfCompositePairsParent sortedPairsParent) {
			Parent = parent;
			SortedPairsParent = sortedPairsParent;
		}
		
		public double TrueAuctionAskUpdateCountPct {
			get {
				return getTrueAuctionAskUpdateCountPct(this);
			}
		}
		/// <summary>
		/// Pairs opposing sides across adjacent ticks: next-tick asks minus bids here, plus asks
		/// here minus prior-tick bids, over every count involved. Example: here ask 5 and bid 3,
		/// next-tick ask 2, prior-tick bid 4 gives delta (2-3)+(5-4)=0 and total 8+2+4=14.
		/// </summary>
		private static double getTrueAuctionAskUpdateCountPct(IOfComposite composite) {
			IOfCompositePair nextTick = composite.Parent.Parent.NextTick(composite.Parent.Price);			
			IOfCompositePair priorTick = composite.Parent.Parent.PriorTick(composite.Parent.Price);
			long totalUpdates = composite.UpdateCount(true) + composite.UpdateCount(false);
			long deltaBuySell;
			
			if(nextTick == null)
				deltaBuySell = -composite.UpdateCount(false); 
			else {
				deltaBuySell = nextTick.Level1Composite.UpdateCount(true) - composite.UpdateCount(false);
				totalUpdates += nextTick.Level1Composite.UpdateCount(true);
			}
			
			if(priorTick == null)
				deltaBuySell += composite.UpdateCount(true); 
			else {
				deltaBuySell += composite.UpdateCount(true) - priorTick.Level1Composite.UpdateCount(false);
				totalUpdates += priorTick.Level1Composite.UpdateCount(false);
			}
			
			return VolumeUtil.GetDeltaBuySellPercent(deltaBuySell, totalUpdates);
		}
		
		
		// Inner Classes 
		internal class ImmutableOfComposite : IOfComposite {
			
			internal ImmutableOfComposite(IOfCompositePair parent, IOfComposite clone) {
				Parent = parent;
				this.askUpdateCount = clone.UpdateCount(true); 
				this.bidUpdateCount = clone.UpdateCount(false); 
			}
				
			/// <summary>
			/// Sums every pair's level-2 or level-1 counts as chosen by useLevel2Composites; an
			/// empty sequence leaves both counts at zero.
			/// </summary>
			protected ImmutableOfComposite(IOfCompositePair parent, IEnumerable<IOfCompositePair> composites, bool useLevel2Composites) {
				Parent = parent;
				
				foreach(IOfCompositePair p in composites) {
					IOfComposite composite = useLevel2Composites ? p.Level2Composite : p.Level1Composite;
					
					this.askUpdateCount += composite.UpdateCount(true); 
					this.bidUpdateCount += composite.UpdateCount(false); 
				}
			}
			
			private int askUpdateCount = 0;
			private int bidUpdateCount = 0;		
			/// <summary>
			/// NegativeInfinity marks "not yet computed"; the first read stores the result, so
			/// later changes at neighbouring ticks are not reflected.
			/// </summary>
			private double trueAuctionAskUpdateCountPct = double.NegativeInfinity;			
			
			public IOfCompositePair Parent { get; private set; }
			
			public int UpdateCount(bool ask) {
				return ask ? askUpdateCount : bidUpdateCount;
			}		
			
			public double TrueAuctionAskUpdateCountPct {
				get {
					if(trueAuctionAskUpdateCountPct == double.NegativeInfinity)
						trueAuctionAskUpdateCountPct = getTrueAuctionAskUpdateCountPct(this);
						
					return trueAuctionAskUpdateCountPct;
				}
			}		
		}
	}
}
