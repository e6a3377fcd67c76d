// Stand-in for NinjaTrader 7 (the host is not available here): per-bar series of a NinjaScript, indexed bars ago from CurrentBar.
using System;
using System.Collections.Generic;
using System.Drawing;
using NinjaTrader.NinjaScript;

namespace NinjaTrader.Data
{
	public interface IDataSeries
	{
		double this[int barsAgo] { get; }
	}

	public class DataSeries : IDataSeries
	{
		readonly NinjaScriptBase owner;
		readonly Func<int, double> valueOfBar;

		/// <summary>A series whose value at a bar index comes from valueOfBar (e.g. the close of that bar).</summary>
		internal DataSeries(NinjaScriptBase owner, Func<int, double> valueOfBar)
		{
			this.owner = owner;
			this.valueOfBar = valueOfBar;
		}

		public double this[int barsAgo]
		{
			get { return valueOfBar(owner.CurrentBar - barsAgo); }
		}
	}

	/// <summary>Colors per bar index with which the chart paints its bars.</summary>
	public class ColorSeries
	{
		readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

		public void Set(int barIndex, Color color)
		{
			lock (colors) colors[barIndex] = color;
		}

		/// <summary>The color set for the bar, Color.Empty when none.</summary>
		internal Color Get(int barIndex)
		{
			Color color;
			lock (colors) return colors.TryGetValue(barIndex, out color) ? color : Color.Empty;
		}
	}
}
