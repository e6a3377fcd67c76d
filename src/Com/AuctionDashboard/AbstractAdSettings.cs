#region Using

using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Com.CalriNo.Util;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;

#endregion

namespace Com.AuctionDashboard
{
    /// <summary>
    /// Base class for Settings types.
    /// </summary>
    public class AbstractAdSettings : IDisposable, IXmlSerializable
    {
        #region Members

        /// <summary>
        /// The object to lock when manipulating members.
        /// </summary>
        [NonSerialized]
        protected object ThreadLock = new object();

        /// <summary>
        /// Our parent indicator.
        /// </summary>
        [NonSerialized]
        protected NinjaTrader.Indicator.AuctionDashboard Ad = null;

        #endregion // Members

        #region Properties

        /// <summary>
        /// Returns the AdClientDebugger.StaticLogger if this instance isn't yet initialized (or has been Disposed), otherwise Ad.AdClientDebugger.Logger.
        /// </summary>
        protected ManagedLogger Logger
        {
            // Works before Initialize and after Dispose, when Ad is null, so members such as
            // ReadXml can log with no parent attached.
            get { return Ad == null ? AdClientDebugger.StaticLogger : Ad.AdClientDebugger.Logger; }
        }

        #endregion // Properties

        #region Initialization

        /// <summary>
        /// Sets Ad, then calls OnInitialize.
        /// </summary>
        internal void Initialize(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            // Ad being null is what marks the instance as uninitialized or disposed for Logger,
            // Dispose and InvokeEvent, so a null parent is refused here.
            if (ad == null)
            {
                throw new NullReferenceException(GetType().Name + ".Initialize: ad may not be null.");
            }
            // Ad is set and OnInitialize runs under the same lock that Dispose takes, so the two
            // never interleave on this instance.
            lock (ThreadLock)
            {
                Ad = ad;
                OnInitialize();
            }
        }

        /// <summary>
        /// Override to perform additional initialization.
        /// </summary>
        protected virtual void OnInitialize()
        {
        }

        #endregion // Initialization

        #region IDisposable

