/*
 * A base type converter for values that are only displayed. Converting from any type is refused
 * and converting to T is allowed. Both ConvertTo and ConvertFrom ignore their input and return
 * whatever the subclass's GetValue produces.
 */
#region Using declarations
using System.ComponentModel;
using System.Globalization;
#endregion

namespace	Com.CalriNo.Util
{
    abstract class	OneWayConverter<T> : TypeConverter
    {
        // Properties
        // ----------
        protected abstract T				GetValue();
        

        // Methods
        // -------
        public override bool				CanConvertFrom( ITypeDescriptorContext context, System.Type sourceType )			{ return false; }
        public override bool				CanConvertTo( ITypeDescriptorContext context, System.Type destinationType )			{ return destinationType == typeof( T ); }
        public override bool				GetStandardValuesSupported( ITypeDescriptorContext context )						{ return false; }

        /// <summary>
        /// The value and destType arguments are ignored, and every call recomputes the value.
        /// </summary>
        public override object				ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destType )	{ return GetValue(); }
        public override object				ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )					{ return GetValue(); }
    }
}
