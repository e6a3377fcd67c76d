/*
 * Holds one market data event (type, time, price and volume) whose fields can be changed only from
 * inside the class hierarchy. A subclass also records the tick direction, and its type is always
 * Last. Both classes compare and hash by every stored field. Subclasses can refill an existing
 * instance through the protected Set overloads instead of allocating a new one.
 */
using Com.CalriNo.Util;
using NinjaTrader.Data;
using System;
using System.Linq;

namespace Com.CalriNo.MarketData
{
    internal class VolumeEvent
    {
        internal VolumeEvent(MarketDataType type, DateTime time, double price, long volume)
        {
            Set(type, time, price, volume);
        }

        /// <summary>
        /// Full overwrite, and the only Set overload that changes Type; the shorter overloads below
        /// keep whatever type the instance already has.
        /// </summary>
        protected void Set(MarketDataType type, DateTime time, double price, long volume)
        {
            Type = type;
            Time = time;
            Price = price;
            Volume = volume;
        }

        protected void Set(DateTime time, double price, long volume)
        {
            Time = time;
            Price = price;
            Volume = volume;
        }

        /// <summary>
        /// Updates only time and volume, leaving Price and Type as they were.
        /// </summary>
        protected void Set(DateTime time, long volume)
        {
            Time = time;
            Volume = volume;
        }

        internal MarketDataType Type { get; private set; }
        internal DateTime Time { get; private set; }
        internal double Price { get; private set; }
        internal long Volume { get; private set; }

        /// <summary>
        /// Virtual so that a subclass can return its own type; TickInfo overrides it so the copy
        /// keeps TickType.
        /// </summary>
        internal virtual VolumeEvent Clone()
        {
            return new VolumeEvent(Type, Time, Price, Volume);
        }

        /// <summary>
        /// Folds each field into a running hash, covering the same fields that Equals compares, so
        /// equal events hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = HashCodeUtil.SEED;
            hash = HashCodeUtil.Hash(hash, Type);
            hash = HashCodeUtil.Hash(hash, Time);
            hash = HashCodeUtil.Hash(hash, Price);
            return  HashCodeUtil.Hash(hash, Volume);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as VolumeEvent);
        }

        public bool Equals(VolumeEvent ve)
        {
            // A null argument, including a non-VolumeEvent passed through Equals(object), gives
            // false rather than throwing.
            return ve != null && ve.Type == Type && ve.Time == Time && ve.Price == Price && ve.Volume == Volume;
        }

        public override string ToString()
        {
            // Date and time are formatted with the current culture's short date and long time
            // patterns.
            return "VolumeEvent[Type=" + Type + ",Time=" + Time.ToShortDateString() + " " + Time.ToLongTimeString() +
                ",Price=" + Price + ",Volume=" + Volume + "]";
        }
    }

    internal class TickInfo : VolumeEvent
    {
        /// <summary>
        /// Type is fixed to Last; only the direction, time, price and volume come from the caller.
        /// </summary>
        internal TickInfo(TickType tickType, DateTime time, double price, long volume) :
            base(MarketDataType.Last, time, price, volume)
        {
            TickType = tickType;
        }

        internal TickInfo(TickInfo clone) :
            base(MarketDataType.Last, clone.Time, clone.Price, clone.Volume)
        {
            TickType = clone.TickType;
        }

        /// <summary>
        /// Copies in place so that one instance can be reused; Type stays Last because the
        /// three-argument Set never touches it.
        /// </summary>
        internal void SetFrom(TickInfo tickInfo)
        {
            Set(tickInfo.Time, tickInfo.Price, tickInfo.Volume);
            TickType = tickInfo.TickType;
        }

        protected void SetTickInfo(TickType tickType, DateTime time, double price, long volume)
        {
            Set(time, price, volume);
            TickType = tickType;
        }

        internal TickType TickType { get; private set; }

        internal override VolumeEvent Clone()
        {
            return new TickInfo(this);
        }

        public override int GetHashCode()
        {
            // Adds TickType on top of the base hash, matching the extra check in Equals.
            return HashCodeUtil.Hash(base.GetHashCode(), TickType);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TickInfo);
        }

        public bool Equals(TickInfo ti)
        {
            return ti != null && base.Equals(ti) && ti.TickType == TickType;
        }

        public override string ToString()
        {
            return "TickInfo[TickType=" + TickType + " base: " + base.ToString() + "]";
        }
    }
}
