#region Using declarations
using System;
using System.Xml.Serialization;
using NinjaTrader.Gui.Design;
using System.Collections.Generic;
using Com.CalriNo.Util;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using NinjaTrader.Indicator;
using Com.AuctionDashboard.UI;
using static Com.AuctionDashboard.UI.Forms.AdShortcutKeys;
#endregion

namespace Com.AuctionDashboard
{
    /// <summary>
    /// This class encapsulates the status of properties that can be
    /// saved and restored from files.
    /// </summary>
    [XmlInclude(typeof(AdPropertyView.PropertyValue))]
    [XmlInclude(typeof(AdPropertyView.RectanglePropertyValue))]
    [XmlInclude(typeof(AdPropertyView.ColorPropertyValue))]
    [XmlInclude(typeof(AdPropertyView.PropertySet<AdSettings.AuctionVisualizerSettings>))]
    [XmlInclude(typeof(AdPropertyView.PropertySet<AdSettings.FilterSettings>))]
    [XmlInclude(typeof(AdPropertyView.PropertySet<AdSettings.StrategiesSettings>))]
    [XmlInclude(typeof(AdPropertyView.PropertySet<AdSettings.DeltasSettings>))]
    [XmlInclude(typeof(AdPropertyView.PropertySet<AdSettings.BarsSettings>))]
    [XmlInclude(typeof(AdPropertyView.PropertySet<AdSettings.SessionProfilesSettings>))]
    [XmlInclude(typeof(AdPropertyView.PropertySet<AdSettings.ChartSettings>))]
    [XmlInclude(typeof(AdPropertyView.PropertySet<AdSettings.OneClickChartTradingSettings>))]
    [XmlInclude(typeof(AdPropertyView.AdChartFormPropertySet))]
    [XmlInclude(typeof(AdPropertyView.AdChartControlPropertySet))]
    public class AdPropertyView : IShortcutKeysTarget
    {
        /// <summary>
        /// Null until Initialize is called. AdProps, CaptureCurrentState and InvokeAllProperties
        /// all depend on it.
        /// </summary>
        private NinjaTrader.Indicator.AuctionDashboard Ad;

        private AdSettings AdProps
        {
            get
            {
                return Ad.AdProps;
            }
        }

        /// <summary>
        /// Initialize. The parameters for the settings can
        /// be specified in the constructor.
        /// They may also be first constructed and then set
        /// as properties, as all of these have getters and setter.
        /// </summary>
        public AdPropertyView() 
        {
            AvSettings = new PropertySet<AdSettings.AuctionVisualizerSettings>();
            // Copies the view's current flag into each set. The field initializer has already made
            // that flag true.
            AvSettings.SetAdChartLinkerIgnoreProperties = SetAdChartLinkerIgnoreProperties;
            FilterSettings = new PropertySet<AdSettings.FilterSettings>();
            FilterSettings.SetAdChartLinkerIgnoreProperties = SetAdChartLinkerIgnoreProperties;
            StrategiesSettings = new PropertySet<AdSettings.StrategiesSettings>();
            StrategiesSettings.SetAdChartLinkerIgnoreProperties = SetAdChartLinkerIgnoreProperties;
            DeltasSettings = new PropertySet<AdSettings.DeltasSettings>();
            StrategiesSettings.SetAdChartLinkerIgnoreProperties = SetAdChartLinkerIgnoreProperties;
            BarsSettings = new PropertySet<AdSettings.BarsSettings>();
            BarsSettings.SetAdChartLinkerIgnoreProperties = SetAdChartLinkerIgnoreProperties;
            SessionProfilesSettings = new PropertySet<AdSettings.SessionProfilesSettings>();
            SessionProfilesSettings.SetAdChartLinkerIgnoreProperties = SetAdChartLinkerIgnoreProperties;
            ChartSettings = new PropertySet<AdSettings.ChartSettings>();
            ChartSettings.SetAdChartLinkerIgnoreProperties = SetAdChartLinkerIgnoreProperties;
            OneClickChartTradingSettings = new PropertySet<AdSettings.OneClickChartTradingSettings>();
            OneClickChartTradingSettings.SetAdChartLinkerIgnoreProperties = SetAdChartLinkerIgnoreProperties;
            AdChartFormSettings = new AdChartFormPropertySet();
            AdChartFormSettings.SetAdChartLinkerIgnoreProperties = SetAdChartLinkerIgnoreProperties;
            AdChartControlSettings = new AdChartControlPropertySet();
            AdChartControlSettings.SetAdChartLinkerIgnoreProperties = SetAdChartLinkerIgnoreProperties;

            ShortcutKeys = Keys.None;
        }

