/*
 * Tags marker enum values with the tick types they apply to, and wraps a PriceMarker or BarMarker
 * flag set in a small mutable value holder. Each holder class reads the attributes once, in its
 * static constructor, and builds two tables per tick type: all markers tagged for it, and markers
 * tagged for it alone. Instance members add, remove and test flags with bitwise logic. AppliesTo
 * reads the attributes again by reflection on each call. Equality and hashing use only the flag
 * value, so two holders with equal flags compare equal.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Com.CalriNo.MarketData;
using Com.CalriNo.Util;

namespace Com.CalriNo.TickUpDownVolume
{
    /// <summary>
    /// AllowMultiple lets one enum member name several tick types. The number of such attributes
    /// decides whether a marker counts as exclusive.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    internal class MarkerVolumeApplicabilityAttribute
         : Attribute
    {
        internal MarkerVolumeApplicabilityAttribute(TickType appliesTo)
        {
            this.AppliesTo = appliesTo;
        }

        internal TickType AppliesTo { get; private set; }
    }

    internal class PriceMarkers : IMarkers<PriceMarker>
    {
        /// <summary>
        /// For each tick type, the OR of every PriceMarker member tagged for it. Filled once and
        /// only read afterwards.
        /// </summary>
        private static Dictionary<TickType, PriceMarker> appliesToFlags;
        /// <summary>
        /// For each tick type, the OR of the members whose only attribute names that tick type.
        /// </summary>
        private static Dictionary<TickType, PriceMarker> appliesToFlagsExclusive;

        private PriceMarker flags;

        static PriceMarkers()
        {
            Array tickTypeVals = Enum.GetValues(typeof(TickType));

            // build dictionary that contains flags
            appliesToFlags = new Dictionary<TickType, PriceMarker>(tickTypeVals.Length);
            appliesToFlagsExclusive = new Dictionary<TickType, PriceMarker>(tickTypeVals.Length);

            Dictionary<PriceMarker, object[]> attribs = new Dictionary<PriceMarker, object[]>();

            // Maps each enum member to its attribute array. Members without the attribute get an
            // empty array and contribute to no tick type.
            foreach (PriceMarker val in Enum.GetValues(typeof(PriceMarker)))
            {
                attribs[val] =
                    (typeof(PriceMarker)
                     .GetField(Enum.GetName(typeof(PriceMarker), val), BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public)
                     .GetCustomAttributes(typeof(MarkerVolumeApplicabilityAttribute), true));
            }

            PriceMarker flags;
            PriceMarker flagsExclusive;

            foreach (TickType tickType in tickTypeVals)
            {
                flags = PriceMarker.None;
                flagsExclusive = PriceMarker.None;

                foreach (var kvp in attribs)
                {
                    foreach (var appliesTo in kvp.Value)
                    {
                        // Example: marker X is tagged for tick types T1 and T2, and marker Y only
                        // for T1. The tables become T1 → X|Y and T2 → X, with exclusive entries T1
                        // → Y and T2 → None.
                        if (((MarkerVolumeApplicabilityAttribute)appliesTo).AppliesTo == tickType)
                        {
                            flags |= kvp.Key;

                            if (kvp.Value.Length == 1)
                            {
                                flagsExclusive |= kvp.Key; // these are the exclusive flags
                            }

                            // Stops after the first matching attribute; further matches would OR
                            // in the same bit again.
                            break;
                        }
                    }
                }

                appliesToFlags[tickType] = flags;
                appliesToFlagsExclusive[tickType] = flagsExclusive;
            }
        }

        /// <summary>
        /// A None request means "no flags at all", not "nothing required". For markers X|Y, asking
        /// for X gives true, while asking for None gives false.
        /// </summary>
        internal static bool MarkersHaveAllFlags(PriceMarker markers, PriceMarker flags)
        {
            if (flags != PriceMarker.None)
            {
                return (markers & flags) == flags;
            }

            return markers == PriceMarker.None;
        }

        /// <summary>
        /// Every defined TickType has an entry. A TickType value outside the enum's defined members
        /// makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        internal static PriceMarker GetFlagsThatApplyTo(TickType tickType, bool exclusive)
        {
            if (exclusive == false)
            {
                return appliesToFlags[tickType];
            }

            return appliesToFlagsExclusive[tickType];
        }

        internal PriceMarkers()
        {
        }

        internal PriceMarkers(PriceMarker flags)
        {
            this.flags = flags;
        }

        internal PriceMarkers(PriceMarkers clone)
        {
            this.flags = clone.flags;
        }

        internal void Clear()
        {
            this.flags = PriceMarker.None;
        }

        public PriceMarker Flags
        {
            get
            {
                return this.flags;
            }
        }

        /// <summary>
        /// Same rule as MarkersHaveAllFlags, applied to this instance's flags.
        /// </summary>
        public bool HasAllFlags(PriceMarker flags)
        {
            if (flags != PriceMarker.None)
            {
                return (this.flags & flags) == flags;
            }

            return this.flags == PriceMarker.None;
        }

        public void AddAllFlags(PriceMarker flags)
        {
            this.flags |= flags;
        }

        /// <summary>
        /// Clears only the given bits; bits not named in the argument are kept.
        /// </summary>
        public void RemoveAllFlags(PriceMarker flags)
        {
            this.flags &= ~flags;
        }

        /// <summary>
        /// Returns true if any enum member whose bits are all present in the flags is tagged for
        /// the tick type. Unlike the static tables, this reads the attributes by reflection on
        /// every call.
        /// </summary>
        public bool AppliesTo(TickType appliesTo)
        {
            if (flags == PriceMarker.None)
                return false;

            PriceMarker checkFlag;

            foreach (PriceMarker val in Enum.GetValues(typeof(PriceMarker)))
            {
                checkFlag = flags & val;

                // A member counts only if all of its bits are set, so a multi-bit member needs
                // every one of its bits present.
                if (checkFlag == val)
                {
                    object[] list = typeof(PriceMarker).GetField(Enum.GetName(typeof(PriceMarker), val), BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public)
                                     .GetCustomAttributes(typeof(MarkerVolumeApplicabilityAttribute), true);
                    foreach (var testTickType in list)
                    {
                        if (((MarkerVolumeApplicabilityAttribute)testTickType).AppliesTo == appliesTo)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        internal PriceMarkers Clone()
        {
            return new PriceMarkers(this);
        }

        #region Overrides
        public override int GetHashCode()
        {
            return flags.GetHashCode();
        }

        /// <summary>
        /// Equality is by flag value only, matching GetHashCode. Two distinct instances with the
        /// same flags are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return ((obj is PriceMarkers) && (((PriceMarkers)obj).flags == flags));
        }

        public static bool operator ==(PriceMarkers m1, PriceMarkers m2)
        {
            // Two nulls are equal; null and non-null are not; otherwise the flags are compared.
            return ReferenceEquals(m1, m2) || (!ReferenceEquals(m1, null) && !ReferenceEquals(m2, null) && m1.flags == m2.flags);
        }

        public static bool operator !=(PriceMarkers m1, PriceMarkers m2)
        {
            return !(m1 == m2);
        }

        public override string ToString()
        {
            return flags.ToString();
        }
        #endregion
    }

    /// <summary>
    /// Same scheme as PriceMarkers, over BarMarker, with its own separately built static tables.
    /// </summary>
    internal class BarMarkers : IMarkers<BarMarker>
    {
        private static Dictionary<TickType, BarMarker> appliesToFlags;
        private static Dictionary<TickType, BarMarker> appliesToFlagsExclusive;

        private BarMarker flags;

        static BarMarkers()
        {
            Array tickTypeVals = Enum.GetValues(typeof(TickType));

            // build dictionary that contains flags
            appliesToFlags = new Dictionary<TickType, BarMarker>(tickTypeVals.Length);
            appliesToFlagsExclusive = new Dictionary<TickType, BarMarker>(tickTypeVals.Length);

            Dictionary<BarMarker, object[]> attribs = new Dictionary<BarMarker, object[]>();

            foreach (BarMarker val in Enum.GetValues(typeof(BarMarker)))
            {
                attribs[val] =
                    (typeof(BarMarker)
                     .GetField(Enum.GetName(typeof(BarMarker), val), BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public)
                     .GetCustomAttributes(typeof(MarkerVolumeApplicabilityAttribute), true));
            }

            BarMarker flags;
            BarMarker flagsExclusive;

            foreach (TickType tickType in tickTypeVals)
            {
                flags = BarMarker.None;
                flagsExclusive = BarMarker.None;

                foreach (var kvp in attribs)
                {
                    foreach (var appliesTo in kvp.Value)
                    {
                        // Same table rule as above: a member with exactly one attribute counts as
                        // exclusive for that tick type.
                        if (((MarkerVolumeApplicabilityAttribute)appliesTo).AppliesTo == tickType)
                        {
                            flags |= kvp.Key;

                            if (kvp.Value.Length == 1)
                            {
                                flagsExclusive |= kvp.Key; // these are the exclusive flags
                            }

                            break;
                        }
                    }
                }

                appliesToFlags[tickType] = flags;
                appliesToFlagsExclusive[tickType] = flagsExclusive;
            }
        }

        /// <summary>
        /// As with PriceMarkers, a None request is true only when the markers are None.
        /// </summary>
        internal static bool MarkersHaveAllFlags(BarMarker markers, BarMarker flags)
        {
            if (flags != BarMarker.None)
            {
                return (markers & flags) == flags;
            }

            return markers == BarMarker.None;
        }

        internal static BarMarker GetFlagsThatApplyTo(TickType tickType, bool exclusive)
        {
            if (exclusive == false)
            {
                return appliesToFlags[tickType];
            }

            return appliesToFlagsExclusive[tickType];
        }

        internal BarMarkers()
        {
        }

        internal BarMarkers(BarMarker flags)
        {
            this.flags = flags;
        }

        internal BarMarkers(BarMarkers clone)
        {
            this.flags = clone.flags;
        }

        internal void Clear()
        {
            this.flags = BarMarker.None;
        }

        public BarMarker Flags
        {
            get
            {
                return this.flags;
            }
        }

        public bool HasAllFlags(BarMarker flags)
        {
            if (flags != BarMarker.None)
            {
                return (this.flags & flags) == flags;
            }

            return this.flags == BarMarker.None;
        }

        public void AddAllFlags(BarMarker flags)
        {
            this.flags |= flags;
        }

        public void RemoveAllFlags(BarMarker flags)
        {
            this.flags &= ~flags;
        }

        public bool AppliesTo(TickType appliesTo)
        {
            if (flags == BarMarker.None)
                return false;

            BarMarker checkFlag;

            foreach (BarMarker val in Enum.GetValues(typeof(BarMarker)))
            {
                checkFlag = flags & val;

                // As in PriceMarkers, a member counts only if all of its bits are present, and the
                // attributes are read again on each call.
                if (checkFlag == val)
                {
                    object[] list = typeof(BarMarker).GetField(Enum.GetName(typeof(BarMarker), val), BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public)
                                     .GetCustomAttributes(typeof(MarkerVolumeApplicabilityAttribute), true);
                    foreach (var testTickType in list)
                    {
                        if (((MarkerVolumeApplicabilityAttribute)testTickType).AppliesTo == appliesTo)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        internal BarMarkers Clone()
        {
            return new BarMarkers(this);
        }

        #region Overrides
        public override int GetHashCode()
        {
            return flags.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Value equality on the BarMarker flags, consistent with GetHashCode.
            return ((obj is BarMarkers) && (((BarMarkers)obj).flags == flags));
        }

        public static bool operator ==(BarMarkers m1, BarMarkers m2)
        {
            return ReferenceEquals(m1, m2) || (!ReferenceEquals(m1, null) && !ReferenceEquals(m2, null) && m1.flags == m2.flags);
        }

        public static bool operator !=(BarMarkers m1, BarMarkers m2)
        {
            return !(m1 == m2);
        }

        public override string ToString()
        {
            return flags.ToString();
        }
        #endregion
    }
}
