/*
 * Keeps one marker strategy per strategy key for an owner, and routes strategy changes to either
 * the strategy's own provider hooks or the owner's two callbacks. SetMarkerStrategy is the core
 * path: it detaches and clears any strategy already stored under the key, stores the new one, then
 * asks it to update. A hook that returns false means the strategy did not take on the work, so the
 * matching callback runs at once. The bulk methods (CopyTo, SetAll, the all-strategies update and
 * clear) loop over the dictionary and reuse that same fallback. Dispose empties the dictionary and
 * nulls the provider and both callbacks.
 */
using System;
using System.Collections.Generic;

using Com.CalriNo.MarketData;

namespace Com.CalriNo.TickUpDownVolume
{
    internal class MarkerStrategyProviderHelper<TMarkers, TMarkable, TStrategy>
        : IDisposable
        where TMarkable : IMarkable<TMarkers, TMarkable, TStrategy>
    {
        /// <summary>
        /// Invoked with a strategy whenever its AddedToProvider or UpdateMarkersOnAllTargets call
        /// returns false, so the owner recomputes that strategy's markers itself.
        /// </summary>
        internal delegate void OnUpdateStrategyOnAllTargets(MarkerStrategy<TMarkers, TMarkable, TStrategy> markerStrategy);
        /// <summary>
        /// Invoked with a strategy whenever its RemovedFromProvider or ClearMarkersOnAllTargets
        /// call returns false, so the owner clears that strategy's markers itself.
        /// </summary>
        internal delegate void OnClearStrategyOnAllTargets(MarkerStrategy<TMarkers, TMarkable, TStrategy> markerStrategy);

        internal MarkerStrategyProviderHelper(IMarkerStrategyProvider<TMarkers, TMarkable, TStrategy> provider, OnUpdateStrategyOnAllTargets onUpdateStrategyOnAllTargetsHandler, OnClearStrategyOnAllTargets onClearStrategyOnAllTargetsHandler)
        {
            // Holds at most one strategy per key. The setters remove any existing entry before
            // calling Add, which would otherwise throw on a duplicate key.
            this.Strategies = new Dictionary<TStrategy, MarkerStrategy<TMarkers, TMarkable, TStrategy>>();

            this.Provider = provider;
            this.UpdateStrategyOnAllTargetsHandler = onUpdateStrategyOnAllTargetsHandler;
            this.ClearStrategyOnAllTargetsHandler = onClearStrategyOnAllTargetsHandler;
        }

        internal IMarkerStrategyProvider<TMarkers, TMarkable, TStrategy> Provider { get; private set; }
        internal OnUpdateStrategyOnAllTargets UpdateStrategyOnAllTargetsHandler { get; private set; }
        internal OnClearStrategyOnAllTargets ClearStrategyOnAllTargetsHandler { get; private set; }
        internal IDictionary<TStrategy, MarkerStrategy<TMarkers, TMarkable, TStrategy>> Strategies { get; private set; }

        /// <summary>
        /// Returns null instead of throwing when no strategy is stored under the key.
        /// </summary>
        internal MarkerStrategy<TMarkers, TMarkable, TStrategy> GetMarkerStrategy(TStrategy markerStrategyType)
        {
            MarkerStrategy<TMarkers, TMarkable, TStrategy> result;

            if (Strategies.TryGetValue(markerStrategyType, out result))
                return result;

            return null;
        }

        /// <summary>
        /// Replaces the strategy under a key and returns the one it displaced, or null. Passing a
        /// null strategy only removes. For example, setting B over A clears A (through A or the
        /// clear handler), stores B, updates B (through B or the update handler), then returns A.
        /// </summary>
        internal MarkerStrategy<TMarkers, TMarkable, TStrategy> SetMarkerStrategy(TStrategy markerStrategyType, MarkerStrategy<TMarkers, TMarkable, TStrategy> markerStrategy)
        {
            // The null test only has effect when TStrategy is a reference or nullable type. For a
            // non-nullable value type the comparison is always false.
            if (markerStrategyType == null)
                throw new ArgumentNullException("markerStrategyType", "MarkerStrategyProviderHelper.SetMarkerStrategy: markerStrategyType cannont be null.");

            MarkerStrategy<TMarkers, TMarkable, TStrategy> result;

            if (Strategies.TryGetValue(markerStrategyType, out result))
            {
                // The old strategy is cleared while it is still stored, and before the new
                // strategy is added and updated.
                if (!result.RemovedFromProvider(this.Provider))
                {
                    // not using background updates; do synchronous
                    this.ClearStrategyOnAllTargetsHandler.Invoke(result);
                }

                Strategies.Remove(markerStrategyType);
            }

            // With a null strategy the key stays absent after the removal above.
            if (markerStrategy != null)
            {
                Strategies.Add(markerStrategyType, markerStrategy);

                if (!markerStrategy.AddedToProvider(this.Provider))
                {
                    // not using background updates; do synchronous
                    this.UpdateStrategyOnAllTargetsHandler.Invoke(markerStrategy);
                }
            }

            return result;
        }

        /// <summary>
        /// Does the same dictionary bookkeeping but calls only the WithoutUpdating hooks and never
        /// invokes either handler, so no markers are cleared or recomputed here.
        /// </summary>
        internal MarkerStrategy<TMarkers, TMarkable, TStrategy> SetMarkerStrategyWithoutUpdating(TStrategy markerStrategyType, MarkerStrategy<TMarkers, TMarkable, TStrategy> markerStrategy)
        {
            if (markerStrategyType == null)
                throw new ArgumentNullException("markerStrategyType", "MarkerStrategyProviderHelper.SetMarkerStrategy: markerStrategyType cannont be null.");

            MarkerStrategy<TMarkers, TMarkable, TStrategy> result;

            if (Strategies.TryGetValue(markerStrategyType, out result))
            {
                // Unlike SetMarkerStrategy, the entry is dropped before the old strategy is
                // notified.
                Strategies.Remove(markerStrategyType);
                result.RemovedFromProviderWithoutUpdating(this.Provider);
            }

            if (markerStrategy != null)
            {
                Strategies.Add(markerStrategyType, markerStrategy);

                markerStrategy.AddedToProviderWithoutUpdating(this.Provider);
            }

            return result;
        }

        /// <summary>
        /// Applies one tick type to one target across every stored strategy. There is no handler
        /// fallback on this path.
        /// </summary>
        internal void UpdateAllStrategiesOn(TMarkable iMarkableTarget, TickType tickType)
        {
            foreach (var markerStrategy in this.Strategies.Values)
            {
                markerStrategy.UpdateMarkersFor(iMarkableTarget, tickType);
            }
        }

        /// <summary>
        /// Refreshes a single strategy, which need not be stored in this helper. The update handler
        /// runs when the strategy returns false.
        /// </summary>
        internal void UpdateStrategyOnAllTargets(MarkerStrategy<TMarkers, TMarkable, TStrategy> strategy)
        {
            if (!strategy.UpdateMarkersOnAllTargets(this.Provider))
            {
                // not using background updates; do synchronous
                this.UpdateStrategyOnAllTargetsHandler.Invoke(strategy);
            }
        }

        /// <summary>
        /// Same fallback rule as UpdateStrategyOnAllTargets, repeated for each stored strategy.
        /// </summary>
        internal void UpdateMarkersOnAllTargetsAllStrategies()
        {
            foreach (var markerStrategy in this.Strategies.Values)
            {
                if (!markerStrategy.UpdateMarkersOnAllTargets(this.Provider))
                {
                    // not using background updates; do synchronous
                    this.UpdateStrategyOnAllTargetsHandler.Invoke(markerStrategy);
                }
            }
        }

        /// <summary>
        /// Clear counterpart of the loop above, using the clear handler as the fallback.
        /// </summary>
        internal void ClearMarkersOnAllTargetsAllStrategies()
        {
            foreach (var markerStrategy in this.Strategies.Values)
            {
                if (!markerStrategy.ClearMarkersOnAllTargets(this.Provider))
                {
                    // not using background updates; do synchronous
                    this.ClearStrategyOnAllTargetsHandler.Invoke(markerStrategy);
                }
            }
        }

        /// <summary>
        /// Pushes every strategy of this helper into another helper through its full
        /// SetMarkerStrategy path. It returns the target's strategies that were displaced, so the
        /// caller can dispose or restore them. Keys come from each strategy's MarkerStrategyType,
        /// not from this dictionary's keys.
        /// </summary>
        internal List<MarkerStrategy<TMarkers, TMarkable, TStrategy>> CopyTo(MarkerStrategyProviderHelper<TMarkers, TMarkable, TStrategy> helper)
        {
            List<MarkerStrategy<TMarkers, TMarkable, TStrategy>> existingStrategies = new List<MarkerStrategy<TMarkers, TMarkable, TStrategy>>();

            MarkerStrategy<TMarkers, TMarkable, TStrategy> existingStrategy;

            foreach (var currentStrategy in this.Strategies.Values)
            {
                if (helper.Strategies.TryGetValue(currentStrategy.MarkerStrategyType, out existingStrategy))
                    existingStrategies.Add(existingStrategy);

                // The same strategy instance is now stored in both helpers, and it is added
                // against the target helper's Provider.
                helper.SetMarkerStrategy(currentStrategy.MarkerStrategyType, currentStrategy);
            }

            return existingStrategies;
        }

        /// <summary>
        /// Mirror of CopyTo: the given strategies replace same-typed ones here, and the replaced
        /// ones are returned.
        /// </summary>
        internal List<MarkerStrategy<TMarkers, TMarkable, TStrategy>> SetAll(IDictionary<TStrategy, MarkerStrategy<TMarkers, TMarkable, TStrategy>> strategies)
        {
            List<MarkerStrategy<TMarkers, TMarkable, TStrategy>> existingStrategies = new List<MarkerStrategy<TMarkers, TMarkable, TStrategy>>();

            MarkerStrategy<TMarkers, TMarkable, TStrategy> existingStrategy;

            foreach (var otherStrategy in strategies.Values)
            {
                if (this.Strategies.TryGetValue(otherStrategy.MarkerStrategyType, out existingStrategy))
                    existingStrategies.Add(existingStrategy);

                this.SetMarkerStrategy(otherStrategy.MarkerStrategyType, otherStrategy);
            }

            return existingStrategies;
        }

        /// <summary>
        /// Markers are cleared first because Dispose and Clear both empty the dictionary, which
        /// would leave nothing to clear afterwards.
        /// </summary>
        internal void RemoveAllStrategies(bool dispose)
        {
            this.ClearMarkersOnAllTargetsAllStrategies();

            if (dispose)
                this.Dispose();
            else
                this.Strategies.Clear();
        }

        #region IDisposable
        /// <summary>
        /// Each stored strategy is disposed before the dictionary is emptied.
        /// </summary>
        public void Dispose()
        {
            foreach (var markerStrategy in this.Strategies.Values)
            {
                markerStrategy.Dispose();
            }

            this.Strategies.Clear();

            // After this, any call that passes Provider or invokes a handler gets null.
            this.Provider = null;
            this.UpdateStrategyOnAllTargetsHandler = null;
            this.ClearStrategyOnAllTargetsHandler = null;
        }
        #endregion
    }
}
