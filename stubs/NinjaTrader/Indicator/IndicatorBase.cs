// Stand-in for NinjaTrader 7 (the host is not available here): the base of indicators. The chart (NinjaTrader.Gui.Chart)
// calls GetMinMaxValues and Plot, and HostPlotDrawObjects for the draw objects.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.NinjaScript;

namespace NinjaTrader.Indicator
{
	public abstract class IndicatorBase : NinjaScriptBase
	{
		readonly List<IDrawObject> drawObjects = new List<IDrawObject>();

		protected IndicatorBase()
		{
			AutoScale = true;
			DisplayInDataBox = true;
			DrawOnPricePanel = true;
			PriceTypeSupported = true;
			ScaleJustification = ScaleJustification.Right;
			BarColorSeries = new ColorSeries();
			CandleOutlineColorSeries = new ColorSeries();
		}

		/// <summary>The strategy that added this indicator, or null.</summary>
		public NinjaTrader.Strategy.StrategyBase Strategy { get; internal set; }

		public bool AllowRemovalOfDrawObjects { get; set; }
		/// <summary>Whether the chart's y range takes in this indicator's GetMinMaxValues.</summary>
		public bool AutoScale { get; set; }
		public int Displacement { get; set; }
		public bool DisplayInDataBox { get; set; }
		public bool DrawOnPricePanel { get; set; }
		public bool MultiThreadSupport { get; set; }
		public bool Overlay { get; set; }
		public bool PriceTypeSupported { get; set; }
		public ScaleJustification ScaleJustification { get; set; }
		/// <summary>Display name: the class name.</summary>
		public string Name
		{
			get { return GetType().Name; }
		}

		/// <summary>Paint order on the chart: below 0 under the bars, else above them.</summary>
		public int ZOrder { get; set; }

		/// <summary>Colors of the chart's bars (absolute bar index), Color.Empty where not set.</summary>
		public ColorSeries BarColorSeries { get; private set; }
		public ColorSeries CandleOutlineColorSeries { get; private set; }

		public int FirstBarIndexPainted
		{
			get { return ChartControl.FirstBarPainted; }
		}

		public int LastBarIndexPainted
		{
			get { return ChartControl.LastBarPainted; }
			set { ChartControl.LastBarPainted = value; }
		}

		/// <summary>Bars ago of the last bar painted.</summary>
		public int LastVisibleBar
		{
			get { return CurrentBar - LastBarIndexPainted; }
		}

		/// <summary>Runs OnBarUpdate for the current bar if it has not yet run for it.</summary>
		public void Update()
		{
			HostBarUpdate();
		}

		public virtual void GetMinMaxValues(ChartControl chartControl, ref double min, ref double max) { }

		public virtual void Plot(Graphics graphics, Rectangle bounds, double min, double max) { }

		#region Draw Objects
		public IEnumerable<IDrawObject> DrawObjects
		{
			get { lock (drawObjects) return drawObjects.ToArray(); }
		}

		/// <summary>Draws a line from startBarsAgo/startY to endBarsAgo/endY; a draw object with the same tag is replaced.</summary>
		public ILine DrawLine(string tag, bool autoScale, int startBarsAgo, double startY, int endBarsAgo, double endY, Color color, DashStyle dashStyle, int width)
		{
			ChartLine line = new ChartLine(this, tag, startBarsAgo, startY, endBarsAgo, endY, color, dashStyle, width);
			lock (drawObjects)
			{
				drawObjects.RemoveAll(drawObject => drawObject.Tag == tag);
				drawObjects.Add(line);
			}
			return line;
		}

		public void RemoveDrawObject(IDrawObject drawObject)
		{
			lock (drawObjects) drawObjects.Remove(drawObject);
		}

		public void RemoveDrawObject(string tag)
		{
			lock (drawObjects) drawObjects.RemoveAll(drawObject => drawObject.Tag == tag);
		}

		/// <summary>Paints the draw objects; called by the chart after Plot.</summary>
		internal void HostPlotDrawObjects(Graphics graphics)
		{
			foreach (IDrawObject drawObject in DrawObjects)
			{
				ChartLine line = drawObject as ChartLine;
				if (line != null)
				{
					line.Paint(graphics, ChartControl, Bars);
				}
			}
		}
		#endregion Draw Objects
	}
}