        /// <summary>
        /// Get/Set the name of this AdPropertyView.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Get/Set whether this is the default AdPropertyView.
        /// </summary>
        public bool IsDefault
        {
            get;
            set;
        }

        /// <summary>
        /// Get/Set the default key shortcuts bound to this AdPropertyView.
        /// </summary>
        public Keys ShortcutKeys
        {
            get;
            set;
        }

        private bool setAdChartLinkerIgnoreProperties = true;
        /// <summary>
        /// TRUE to set AdChartLinkerIgnoreProperties.
        /// Set it to false only when updating those
        /// that did not link with other charts,
        /// and will save this AdPropertyView settings,
        /// so that the next time when loading,
        /// the linked ones will still expose the same
        /// ignorant properties.
        /// </summary>
        public bool SetAdChartLinkerIgnoreProperties
        {
            get
            {
                return setAdChartLinkerIgnoreProperties;
            }
            set
            {
                // Writes through to every set, so all the sets must exist before this runs. The
                // constructor creates them first.
                setAdChartLinkerIgnoreProperties = value;
                AvSettings.SetAdChartLinkerIgnoreProperties = value;
                FilterSettings.SetAdChartLinkerIgnoreProperties = value;
                StrategiesSettings.SetAdChartLinkerIgnoreProperties = value;
                DeltasSettings.SetAdChartLinkerIgnoreProperties = value;
                BarsSettings.SetAdChartLinkerIgnoreProperties = value;
                SessionProfilesSettings.SetAdChartLinkerIgnoreProperties = value;
                ChartSettings.SetAdChartLinkerIgnoreProperties = value;
                OneClickChartTradingSettings.SetAdChartLinkerIgnoreProperties = value;
                AdChartFormSettings.SetAdChartLinkerIgnoreProperties = value;
                AdChartControlSettings.SetAdChartLinkerIgnoreProperties = value;
            }
        }

        /// <summary>
        /// Initialize this instance with the supplied AuctionDashboard Indicator.
        /// This operation must be performed before any other operation,
        /// or an exception will be thrown.
        /// </summary>
        /// <exception cref="InvalidOperationException">ad must not be null.</exception>
        internal void Initialize(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            if (ad == null)
            {
                throw new InvalidOperationException("AdPropertyView.Initialize: AuctionDashboard may not be null.");
            }
            // Calling this again binds the view to another indicator, and the captured state is
            // kept.
            this.Ad = ad;
        }

        /// <summary>
        /// Capture the current status of the AuctionDashboard Indicator.
        /// This method may be invoked more than once.
        /// </summary>
        /// <exception cref="InvalidOperationException">Must call Initialize first.</exception>
        internal void CaptureCurrentState()
        {
            if (Ad == null)
            {
                throw new InvalidOperationException("AdPropertyView.CaptureCurrentState: this instance has not yet been Initialized.");
            }
            // True lets the form and chart-control state be captured as well.
            captureCurrentStateImpl(AdProps, true);
        }

        /// <summary>
        /// A convenient method to both initialize this instance
        /// with the supplied AuctionDashboard Indicator and capture
        /// the current status of the Indicator.
        /// </summary>
        /// <exception cref="InvalidOperationException">ad must not be null.</exception>
        internal void InitializeAndCaptureCurrentState(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            Initialize(ad);
            CaptureCurrentState();
        }

        /// <summary>
        /// Capture from the supplied AdSettings instead.
        /// This makes it possible to capture Auction Dashboard
        /// settings without the Indicator instance.
        /// </summary>
        internal void CaptureCurrentStateFrom(AdSettings adProps)
        {
            // False skips the form and chart-control state. Initialize is therefore not needed,
            // and those sets keep whatever they held before.
            captureCurrentStateImpl(adProps, false);
        }

