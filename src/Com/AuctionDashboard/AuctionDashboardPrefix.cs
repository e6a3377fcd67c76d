using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using Com.CalriNo.Shared;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;

using TickUpDownVolume = Com.CalriNo.TickUpDownVolume;
using Adds = Com.CalriNo.AddSubtractStrategies;
using MarketData = Com.CalriNo.MarketData;

using Com.AuctionDashboard.Filters;
using Com.AuctionDashboard.Strategies;
