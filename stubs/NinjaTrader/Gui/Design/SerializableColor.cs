// Stand-in for NinjaTrader 7 (the host is not available here): colours to and from the strings kept in templates.
using System.ComponentModel;
using System.Drawing;

namespace NinjaTrader.Gui.Design
{
	public static class SerializableColor
	{
		public static string ToString(Color color)
		{
			return TypeDescriptor.GetConverter(typeof(Color)).ConvertToInvariantString(color);
		}

		public static Color FromString(string value)
		{
			return (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFromInvariantString(value);
		}
	}
}
