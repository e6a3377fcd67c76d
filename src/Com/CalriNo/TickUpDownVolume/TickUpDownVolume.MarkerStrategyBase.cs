/*
 * Base for strategies that set and clear markers on markable targets, tagged with a non-null
 * strategy type. Subclasses supply per-target update and clear; the all-target hooks default to
 * doing nothing and returning false. Adding to a provider runs OnAddedToProvider before the
 * all-target update, while removal clears first and runs OnRemovedFromProvider after. The
 * WithoutUpdating variants only run the hook.
 */
using System;
using System.Collections.Concurrent;

using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using Chart = NinjaTrader.Gui.Chart.Chart;

using Com.CalriNo.MarketData;


namespace Com.CalriNo.TickUpDownVolume
{
	abstract class MarkerStrategy<TMarkers, TMarkable, TStrategy>
		: IDisposable
			where TMarkable: IMarkable<TMarkers, TMarkable, TStrategy>
	{
		protected MarkerStrategy(TStrategy markerStrategyType)
		{
			// TStrategy is unconstrained, so a value type never fails this check.
			if (markerStrategyType == null)
				throw new ArgumentNullException("markerStrategyType", "MarkerStrategy(): markerStrategyType may not be null.");
			MarkerStrategyType = markerStrategyType;
		}


		internal TStrategy MarkerStrategyType { get; private set; }

		internal abstract void UpdateMarkersFor(TMarkable iMarkableTarget, TickType tickType);
		internal abstract void ClearMarkersFor(TMarkable iMarkableTarget);
		
		/// <summary>
		/// Their results are what AddedToProvider and RemovedFromProvider return.
		/// </summary>
		internal virtual bool UpdateMarkersOnAllTargets(IMarkerStrategyProvider<TMarkers, TMarkable, TStrategy> provider)	{ return false; }
		internal virtual bool ClearMarkersOnAllTargets(IMarkerStrategyProvider<TMarkers, TMarkable, TStrategy> provider)	{ return false; }
		

		internal bool AddedToProvider(IMarkerStrategyProvider<TMarkers, TMarkable, TStrategy> provider)
		{
			OnAddedToProvider(provider);

			return UpdateMarkersOnAllTargets(provider);
		}


		internal void AddedToProviderWithoutUpdating(IMarkerStrategyProvider<TMarkers, TMarkable, TStrategy> provider)
		{
			OnAddedToProvider(provider);
		}


		protected virtual void OnAddedToProvider(IMarkerStrategyProvider<TMarkers, TMarkable, TStrategy> provider)
		{
		}


		internal bool RemovedFromProvider(IMarkerStrategyProvider<TMarkers, TMarkable, TStrategy> provider)
		{
			bool areAnyMarkersLeft = ClearMarkersOnAllTargets(provider);

			OnRemovedFromProvider(provider);

			return areAnyMarkersLeft;
		}


		internal void RemovedFromProviderWithoutUpdating(IMarkerStrategyProvider<TMarkers, TMarkable, TStrategy> provider)
		{
			OnRemovedFromProvider(provider);
		}


		protected virtual void OnRemovedFromProvider(IMarkerStrategyProvider<TMarkers, TMarkable, TStrategy> provider)
		{
		}


		/// <summary>
		/// Empty so subclasses can override; overrides that release resources should still call
		/// base.Dispose.
		/// </summary>
		public virtual void Dispose() {}
	}
}
