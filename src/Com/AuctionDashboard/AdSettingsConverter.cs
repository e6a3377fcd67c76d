/*
 * Lets a property grid show an AdSettings value as text and offer it as a closed True/False list.
 * ConvertTo writes its ResetDefaults flag as text, and ConvertFrom builds a new AdSettings from a
 * parsed bool.
 */
#region Using declarations
using System.ComponentModel;
using System.Globalization;
#endregion

namespace Com.AuctionDashboard
{
    /// <summary>
    /// Shows AuctionDashboard.SerSettings in the property grid as its ResetDefaults flag; a value typed there becomes a design time AdSettings.
    /// </summary>
    class	AdSettingsConverter : TypeConverter
    {
        // Methods
        // -------
        public override bool				CanConvertFrom( ITypeDescriptorContext context, System.Type sourceType )			{ return sourceType == typeof( string ) || base.CanConvertFrom( context, sourceType ); }
        public override bool				CanConvertTo( ITypeDescriptorContext context, System.Type destinationType )			{ return destinationType == typeof( string ) || base.CanConvertTo( context, destinationType ); }
        public override bool				GetStandardValuesSupported( ITypeDescriptorContext context )						{ return true; }
        /// <summary>
        /// Marking the standard values exclusive makes the grid offer only the two entries from
        /// GetStandardValues, built from true and false.
        /// </summary>
        public override bool				GetStandardValuesExclusive( ITypeDescriptorContext context )						{ return true; }
        public override StandardValuesCollection	GetStandardValues( ITypeDescriptorContext context )					{ return new StandardValuesCollection( new AdSettings[] { new AdSettings( true ), new AdSettings( false ) } ); }

        public override object				ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            string text = value as string;
            if( text == null )
                return base.ConvertFrom( context, culture, value );
            // bool.Parse accepts True or False in any letter case once the text is trimmed; any
            // other text throws FormatException.
            return new AdSettings( bool.Parse( text.Trim() ) );
        }

        public override object				ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destType )
        {
            AdSettings settings = value as AdSettings;
            // Anything other than an AdSettings being converted to string is left to the base
            // TypeConverter.
            if( destType == typeof( string ) && settings != null )
                return settings.ResetDefaults.ToString();
            return base.ConvertTo( context, culture, value, destType );
        }
    }
}