        /// <summary>
        /// Disposes instance, nulling Ad, then calling OnDispose.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Dispose(true);
            }
            finally
            {
                // Runs even if Dispose(true) or an OnDispose override throws.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Disposes instance, nulling Ad, then calling OnDispose.
        /// </summary>
        protected void Dispose(bool disposeManagedResourcesAlso)
        {
            if (disposeManagedResourcesAlso)
            {
                lock (ThreadLock)
                {
                    // Makes Dispose repeatable: OnDispose runs at most once per Initialize, and
                    // never on an instance that was never initialized. OnDispose runs before Ad is
                    // nulled so overrides can still reach the parent.
                    if (Ad != null)
                    {
                        OnDispose();
                        Ad = null;
                    }
                }
            }
        }

        /// <summary>
        /// Override to dispose additional resources.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        #endregion // IDisposable

        #region Event Invocation Methods

        /// <summary>
        /// Invokes evt and InvokePostPropertyChangedEvent on Ad (each of which will check for registered handlers).
        /// propertyName should name the property that has triggered this method event; newValue should also represent that same property.
        /// </summary>
        protected void InvokeEvent<T>(AbstractAdEventArgs<T> evt, string propertyName, object newValue)
        {
            // Ad is read once into a local so a Dispose on another thread cannot null it between
            // the check and the two calls. After Dispose, events are dropped silently. The
            // specific event is raised before PostPropertyChanged.
            NinjaTrader.Indicator.AuctionDashboard localAd = Ad;
            if (localAd != null)
            {
                localAd.AdEvents.InvokeEvent<T>(this, evt);
                localAd.AdProps.InvokePostPropertyChangedEvent(this, propertyName, newValue);
            }
        }

        #endregion // Event Invocation Methods

        #region RangeLimit Helper Methods

        /// <summary>
        /// Returns a RangeLimitAttribute for propertyName.
        /// Returns null, if the property isn't found or doesn't have the attribute.
        /// </summary>
        internal RangeLimitAttribute GetRangeLimit(string propertyName)
        {
            // Static and non-public properties are found too. Two properties with the same name,
            // as when a derived class hides one, make GetProperty throw AmbiguousMatchException.
            PropertyInfo info = GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            if (info != null)
            {
                return Attribute.GetCustomAttribute(info, typeof(RangeLimitAttribute)) as RangeLimitAttribute;
            }
            return null;
        }

        /// <summary>
        /// Returns value with RangeLimitAttribute applied for named byte property, if any, otherwise returns value.
        /// </summary>
        protected byte GetRangeLimitedValue(string propertyName, byte value)
        {
            RangeLimitAttribute attr = GetRangeLimit(propertyName);
            // Math.Min is applied before Math.Max, so if Min exceeds Max the result is always Min.
            // With Min 1 and Max 10, 15 becomes 10 and 0 becomes 1.
            return attr == null ? value : (byte)Math.Max((byte)attr.Min, Math.Min((byte)attr.Max, value));
        }

        /// <summary>
        /// Returns value with RangeLimitAttribute applied for named int property, if any, otherwise returns value.
        /// </summary>
        protected int GetRangeLimitedValue(string propertyName, int value)
        {
            RangeLimitAttribute attr = GetRangeLimit(propertyName);
            // Min and Max are cast to int before clamping, so fractional limits are truncated: a
            // Min of 2.7 clamps at 2.
            return attr == null ? value : (int)Math.Max((int)attr.Min, Math.Min((int)attr.Max, value));
        }

        /// <summary>
        /// Returns value with RangeLimitAttribute applied for named long property, if any, otherwise returns value.
        /// </summary>
        protected long GetRangeLimitedValue(string propertyName, long value)
        {
            RangeLimitAttribute attr = GetRangeLimit(propertyName);
            return attr == null ? value : (long)Math.Max((long)attr.Min, Math.Min((long)attr.Max, value));
        }

        /// <summary>
        /// Returns value with RangeLimitAttribute applied for named float property, if any, otherwise returns value.
        /// </summary>
        protected float GetRangeLimitedValue(string propertyName, float value)
        {
            RangeLimitAttribute attr = GetRangeLimit(propertyName);
            return attr == null ? value : Math.Max((float)attr.Min, Math.Min((float)attr.Max, value));
        }

        /// <summary>
        /// Returns value with RangeLimitAttribute applied for named double property, if any, otherwise returns value.
        /// </summary>
        protected double GetRangeLimitedValue(string propertyName, double value)
        {
            RangeLimitAttribute attr = GetRangeLimit(propertyName);
            // Math.Max and Math.Min return NaN when either argument is NaN, so a NaN value passes
            // through unclamped. The float overload behaves the same way.
            return attr == null ? value : Math.Max(attr.Min, Math.Min(attr.Max, value));
        }

        #endregion RangeLimit Helper Methods

        #region IXmlSerializable

        /// <summary>
        /// Always returns null.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads instance XML content from reader, using GetType().GetField to set these field values.
        /// Complex types are serialized using XmlSerializer.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            // IsEmptyElement must be captured before Read moves past the start tag. An empty
            // wrapper has no end tag, so returning early keeps ReadEndElement from failing.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();
            if (wasEmpty)
            {
                return;
            }

            string fieldName, fieldTypeFullName;
            FieldInfo fieldInfo;
            object value;
            Type fieldTargetType;
            // Every branch must advance the reader, through Skip or ReadElementContentAs, or this
            // loop never reaches the wrapper's end tag. The ReadEndElement after the loop consumes
            // that tag so the outer serializer resumes at the next sibling.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                // Assume flat.
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Field" && !reader.IsEmptyElement)
                {
                    fieldName = null;
                    fieldTypeFullName = null;
                    fieldInfo = null;
                    value = null;
                    fieldTargetType = null;

                    #region Read Field Info & Set Value

                    // Attempt to get field.
                    try
                    {
                        fieldName = reader.GetAttribute("Name");
                        fieldTypeFullName = reader.GetAttribute("FieldTypeFullName");
                        if (!String.IsNullOrEmpty(fieldName) && !String.IsNullOrEmpty(fieldTypeFullName))
                        {
                            // Lookup matches WriteXml: only non-public instance fields declared on
                            // the concrete type are considered, never those of base classes.
                            fieldInfo = GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                        }
                        else
                        {
                            Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Information, "AbstractAdSettings (", GetType().Name, ") ReadXml: skipping element: ", reader.Name, ", Name=", fieldName, ", FieldTypeFullName=", fieldTypeFullName, ".");
                            reader.Skip();
                            continue;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Error, e, "AbstractAdSettings (", GetType().Name, ") ReadXml: failed to get field for element: ", reader.Name, ", Name=", fieldName, ", FieldTypeFullName=", fieldTypeFullName, ".");
                    }

                    // If we didn't get the field info, skip to next element.
                    if (fieldInfo == null || Type.GetType(fieldTypeFullName) == null)
                    {
                        // Reached when the field is not declared on this type or FieldTypeFullName
                        // does not resolve. Type.GetType with a bare full name only finds types in
                        // mscorlib or the calling assembly. A skipped field keeps the value it
                        // already had.
                        Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Information, "AbstractAdSettings (", GetType().Name, ") ReadXml: failed to get field for element: ", reader.Name, ", Name=", fieldName, ", FieldTypeFullName=", fieldTypeFullName, ".");
                        reader.Skip();
                    }
                    else // Attempt to get the content as a value.
                    {
                        try
                        {
                            // IXmlSerializable will correspond to the Type of the serialized data, not the Type that we will apply.
                            if (typeof(IXmlSerializable).IsAssignableFrom(Type.GetType(fieldTypeFullName)))
                            {
                                // fieldTypeFullName specifies the serialized XML data type.
                                value = reader.ReadElementContentAs(typeof(String), null);
                                // The element holds the XmlSerializer output as escaped text,
                                // which is exactly what WriteXml writes with WriteValue.
                                using (StringReader stringReader = new StringReader(value.ToString()))
                                {
                                    // Convert string into targetType using XmlSerializer.
                                    XmlSerializer serializer = new XmlSerializer(Type.GetType(fieldTypeFullName));
                                    value = serializer.Deserialize(stringReader);
                                }
                            }
                            else // Read the content directly as the serialized type.
                            {
                                // For enum fields the content is read as the underlying integral
                                // type, because that is the type WriteXml records.
                                value = reader.ReadElementContentAs(Type.GetType(fieldTypeFullName), null);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Error, e, "AbstractAdSettings (", GetType().Name, ") ReadXml: failed to read element content for element: ", reader.Name, ", Name=", fieldName, ", FieldTypeFullName=", fieldTypeFullName, ", field=", fieldInfo, ".");
                        }

                        // If we got the content, attempt to set the field value.
                        if (value != null)
                        {
                            try
                            {
                                // Need to check IsEnum before IsGenericType because the Enum Type is derived from (in C#) a generic Enum base.
                                if (fieldInfo.FieldType.IsEnum)
                                {
                                    fieldTargetType = Enum.GetUnderlyingType(fieldInfo.FieldType);
                                }
                                else if (fieldInfo.FieldType.IsGenericType && fieldInfo.FieldType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                                {
                                    fieldTargetType = Nullable.GetUnderlyingType(fieldInfo.FieldType);
                                }
                                else
                                {
                                    fieldTargetType = fieldInfo.FieldType;
                                }
                                // Invariant culture keeps numbers round-tripping regardless of the
                                // user's locale; for example "1.5" is never parsed with a comma
                                // decimal separator. If conversion fails, it is logged and the
                                // field keeps its prior value.
                                fieldInfo.SetValue(this, Convert.ChangeType(value, fieldTargetType, CultureInfo.InvariantCulture));
                            }
                            catch (Exception e)
                            {
                                Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Error, e, "AbstractAdSettings (", GetType().Name, ") ReadXml: failed to set field for element: ", reader.Name, ", Name=", fieldName, ", FieldTypeFullName=", fieldTypeFullName, ", field=", fieldInfo, ", TargetType=", fieldTargetType, ", Value=", value, ".");
                            }
                        }
                        else
                        {
                            Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Information, "AbstractAdSettings (", GetType().Name, ") ReadXml: failed to read element content for element: ", reader.Name, ", Name=", fieldName, ", FieldTypeFullName=", fieldTypeFullName, ", field=", fieldInfo, ", Value=null", ".");
                        }
                    }

                    #endregion // Read Field Info & Set Value
                }
                else // Assume everything else is an error and skip the element.
                {
                    Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Information, "AbstractAdSettings (", GetType().Name, ") ReadXml: skipping element: ", reader.Name, ", NodeType=", reader.NodeType, ", IsEmptyElement=", reader.IsEmptyElement, ".");
                    reader.Skip();
                }
            }
            // Read to end of element.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes instance XML content to writer, using GetType().GetFields.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            // BindingFlags.NonPublic also returns protected and internal fields; the IsPrivate
            // check below narrows the output to private fields only.
            FieldInfo[] fieldInfos = GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (fieldInfos != null && fieldInfos.Length > 0)
            {
                Type sourceType, targetType;
                object value;
                foreach (FieldInfo fieldInfo in fieldInfos)
                {
                    // FieldAttributes.NotSerialized is set by [NonSerialized], so marking a
                    // private field with it keeps it out of the XML.
                    if (fieldInfo.IsPrivate && (fieldInfo.Attributes & FieldAttributes.NotSerialized) != FieldAttributes.NotSerialized)
                    {
                        // Need to check IsEnum before IsGenericType because the Enum Type is derived from (in C#) a generic Enum base.
                        if (fieldInfo.FieldType.IsEnum)
                        {
                            sourceType = Enum.GetUnderlyingType(fieldInfo.FieldType);
                        }
                        else if (fieldInfo.FieldType.IsGenericType && fieldInfo.FieldType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                        {
                            sourceType = Nullable.GetUnderlyingType(fieldInfo.FieldType);
                        }
                        else
                        {
                            sourceType = fieldInfo.FieldType;
                        }

                        // Check if it's an IXmlSerializable type.
                        if (typeof(IXmlSerializable).IsAssignableFrom(sourceType))
                        {
                            // Use XmlSerializer.
                            using (StringWriter stringWriter = new StringWriter())
                            {
                                // The whole serialized document becomes a string and is written as
                                // text content, not as nested elements.
                                XmlSerializer serializer = new XmlSerializer(sourceType);
                                serializer.Serialize(stringWriter, fieldInfo.GetValue(this));
                                stringWriter.Flush();
                                value = stringWriter.ToString();
                            }
                        }
                        else
                        {
                            // Enums are stored as their integral value, so renaming an enum member
                            // keeps saved settings valid but renumbering it does not. A null value
                            // produces a Field element with no content.
                            value = fieldInfo.GetValue(this) == null ? null : Convert.ChangeType(fieldInfo.GetValue(this), sourceType, CultureInfo.InvariantCulture);
                        }
                        // NOTE: no namespace support right now.
                        // Serialize flat; assume field name won't change.
                        writer.WriteStartElement("Field");
                        // Values are matched by field name on read, so renaming a private field
                        // orphans its saved value, which ReadXml then logs and skips.
                        writer.WriteAttributeString("Name", fieldInfo.Name);
                        writer.WriteAttributeString("FieldTypeFullName", sourceType.FullName);
                        if (value != null)
                        {
                            writer.WriteValue(value);
                        }
                        writer.WriteEndElement();
                    }
                }
            }
        }

        #endregion // IXmlSerializable
    }
}