        private void captureCurrentStateImpl(AdSettings adProps, bool saveChartFormSettings)
        {
            AvSettings.CaptureState(adProps.Av);
            FilterSettings.CaptureState(adProps.Filter);
            StrategiesSettings.CaptureState(adProps.Strategies);
            DeltasSettings.CaptureState(adProps.Deltas);
            BarsSettings.CaptureState(adProps.Bars);
            SessionProfilesSettings.CaptureState(adProps.SessionProfiles);
            ChartSettings.CaptureState(adProps.Chart);
            OneClickChartTradingSettings.CaptureState(adProps.OneClickChartTrading);
            // UI state is captured only while the UI is alive and each part exists. Otherwise the
            // earlier captured UI state stays as it was.
            if (saveChartFormSettings)
            {
                if (Ad != null)
                {
                    if (Ad.AdIsUiAlive)
                    {
                        if (Ad.AdChartForm != null)
                        {
                            AdChartFormSettings.CaptureState(Ad.AdChartForm);
                        }
                        if (Ad.AdChartLayouManager != null)
                        {
                            AdChartControlSettings.CaptureState(AdChartLayouManager.AsIAdChartControl(Ad.AdChartLayouManager));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Invoke all of the properties that are Enabled to the AuctionDashboard's
        /// properties one by one.
        /// </summary>
        /// <exception cref="InvalidOperationException">Must call Initialize first.</exception>
        internal void InvokeAllProperties()
        {
            if (Ad == null)
            {
                throw new InvalidOperationException("AdPropertyView.InvokeAllProperties: this instance has not yet been Initialized.");
            }
            // The settings are restored before the form and control, in this fixed order. Each set
            // decides from its own Enabled and filter flags what it applies.
            AvSettings.InvokeAllProperties(AdProps.Av, Ad.AdClientDebugger.Logger);
            FilterSettings.InvokeAllProperties(AdProps.Filter, Ad.AdClientDebugger.Logger);
            StrategiesSettings.InvokeAllProperties(AdProps.Strategies, Ad.AdClientDebugger.Logger);
            DeltasSettings.InvokeAllProperties(AdProps.Deltas, Ad.AdClientDebugger.Logger);
            BarsSettings.InvokeAllProperties(AdProps.Bars, Ad.AdClientDebugger.Logger);
            SessionProfilesSettings.InvokeAllProperties(AdProps.SessionProfiles, Ad.AdClientDebugger.Logger);
            ChartSettings.InvokeAllProperties(AdProps.Chart, Ad.AdClientDebugger.Logger);
            OneClickChartTradingSettings.InvokeAllProperties(AdProps.OneClickChartTrading, Ad.AdClientDebugger.Logger);
            // UI parts are restored only while the UI is alive. When it is not, their captured
            // state is kept but not applied.
            if (Ad.AdIsUiAlive)
            {
                if (Ad.AdChartForm != null)
                {
                    AdChartFormSettings.InvokeAllProperties(Ad.AdChartForm, Ad.AdClientDebugger.Logger);
                }
                if (Ad.AdChartLayouManager != null)
                {
                    AdChartControlSettings.InvokeAllProperties(AdChartLayouManager.AsIAdChartControl(Ad.AdChartLayouManager), Ad.AdClientDebugger.Logger);
                }
            }
        }

        /// <summary>
        /// The status of the AuctionVisualizerSettings.
        /// </summary>
        public PropertySet<AdSettings.AuctionVisualizerSettings> AvSettings
        {
            get;
            set;
        }
        /// <summary>
        /// The status of the FilterSettings.
        /// </summary>
        public PropertySet<AdSettings.FilterSettings> FilterSettings
        {
            get;
            set;
        }
        /// <summary>
        /// The status of the StrategiesSettings.
        /// </summary>
        public PropertySet<AdSettings.StrategiesSettings> StrategiesSettings
        {
            get;
            set;
        }
        /// <summary>
        /// The status of the DeltasSettings.
        /// </summary>
        public PropertySet<AdSettings.DeltasSettings> DeltasSettings
        {
            get;
            set;
        }
        /// <summary>
        /// The status of the BarsSettings.
        /// </summary>
        public PropertySet<AdSettings.BarsSettings> BarsSettings
        {
            get;
            set;
        }
        /// <summary>
        /// The status of the SessionProfilesSettings.
        /// </summary>
        public PropertySet<AdSettings.SessionProfilesSettings> SessionProfilesSettings
        {
            get;
            set;
        }
        /// <summary>
        /// The status of the ChartSettings.
        /// </summary>
        public PropertySet<AdSettings.ChartSettings> ChartSettings
        {
            get;
            set;
        }
        /// <summary>
        /// The status of the OneClickChartTradingSettings.
        /// </summary>
        public PropertySet<AdSettings.OneClickChartTradingSettings> OneClickChartTradingSettings
        {
            get;
            set;
        }
        /// <summary>
        /// The ChartForm's state.
        /// </summary>
        public PropertySet<Form> AdChartFormSettings
        {
            get;
            set;
        }
        /// <summary>
        /// The AdChartControl's state.
        /// </summary>
        public PropertySet<IAdChartControl> AdChartControlSettings
        {
            get;
            set;
        }

        /// <summary>
        /// Represents a Property that can be saved here and restored
        /// to the Indicator and its UI.
        /// </summary>
        [XmlInclude(typeof(RectanglePropertyValue))]
        [XmlInclude(typeof(ColorPropertyValue))]
        public class PropertyValue
        {
            private object value; //《==private field not serializable

            /// <summary>
            /// Initialization.
            /// </summary>
            public PropertyValue()
            {
            }

            internal PropertyValue(string propertyName, object value)
            {
                this.PropertyName = propertyName;
                this.value = value;
            }

            /// <summary>
            /// Get the PropertyInfo for the supplied System.Type targetType.
            /// </summary>
            protected PropertyInfo getPropertyInfo(Type targetType)
            {
                // Looks up the name on the given type, including static and non-public properties.
                // Returns null if the name is not found there.
                return targetType.GetProperty(PropertyName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            }

            /// <summary>
            /// Invoke the property's setter with the stored value.
            /// </summary>
            internal virtual void InvokePropertySetter(object target)
            {
                // Non-public setters are used too. If the name is not a property of target, or the
                // property has no setter, this throws; the InvokeAllProperties loops catch and log
                // that.
                getPropertyInfo(target.GetType()).GetSetMethod(true).Invoke(target, new object[] { Value });
            }

            /// <summary>
            /// Get the AdPropertyViewAttribute of the corresponding target class.
            /// </summary>
            internal AdPropertyViewAttribute GetAdPropertyViewAttribute(Type targetType)
            {
                // A null result from getPropertyInfo makes GetCustomAttribute throw
                // ArgumentNullException.
                return Attribute.GetCustomAttribute(getPropertyInfo(targetType), typeof(AdPropertyViewAttribute)) as AdPropertyViewAttribute;
            }

            /// <summary>
            /// Get the AdLocalizedPropertyViewAttribute of the corresponding target class.
            /// </summary>
            internal AdLocalizedPropertyViewAttribute GetAdLocalizedPropertyViewAttribute(Type targetType)
            {
                return Attribute.GetCustomAttribute(getPropertyInfo(targetType), typeof(AdLocalizedPropertyViewAttribute)) as AdLocalizedPropertyViewAttribute;
            }

            /// <summary>
            /// Get/Set the name of the Property.
            /// </summary>
            public string PropertyName
            {
                get;
                set;
            }

            /// <summary>
            /// Get/Set the value of the Property.
            /// <para>Because of the serialization issue (ex: Form.Bounds cannot be persisted/serialized by the XmlSerializer), which means we cannot use the original type,</para> 
            /// <para>I decided to neither use XmlSerializer.FromExtraTypes, nor mess with the runtime conversion (ex: Nullable&lt;(type)&gt;).</para> 
            /// <para>This way of casting is not great, we can do compile-time type check then, but at least it is simple yet works! :-)</para>
            /// </summary>
            public virtual object Value
            {
                get
                {
                    return value;
                }
                set
                {
                    this.value = value;
                }
            }

            /// <inheritdoc />
            public override int GetHashCode()
            {
                int seed = HashCodeUtil.SEED;
                HashCodeUtil.Hash(seed, PropertyName);
                return HashCodeUtil.Hash(seed, Value);
            }

            /// <inheritdoc />
            public override bool Equals(object obj)
            {
                return obj is PropertyValue && Equals((PropertyValue)obj);
            }

            /// <inheritdoc />
            public bool Equals(PropertyValue propertyValue)
            {
                // The runtime types must match, so a PropertyValue never equals a
                // RectanglePropertyValue with the same name and value.
                if (propertyValue != null
                    && this.GetType() == propertyValue.GetType()
                    && this.PropertyName == propertyValue.PropertyName)
                {
                    // A null value equals only another null value.
                    if (this.Value != null)
                    {
                        return this.Value.Equals(propertyValue.Value);
                    }
                    else
                    {
                        return (propertyValue.Value == null);
                    }
                }
                return false;
            }

            /// <inheritdoc />
            public override string ToString()
            {
                return "PropertyValue[PropertyName=" + PropertyName + ", Value=" + Value + "]";
            }
        }

        /// <summary>
        /// Represents a Rectangle Property that can be saved here and restored to the Indicator and its UI.
        /// </summary>
        [XmlInclude(typeof(PropertyValue))]
        [XmlInclude(typeof(ColorPropertyValue))]
        public class RectanglePropertyValue : PropertyValue
        {
            private Rectangle rectangleValue;

            /// <summary>
            /// Initialization.
            /// </summary>
            public RectanglePropertyValue()
            {
            }

            internal RectanglePropertyValue(string propertyName, Rectangle value)
                : base(propertyName, value)
            {
                this.rectangleValue = value;
            }

            internal override void InvokePropertySetter(object target)
            {
                // This passes the Rectangle field rather than Value, because Value is text and the
                // target's setter expects a Rectangle.
                getPropertyInfo(target.GetType()).GetSetMethod(true).Invoke(target, new object[] { this.rectangleValue });
            }

            /// <summary>
            /// The current value. This may be used for serialization purpose.
            /// </summary>
            public override object Value
            {
                get
                {
                    // A default rectangle is written as null, and null or empty text reads back as
                    // that default, so it round-trips.
                    if (this.rectangleValue != default(Rectangle))
                    {
                        // Example: X 10, Y 20, Width 300, Height 400 gives "10,20,300,400".
                        return this.rectangleValue.X.ToString() + ","
                                    + this.rectangleValue.Y + ","
                                    + this.rectangleValue.Width + ","
                                    + this.rectangleValue.Height + "";
                    }
                    return null;
                }
                set
                {
                    if (value == null)
                    {
                        this.rectangleValue = default(Rectangle);
                        return;
                    }
                    if (value is string)
                    {
                        try
                        {
                            string s = (string)value;
                            if (String.IsNullOrEmpty(s))
                            {
                                this.rectangleValue = default(Rectangle);
                            }
                            else
                            {
                                // Empty fields are dropped, so "1,,2,3,4" still yields four
                                // fields. Any other field count throws.
                                string[] sv = s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                if (4 != sv.Length)
                                {
                                    throw new ArgumentException("RectanglePropertyValue.Value.set: String does not contain 4 fields.");
                                }
                                this.rectangleValue = new Rectangle(
                                    int.Parse(sv[0]),
                                    int.Parse(sv[1]),
                                    int.Parse(sv[2]),
                                    int.Parse(sv[3])
                                    );
                            }
                        }
                        catch (Exception ex)
                        {
                            // Every failure here, including the field count check, is rethrown as
                            // ArgumentException carrying the text, with the original exception
                            // inside.
                            throw new ArgumentException("RectanglePropertyValue.Value.set: string value cannot be converted to Rectangle (" + value + ").", ex);
                        }
                    }
                    else if (!(value is Rectangle))
                    {
                        // Any value that is not a string or a Rectangle is rejected.
                        throw new ArgumentException("RectanglePropertyValue.Value.set: value is not of type string, or Rectangle (" + value.GetType() + ").");
                    }
                    else
                    {
                        this.rectangleValue = (Rectangle)value;
                    }
                }
            }


            /// <summary>
            /// Get the Rectangle value.
            /// </summary>
            internal Rectangle GetRectangleValue()
            {
                return rectangleValue;
            }
        }

        /// <summary>
        /// Represents a Color Property that can be saved here and restored to the Indicator and its UI.
        /// </summary>
        [XmlInclude(typeof(PropertyValue))]
        [XmlInclude(typeof(RectanglePropertyValue))]
        public class ColorPropertyValue : PropertyValue
        {
            private Color colorValue;

            /// <summary>
            /// Initialization.
            /// </summary>
            public ColorPropertyValue()
            {
            }

            internal ColorPropertyValue(string propertyName, Color value)
                : base(propertyName, value)
            {
                this.colorValue = value;
            }

            internal override void InvokePropertySetter(object target)
            {
                // This passes the Color field rather than Value, because Value is text and the
                // target's setter expects a Color.
                getPropertyInfo(target.GetType()).GetSetMethod(true).Invoke(target, new object[] { this.colorValue });
            }

            /// <summary>
            /// The current value. This may be used for serialization purpose.
            /// </summary>
            public override object Value
            {
                get
                {
                    // A default Color is written as null, and null or empty text reads back as
                    // default. Every other color goes through SerializableColor as text.
                    if (this.colorValue != default(Color))
                    {
                        return SerializableColor.ToString(this.colorValue);
                    }
                    return null;
                }
                set
                {
                    if (value == null)
                    {
                        this.colorValue = default(Color);
                        return;
                    }
                    if (value is string)
                    {
                        try
                        {
                            string s = (string)value;
                            // Parse errors from SerializableColor come out as ArgumentException,
                            // with the original exception inside.
                            this.colorValue = String.IsNullOrEmpty(s) ? default(Color) : SerializableColor.FromString(s);
                        }
                        catch (Exception ex)
                        {
                            throw new ArgumentException("ColorPropertyValue.Value.set: string value cannot be converted to Color (" + value + ").", ex);
                        }
                    }
                    else if (!(value is Color))
                    {
                        // Any value that is not a string or a Color is rejected.
                        throw new ArgumentException("ColorPropertyValue.Value.set: value is not of type string, or Color (" + value.GetType() + ").");
                    }
                    else
                    {
                        this.colorValue = (Color)value;
                    }
                }
            }

            /// <summary>
            /// Get the Color value.
            /// </summary>
            internal Color GetColorValue()
            {
                return colorValue;
            }
        }

        /// <summary>
        /// Represents a set of properties that can be saved here and restored
        /// to the Indicator and its UI.
        /// </summary>
        [XmlInclude(typeof(PropertyValue))]
        [XmlInclude(typeof(RectanglePropertyValue))]
        [XmlInclude(typeof(ColorPropertyValue))]
        public class PropertySet<T>
        {
            /// <summary>
            /// All of the captured properties are stored here.
            /// </summary>
            protected List<PropertyValue> CapturedSettings = new List<PropertyValue>();

            /// <summary>
            /// Initialization.
            /// </summary>
            public PropertySet()
            {
                // All flags start as true, so a new set restores every captured property.
                Enabled = true;
                SetDisplayProperties = true;
                SetSizesProperties = true;
                SetAdChartLinkerIgnoreProperties = true;
            }

            /// <summary>
            /// False makes InvokeAllProperties do nothing. CaptureState still records.
            /// </summary>
            public bool Enabled
            {
                get;
                set;
            }

            /// <summary>
            /// TRUE to set the AdPropertyViewAttribute.IsDisplayProperty properties.
            /// </summary>
            public bool SetDisplayProperties
            {
                get;
                set;
            }

            /// <summary>
            /// TRUE to set the AdPropertyViewAttribute.IsSizesProperty properties.
            /// </summary>
            public bool SetSizesProperties
            {
                get;
                set;
            }

            /// <summary>
            /// TRUE to set the AdPropertyViewAttribute.IsChartLinkerIgnoreProperty properties.
            /// </summary>
            public bool SetAdChartLinkerIgnoreProperties
            {
                get;
                set;
            }

            /// <summary>
            /// Get/Set all of the settings stored in this instance.
            /// </summary>
            public PropertyValue[] Settings
            {
                get
                {
                    // Returns a copy, so changing the array does not change the captured settings.
                    // The captured list itself is only serialized through this property.
                    return this.CapturedSettings.ToArray();
                }
                set
                {
                    this.CapturedSettings.Clear();
                    // Null empties the set, the same as an empty array.
                    if (value != null)
                    {
                        this.CapturedSettings.AddRange(value);
                    }
                }
            }

            /// <summary>
            /// Write the current status of the supplied target of the generic type into this instance,
            /// by capturing it.
            /// This method can and should be called only by this AdPropertyView owner.
            /// </summary>
            internal virtual void CaptureState(T source)
            {
                // Clearing first makes each capture replace the earlier one rather than add to it.
                CapturedSettings.Clear();
                // This uses the runtime type of source rather than T, so a derived settings class
                // contributes its own marked properties. Static and non-public properties are
                // included.
                PropertyInfo[] properties = source.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (null != properties)
                {
                    foreach (PropertyInfo propertyInfo in properties)
                    {
                        AdPropertyViewAttribute apv = Attribute.GetCustomAttribute(propertyInfo, typeof(AdPropertyViewAttribute)) as AdPropertyViewAttribute;
                        // Only properties marked with AdPropertyViewAttribute are kept. Unmarked
                        // ones are neither saved nor restored.
                        if (apv != null)
                        {
                            // Rectangle and Color get their own value types so that they are held
                            // as text. Every other type is kept as the boxed value GetValue
                            // returns.
                            CapturedSettings.Add(
                                propertyInfo.PropertyType == typeof(Rectangle) ?
                                    (PropertyValue)new RectanglePropertyValue(propertyInfo.Name, (Rectangle)propertyInfo.GetValue(source, null)) :
                                propertyInfo.PropertyType == typeof(Color) ?
                                    (PropertyValue)new ColorPropertyValue(propertyInfo.Name, (Color)propertyInfo.GetValue(source, null)) :
                                    new PropertyValue(propertyInfo.Name, propertyInfo.GetValue(source, null)));
                        }
                    }
                }
            }

            /// <summary>
            /// Invoke all of the properties that meet the criterias.
            /// This can and should be called only by this AdPropertyView owner.
            /// </summary>
            internal virtual void InvokeAllProperties(T target, ManagedLogger logger)
            {
                if (!Enabled)
                {
                    return;
                }
                logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "PropertySet.InvokeAllProperties: this=", this, ".");
                Type targetType = target.GetType();
                AdPropertyViewAttribute apv;
                foreach (PropertyValue propertyValue in CapturedSettings)
                {
                    try
                    {
                        // The attribute is read from the target's type, not from the capture. A
                        // name the target no longer has makes the lookup throw into the catch
                        // below, and a property no longer marked is skipped. Each flag matters
                        // only for properties in that category; a property in no category is
                        // always set.
                        if ((apv = propertyValue.GetAdPropertyViewAttribute(targetType)) != null
                            && (apv.IsDisplayProperty ? SetDisplayProperties : true)
                            && (apv.IsSizesProperty ? SetSizesProperties : true)
                            && (apv.IsChartLinkerIgnoreProperty ? SetAdChartLinkerIgnoreProperties : true))
                        {
                            propertyValue.InvokePropertySetter(target);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged per property and the loop goes on, so one bad value
                        // does not stop the rest from being restored.
                        logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, ex, "PropertySet.InvokeAllProperties: set property failed. target=", target, ",propertyValue=", propertyValue);
                        continue;
                    }
                }
            }

            /// <summary>
            /// Test if the stored setting is equal to those in the supplied PropertySet.
            /// </summary>
            public bool IsSettingsEqual(PropertySet<T> propertySet)
            {
                // A null propertySet throws here. The counts must match because the values are
                // paired by index further down.
                if (this.CapturedSettings.Count != propertySet.CapturedSettings.Count)
                {
                    return false;
                }
                // Sorting both sides by name pairs the entries regardless of capture order. Add
                // throws ArgumentException if one set holds the same name twice.
                SortedList<string, PropertyValue> thisPropertySortedList = new SortedList<string, PropertyValue>(StringComparer.InvariantCulture);
                SortedList<string, PropertyValue> thatPropertySortedList = new SortedList<string, PropertyValue>(StringComparer.InvariantCulture);
                foreach (PropertyValue propertyValue in this.CapturedSettings)
                {
                    thisPropertySortedList.Add(propertyValue.PropertyName, propertyValue);
                }
                foreach (PropertyValue propertyValue in propertySet.CapturedSettings)
                {
                    thatPropertySortedList.Add(propertyValue.PropertyName, propertyValue);
                }
                for (int i = 0; i < thisPropertySortedList.Count; i++)
                {
                    // Equals also compares PropertyName, so sets with different property names
                    // compare unequal even when their counts match.
                    if (!(thisPropertySortedList.Values[i].Equals(thatPropertySortedList.Values[i])))
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <inheritdoc />
            public override string ToString()
            {
                return "PropertySet<" + typeof(T)
                    + "> [Enabled=" + Enabled
                    + ",SetDisplayProperties=" + SetDisplayProperties
                    + ",SetSizesProperties=" + SetSizesProperties
                    + ",SetAdChartLinkerIgnoreProperties=" + SetAdChartLinkerIgnoreProperties
                    + ",base: " + base.ToString()
                    + "]";
            }
        }

        /// <summary>
        /// Represents a set of properties that can be saved here and restored
        /// to the Indicator's AdChartForm instance.
        /// </summary>
        public class AdChartFormPropertySet : PropertySet<Form>
        {
            /// <summary>
            /// Initialization.
            /// </summary>
            public AdChartFormPropertySet()
            {
            }

            /// <summary>
            /// Write the current status of the supplied target of the generic type into this instance,
            /// by capturing it.
            /// This method can and should be called only by this AdPropertyView owner.
            /// </summary>
            internal override void CaptureState(Form source)
            {
                // Only Bounds and WindowState are kept, in this order. They are restored in the
                // same order, so the window state is applied after the bounds.
                CapturedSettings.Clear();
                // Bounds goes through RectanglePropertyValue so that it is stored as
                // "x,y,width,height" text.
                CapturedSettings.Add(new RectanglePropertyValue("Bounds", source.Bounds));
                CapturedSettings.Add(new PropertyValue("WindowState", source.WindowState));
            }

            /// <summary>
            /// Invoke all of the properties that meet the criterias.
            /// This can and should be called only by this AdPropertyView owner.
            /// </summary>
            internal override void InvokeAllProperties(Form target, ManagedLogger logger)
            {
                // Form state falls entirely under the linker-ignore flag. When that flag is false
                // nothing is restored, and no attribute is consulted.
                if (!Enabled || !SetAdChartLinkerIgnoreProperties)
                {
                    return;
                }
                logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdChartFormPropertySet.InvokeAllProperties: this=", this, ".");
                foreach (PropertyValue propertyValue in CapturedSettings)
                {
                    try
                    {
                        propertyValue.InvokePropertySetter(target);
                    }
                    catch (Exception ex)
                    {
                        logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, ex, "AdChartFormPropertySet.InvokeAllProperties: set property failed. target=", target, ",propertyValue=", propertyValue);
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Represents a set of properties that can be saved here and restored
        /// to the Indicator's AdChartControl instance.
        /// </summary>
        public class AdChartControlPropertySet : PropertySet<IAdChartControl>
        {
            /// <summary>
            /// Initialization.
            /// </summary>
            public AdChartControlPropertySet()
            {
            }

            /// <summary>
            /// Write the current status of the supplied target of the generic type into this instance,
            /// by capturing it.
            /// This method can and should be called only by this AdPropertyView owner.
            /// </summary>
            internal override void CaptureState(IAdChartControl source)
            {
                CapturedSettings.Clear();
                // BarSpace is the only control state kept.
                CapturedSettings.Add(new PropertyValue("BarSpace", source.BarSpace));
            }

            /// <summary>
            /// Invoke all of the properties that meet the criterias.
            /// This can and should be called only by this AdPropertyView owner.
            /// </summary>
            internal override void InvokeAllProperties(IAdChartControl target, ManagedLogger logger)
            {
                // Like the form set, this restores nothing when the linker-ignore flag is false.
                if (!Enabled || !SetAdChartLinkerIgnoreProperties)
                {
                    return;
                }
                logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdChartControlPropertySet.InvokeAllProperties: this=", this, ".");
                foreach (PropertyValue propertyValue in CapturedSettings)
                {
                    try
                    {
                        propertyValue.InvokePropertySetter(target);
                    }
                    catch (Exception ex)
                    {
                        logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, ex, "AdChartControlPropertySet.InvokeAllProperties: set property failed. target=", target, ",propertyValue=", propertyValue);
                        continue;
                    }
                }
            }
        }
    }
}
