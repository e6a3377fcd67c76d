using Com.CalriNo.MarketData;

namespace Com.CalriNo.TickUpDownVolume {

    /// <summary>
    /// (Base class for classes that deal with up-down volume)
    /// Instances of this class collect the up, down, neutral and total volume, together with
    /// the 'delta', which is the volume difference between the up volume and the down volume (the neutral volume is ignored).
    /// </summary>
    internal class UpDownVolume : IDelta {
        private long upVolume;
        private long downVolume;
        private long neutralVolume;

        /// <summary>
        /// (Constructor)
        /// </summary>
        internal UpDownVolume() {

        }

        /// <summary>
        /// (Copy-constructor)
        /// </summary>
        /// <param name="clone">the instance to copy</param>
        protected UpDownVolume(UpDownVolume clone)  {
            upVolume = clone.upVolume;
            downVolume = clone.downVolume;
            neutralVolume = clone.neutralVolume;
        }

        /// <summary>
        /// Adds <paramref name="volume" />,  with the type of <paramref name="tickType"/>.
        /// </summary>
        internal virtual void AddVolume(TickType tickType, long volume) {
            if (tickType == TickType.Up) {
                upVolume += volume;
            } else if (tickType == TickType.Neutral) {
                neutralVolume += volume;
            } else if (tickType == TickType.Down) {
                downVolume += volume;
            } else {
                throw new System.ArgumentException("UpDownVolume.AddVolume: Unsupported tickType " + tickType + ".", "tickType");
            }
        }

        internal virtual void AddAllVolume(UpDownVolume upDownVolume) {
            upVolume += upDownVolume.upVolume;
            downVolume += upDownVolume.downVolume;
            neutralVolume += upDownVolume.neutralVolume;
        }

        /// <summary>
        /// Returns the volume with type indicated by <paramref name="tickType"/>.
        /// </summary>
        public virtual long Volume(TickType tickType) {
            // Subclasses may override this method, while RawVolume always reads the stored
            // counters.
            return RawVolume(tickType);
        }

        /// <summary>
        /// Returns the delta.
        /// </summary>
        public virtual long Delta() {
            return RawDelta();
        }

        /// <summary>
        /// Returns the volume of type <paramref name="tickType"/>.
        /// </summary>
        internal long RawVolume(TickType tickType) {
            if (tickType == TickType.Up) {
                return upVolume;
            }
            if (tickType == TickType.Down) {
                return downVolume;
            }
            if (tickType == TickType.Neutral) {
                return neutralVolume;
            }
            if (tickType != TickType.Total) {
                throw new System.ArgumentException("UpDownVolume.RawVolume: Unsupported TickType " + tickType + ".", "tickType");
            }
            // Total is never stored; it is always the sum of up, down and neutral. That is why
            // AddVolume rejects Total.
            return upVolume + downVolume + neutralVolume;
        }

        protected long RawDelta() {
            // Neutral volume takes no part in the delta. For example, up 10, down 4 and neutral 7
            // give a delta of 6.
            return upVolume - downVolume;
        }

        /// <summary>
        /// Removes the volume indicated by <paramref name="upDownVolume"/>.
        /// </summary>
        internal virtual void RemoveAllVolume(UpDownVolume upDownVolume) {
            // Each counter is clamped at zero, so removing more than was added never gives
            // negative volume. For example, up 5 minus 8 leaves 0, not -3. Because of this,
            // RemoveAllVolume does not always undo an earlier AddAllVolume.
            upVolume = System.Math.Max(0, upVolume - upDownVolume.upVolume);
            downVolume = System.Math.Max(0, downVolume - upDownVolume.downVolume);
            neutralVolume = System.Math.Max(0, neutralVolume - upDownVolume.neutralVolume);
        }

        /// <summary>
        /// Clears all existing volume.
        /// </summary>
        internal virtual void Clear() {
            upVolume = 0;
            downVolume = 0;
            neutralVolume = 0;
        }

        /// <summary>
        /// Unlike AddVolume, an unsupported tick type is ignored here without an exception.
        /// </summary>
        internal virtual void Clear(TickType tickType) {
            if (TickType.Total == tickType) {
                upVolume = 0;
                downVolume = 0;
                neutralVolume = 0;
            } else if (TickType.Up == tickType) {
                upVolume = 0;
            } else if (TickType.Down == tickType) {
                downVolume = 0;
            } else if (TickType.Neutral == tickType) {
                neutralVolume = 0;
            }
        }

        internal virtual UpDownVolume Clone()  {
            // This always builds a plain UpDownVolume, so a subclass must override Clone to keep
            // its own type and fields.
            return new UpDownVolume(this);
        }

        /// <summary>
        /// Returns a string representation of this object.
        /// </summary>
        /// <returns>a string representation of this object.</returns>
        public override string ToString() {
            // The total comes from the virtual Volume method, so an override changes the total
            // shown here.
            return "UpDownVolume[UpVolume=" + upVolume + ",DownVolume=" + downVolume + ",NeutralVolume=" + neutralVolume + ",TotalVolume=" + Volume(TickType.Total) + "]";
        }
    } // End of class
} // End of namespace
