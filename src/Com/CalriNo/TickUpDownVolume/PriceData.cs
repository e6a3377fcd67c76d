/*
 * Represents a price level inside a bar, which can carry markers and arbitrary tags. It takes
 * filter size, aggregation and absorbed-volume settings from its parent bar at construction and
 * whenever it is given a different parent. Tags are held by a helper object per instance.
 */
using System;

using Com.CalriNo.MarketData;
using Com.CalriNo.Util;

namespace Com.CalriNo.TickUpDownVolume
{
    internal class PriceData
        : PriceDataChild<BarData, PriceData>,
            IMarkable<PriceMarkers, PriceData, IPriceMarkerStrategyType>,
            ITaggable
    {
        private ITaggableHelper tags = new ITaggableHelper();

        /// <summary>
        /// parentBar is dereferenced in the base call, so a null bar throws before the body runs.
        /// </summary>
        internal PriceData(BarData parentBar, double price)
            : base(price, parentBar.FilterSize, parentBar.UseAggregation, parentBar.AbsorbedVolumePolicy)
        {
            this.Parent = parentBar;
        }

        protected PriceData(PriceData clone, bool copyMarkers)
            : base(clone, copyMarkers)
        {
        }

        internal override BarData Parent
        {
            get
            {
                return base.Parent;
            }
            set
            {
                // Assigning the current parent, or null when already null, returns early and
                // leaves the settings untouched.
                if (base.Parent == null ? value == null : base.Parent.Equals(value))
                    return;

                base.Parent = value;

                // Clearing the parent keeps the settings copied from the previous bar.
                if (value != null)
                {
                    this.FilterSize = value.FilterSize;
                    this.UseAggregation = value.UseAggregation;
                    this.AbsorbedVolumePolicy = value.AbsorbedVolumePolicy;
                }
            }
        }

        #region ITaggable
        public object Tag(object key, object value)
        {
            return tags.Tag(key, value);
        }

        public object Tag(object key)
        {
            return tags.Tag(key);
        }
        #endregion

        internal void CopyTagsFrom(PriceData source)
        {
            tags.CopyTagsFrom(source.tags);
        }

        /// <summary>
        /// Clones without markers. Use Clone(true) to copy them as well.
        /// </summary>
        internal override UpDownVolume Clone()
        {
            return new PriceData(this, false);
        }

        internal override PriceDataBase Clone(bool copyMarkers)
        {
            return new PriceData(this, copyMarkers);
        }

        #region Overrides
        public override string ToString()
        {
            return "PriceData[Parent"
                    + (Parent == null ? "=null" : ".BarId=" + Parent.BarId)
                    + "," + Environment.NewLine
                    + "    base: " + base.ToString() + "]";
        }
        #endregion
    }
}
