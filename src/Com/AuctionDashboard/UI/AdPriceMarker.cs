/*
 * Models a price level marked on an AuctionDashboard chart, either placed by the user or generated
 * for session value-area, OHLC and VWAP levels. Each constructed marker gets a GUID built from the
 * dashboard's AdGUID and a random number, along with the instrument name and, when a bar id is
 * given, the bar time. SessionVaMarker and SessionOhlcMarker pick their texts from resources by
 * index. The static TryGetShortTimeStringForMarker helpers find a display time from market data
 * under the market-data lock, falling back to bar times. SerializableContainer collects per-price
 * marker lists for XML, leaving out global markers and auto markers still at their defaults.
 */
#region Using declarations
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml.Serialization;
using Com.CalriNo.TickUpDownVolume;
using NinjaTrader.Gui.Design;
using NinjaTrader.Indicator;
using sd = System.Drawing;
#endregion

namespace Com.AuctionDashboard.UI {
  /// <summary>
  /// XmlSerializer must be told about the nested subclasses and the other member types so that
  /// derived markers stored in AdPriceMarker-typed arrays round-trip.
  /// </summary>
  [XmlInclude(typeof(AdPriceMarker.AdPriceMarkerType))]
  [XmlInclude(typeof(AdPriceMarker.SessionVaMarker))]
  [XmlInclude(typeof(AdPriceMarker.SessionOhlcMarker))]
  [XmlInclude(typeof(LinkedChartId))]
  [XmlInclude(typeof(DateTime))]
  [XmlInclude(typeof(AdAlert))]  
  public class AdPriceMarker {
    /// <summary>
    /// Values are powers of two so they can be combined, as RestrictAdPriceMarkerType does when it
    /// returns User | CurrentSessionVaMarker.
    /// </summary>
    public enum AdPriceMarkerType {
      None = 0,
      User = 1,
      CurrentSessionVaMarker = 2,
      CurrentSessionOhlMarker = 4,
      CurrentSessionVwapMarker = 8,
      PriorSessionOhlcMarker = 16,
      PriorSessionVwapMarker = 32,
    }

    /// <summary>Restrict marker type to any valid marker type from System.Enum list.</summary>
    internal static AdPriceMarkerType RestrictAdPriceMarkerType(AdPriceMarkerType adPriceMarkerType) {
      // Finds the largest defined value (32); 2 * 32 - 1 = 63 is every flag combined, so any value
      // from 0 to 63 passes unchanged, while 64 or -1 becomes 3 (User | CurrentSessionVaMarker).
      int max = 0;
      foreach (int check in System.Enum.GetValues(typeof(AdPriceMarkerType))) {
        max = Math.Max(max, check);  
      }
      max = Math.Max(0, 2 * max - 1);
      if (adPriceMarkerType >= AdPriceMarkerType.None && adPriceMarkerType <= (AdPriceMarkerType)max) {
        return adPriceMarkerType;
      }
      return AdPriceMarkerType.User | AdPriceMarkerType.CurrentSessionVaMarker;
    }
  
    /// <summary>
    /// Prefers a time derived from market data; only when that yields null or empty does it use the
    /// marker's stored BarTime, and only if BarTime was set.
    /// </summary>
    internal static string TryGetShortTimeStringForMarker(AdPriceMarker adPriceMarker, NinjaTrader.Indicator.AuctionDashboard ad) {
      string shortTimeString = TryGetShortTimeStringForMarker(adPriceMarker.Price, adPriceMarker.BarId, ad);
      if (String.IsNullOrEmpty(shortTimeString) && adPriceMarker.BarTime != default(DateTime)) {
        shortTimeString = adPriceMarker.BarTime.ToShortTimeString();
      }
      return shortTimeString;  
    }
    
    /// <summary>
    /// Lookup order is the first tick at this price in the bar, then the bar's first tick, then
    /// AdBars' time for the bar, else null; only the session-data read is done inside the
    /// market-data lock.
    /// </summary>
    internal static string TryGetShortTimeStringForMarker(double price, Int32 barId, NinjaTrader.Indicator.AuctionDashboard ad) {      
      lock (ad.AdMarketData.MarketDataTreeLock) {
        BarData barData;
        if (ad.AdMarketData.SessionData.TryGetBar(barId, out barData)) {
          PriceData priceData = barData.GetPriceData(price);
          if (priceData != null && priceData.FirstTick != null) {
            return priceData.FirstTick.Time.ToShortTimeString(); 
          }
          if (barData.FirstTick != null) {
            return barData.FirstTick.Time.ToShortTimeString();
          }
        }      
      }
      // Negative bar ids, such as the -1 that session markers use, skip the AdBars lookup and
      // return null.
      if (barId >= 0) {
        DateTime barTime = ad.AdBars.GetTime(barId);
        if (barTime != default(DateTime)) {
          return barTime.ToShortTimeString();
        }
      }
      return default(String);
    }
    
    public class SessionVaMarker : AdPriceMarker {
      public SessionVaMarker() { }
      /// <summary>
      /// Session value-area markers pass bar id -1, so no BarTime is recorded; vaPoint picks both
      /// the list text and the chart text.
      /// </summary>
      internal SessionVaMarker(double price, int vaPoint, NinjaTrader.Indicator.AuctionDashboard ad)
        : base(price, vaText(vaPoint, false), ad.AdPlots.BlackLeftPointer, AdPriceMarkerType.CurrentSessionVaMarker, -1, vaText(vaPoint, true), ad) {
        VaPoint = vaPoint;
      }
      private static string vaText(int vaPoint, bool chartText) {
        // vaPoint 0, 1, 2 map to Poc, VaHigh, VaLow; for example, vaPoint 1 with chartText true
        // looks up "AdPriceMarker_SessionVaMarker_VaHigh_ChartText", and any other index throws
        // IndexOutOfRangeException.
        string name = "AdPriceMarker_SessionVaMarker_" + new[] { "Poc", "VaHigh", "VaLow" }[vaPoint] + (chartText ? "_ChartText" : "");
        return Com.AuctionDashboard.Resources.AdResources.ResourceManager.GetString(name, Com.AuctionDashboard.Resources.AdResources.Culture);
      }
      public int VaPoint { get; set; }
      /// <summary>
      /// These helpers return false for markers of other types and for null, because "is" is false
      /// for null.
      /// </summary>
      internal static bool IsPoc(AdPriceMarker marker) {
        return (marker is SessionVaMarker && ((SessionVaMarker)marker).VaPoint == 0);
      }

      internal static bool IsVaHigh(AdPriceMarker marker) {
        return (marker is SessionVaMarker && ((SessionVaMarker)marker).VaPoint == 1);
      }

      internal static bool IsVaLow(AdPriceMarker marker) {
        return (marker is SessionVaMarker && ((SessionVaMarker)marker).VaPoint == 2);
      }
    }
    
    public class SessionOhlcMarker : AdPriceMarker {
      public SessionOhlcMarker() { }
      /// <summary>
      /// isPriorSession selects both the marker type (PriorSessionOhlcMarker or
      /// CurrentSessionOhlMarker) and the Prior or Current part of the resource name.
      /// </summary>
      internal SessionOhlcMarker(double price, int ohlc, bool isPriorSession, NinjaTrader.Indicator.AuctionDashboard ad)
        : base(price, ohlcText(ohlc, isPriorSession, false), ad.AdPlots.BlackLeftPointer, isPriorSession ? AdPriceMarkerType.PriorSessionOhlcMarker : AdPriceMarkerType.CurrentSessionOhlMarker, -1, ohlcText(ohlc, isPriorSession, true), ad) {
        Ohlc = ohlc;
        IsPriorSession = isPriorSession;
      }
      private static string ohlcText(int ohlc, bool isPriorSession, bool chartText) {
        // For example, ohlc 3 with isPriorSession true and chartText false looks up
        // "AdPriceMarker_SessionOhlcMarker_PriorClose"; ohlc outside 0 to 3 throws.
        string name = "AdPriceMarker_SessionOhlcMarker_" + (isPriorSession ? "Prior" : "Current") + new[] { "Open", "High", "Low", "Close" }[ohlc] + (chartText ? "_ChartText" : "");
        return Com.AuctionDashboard.Resources.AdResources.ResourceManager.GetString(name, Com.AuctionDashboard.Resources.AdResources.Culture);
      }
      public int Ohlc { get; set; }
      public bool IsPriorSession { get; set; }
      internal static bool IsOpen(AdPriceMarker marker) {
        return (marker is SessionOhlcMarker && ((SessionOhlcMarker)marker).Ohlc == 0);
      }

      internal static bool IsHigh(AdPriceMarker marker) {
        return (marker is SessionOhlcMarker && ((SessionOhlcMarker)marker).Ohlc == 1);
      }

      internal static bool IsLow(AdPriceMarker marker) {
        return (marker is SessionOhlcMarker && ((SessionOhlcMarker)marker).Ohlc == 2);
      }
      
      internal static bool IsClose(AdPriceMarker marker) {
        return (marker is SessionOhlcMarker && ((SessionOhlcMarker)marker).Ohlc == 3);
      }
    }
    
    [XmlInclude(typeof(SerializableContainer.SerializedListPair))]
    public class SerializableContainer {
      [XmlInclude(typeof(AdPriceMarker))]
      public class SerializedListPair {    
        public double Price { get; set; }
        public AdPriceMarker[] UserPrices { get; set; }
        public AdPriceMarker[] AutoPrices { get; set; }
      }
      
      public SerializedListPair[] SerializedListPairs { get; set; }
      
      /// <summary>
      /// Builds one pair per price: user markers are kept unless global, and auto markers are kept
      /// unless global or still at their defaults. A pair with nothing in either list is not
      /// appended.
      /// </summary>
      internal void AddSerializedListPair(double price, IEnumerable<AdPriceMarker> userPrices, IEnumerable<AdPriceMarker> autoPrices) {
        SerializedListPair nextPair = new SerializedListPair();
        nextPair.Price = price;
        List<AdPriceMarker> serializeList = new List<AdPriceMarker>();
        foreach(AdPriceMarker userPrice in userPrices) {
          if (!userPrice.IsGlobal) {
            serializeList.Add(userPrice);
          }
        }
        // Empty results become zero-length arrays rather than null, so the Length checks below and
        // the serialized output never see null lists.
        if (serializeList.Count == 0) {
          nextPair.UserPrices = new AdPriceMarker[0];
        } else {
          nextPair.UserPrices = serializeList.ToArray();
        }
        serializeList.Clear();
        foreach(AdPriceMarker autoPrice in autoPrices) {
          if (!autoPrice.IsDefaultAutoType && !autoPrice.IsGlobal) {
            serializeList.Add(autoPrice);
          }
        }
        if (serializeList.Count == 0) {
          nextPair.AutoPrices = new AdPriceMarker[0];
        } else {
          nextPair.AutoPrices = serializeList.ToArray();
        }
        if (nextPair.UserPrices.Length == 0 && nextPair.AutoPrices.Length == 0) {
          return;         
        }
        if (SerializedListPairs == null) {
          SerializedListPairs = new SerializedListPair[] { nextPair };   
        } else {
          // Each call copies the existing pairs into a new array one element longer and appends
          // the new pair last, so pairs keep their call order.
          SerializedListPair[] newPairs = new SerializedListPair[SerializedListPairs.Length + 1];
          SerializedListPairs.CopyTo(newPairs, 0);
          newPairs[newPairs.Length - 1] = nextPair;
          SerializedListPairs = newPairs;
        }
      }
    }
    
    /// <summary>
    /// Backing field so the StaleAutoMarker setter can detect a real change before rewriting Text.
    /// </summary>
    private bool staleAutoMarker = default(bool);
    
    public AdPriceMarker() {}
    
    internal AdPriceMarker(double price, string text, string iconText, AdPriceMarkerType type, Int32 barId, string chartText, NinjaTrader.Indicator.AuctionDashboard ad) {
      // The GUID has the form "<AdGUID>.<random>", with both parts formatted using invariant
      // culture.
      GUID = Convert.ToString(ad.AdGUID, CultureInfo.InvariantCulture.NumberFormat) + ".";
      GUID += Convert.ToString(NinjaTrader.Indicator.AuctionDashboard.AdRandom.Next(), CultureInfo.InvariantCulture.NumberFormat);
      Price = price;  
      Text = text;
      // Text and IconText are copied into their Default counterparts, so a freshly built marker
      // counts as default until edited.
      DefaultText = text;
      IconText = iconText;
      DefaultIconText = iconText;
      Type = type;
      BarId = barId;
      if (barId >= 0) {
        BarTime = ad.AdBars.GetTime(barId);
      }  
      ChartTextSerialize = chartText;
      InstrumentName = ad.Instrument.MasterInstrument.Name;
    }
    
    internal AdPriceMarker(double price, string text, string iconText, Color iconTextColor, AdPriceMarkerType type, Int32 barId, string chartText, NinjaTrader.Indicator.AuctionDashboard ad) : this(price, text, iconText, type, barId, chartText, ad) {
      IconTextColor = iconTextColor;
      // The default colour is kept as a string so it serializes; an unset (default) Color is
      // stored as null, which IsDefaultIconTextColor reads back as default Color.
      DefaultIconTextColor = (default(Color) == iconTextColor) ? null : SerializableColor.ToString(iconTextColor);
    }
    
    /// <summary>
    /// User markers without a bar pass bar id -1 and a null chart text, so ChartText falls back to
    /// Text.
    /// </summary>
    internal AdPriceMarker(double price, string text, string iconText, NinjaTrader.Indicator.AuctionDashboard ad) : this(price, text, iconText, AdPriceMarkerType.User, -1, default(String), ad) {
    }

    internal AdPriceMarker(double price, string text, string iconText, Int32 barId, NinjaTrader.Indicator.AuctionDashboard ad) : this(price, text, iconText, AdPriceMarkerType.User, barId, default(String), ad) {
    }
    
    public string GUID { get; set; }
    public double Price { get; set; }
    public string Text { get; set; }
    /// <summary>
    /// A get-only property is skipped by XmlSerializer, so the override text travels in
    /// ChartTextSerialize; an empty or null override shows Text instead.
    /// </summary>
    public string ChartText {
      get {
        if (!String.IsNullOrEmpty(ChartTextSerialize)) {
          return ChartTextSerialize;
        }
        return Text;
      }
    }
    public string ChartTextSerialize { get; set; }
    public bool StaleAutoMarker { 
      get {
        return staleAutoMarker;
      }
      
      set {
        // Returning early on an unchanged value keeps repeated sets from rebuilding Text. When
        // DefaultText is null, only the flag changes.
        if (staleAutoMarker == value) { return; }
        staleAutoMarker = value;
        if (DefaultText == null) { return; }
        if (staleAutoMarker) {
          // The prefix is applied to DefaultText, not the current Text, so any edited Text is
          // replaced while stale, and clearing the flag restores DefaultText.
          Text = string.Format(Com.AuctionDashboard.Resources.AdResources.AdPriceMarker_StaleAutoMarkerPrefix, DefaultText);
        } else {
          Text = DefaultText;
        }
      }
    }
    public string IconText { get; set; }
    internal Color IconTextColor { get; set; }
    /// <summary>
    /// String form of IconTextColor for XML: a default Color serializes as null, and null or empty
    /// input sets default Color.
    /// </summary>
    public string IconTextColorSerialize {
      get {
        if (default(Color) != IconTextColor) {
          return SerializableColor.ToString(IconTextColor);    
        }
        return default(String);
      }
      
      set {
        IconTextColor = String.IsNullOrEmpty(value) ? default(Color) : SerializableColor.FromString(value);
      }
    }

    public LinkedChartId HighlightColor { get; set; }
    public AdPriceMarkerType Type { get; set; }
    public Int32 BarId { get; set; }
    public DateTime BarTime { get; set; }
    public string DefaultText { get; set; }
    public string DefaultIconText { get; set; }
    public string DefaultIconTextColor { get; set; }
    /// <summary>
    /// An auto marker is treated as default only when text, icon text, icon colour and highlight
    /// are unchanged and no alert is attached. Such markers are dropped by AddSerializedListPair.
    /// </summary>
    internal bool IsDefaultAutoType {
      get {
        return (Type != AdPriceMarkerType.User
                && IsDefaultText
                && IsDefaultIconTextColor
                && IsDefaultIconText
                && IsDefaultHighlightColor
                && Alert == null);
      }
    }
    
    internal bool IsDefaultText { 
      get { 
        // Text must be non-null here, or Equals throws NullReferenceException.
        return Text.Equals(DefaultText, StringComparison.InvariantCulture); 
      } 
    }
    
    internal bool IsDefaultIconText { 
      get { 
        // The same non-null requirement applies to IconText.
        return IconText.Equals(DefaultIconText, StringComparison.InvariantCulture); 
      } 
    }
    
    internal bool IsDefaultIconTextColor {
      get {
        // An empty or null DefaultIconTextColor means the default is default(Color).
        return IconTextColor.Equals((String.IsNullOrEmpty(DefaultIconTextColor) ? default(Color) : SerializableColor.FromString(DefaultIconTextColor)));
      }
    }
    
    internal bool IsDefaultHighlightColor {
      get {
        // A marker's highlight counts as default only while it is LinkedChartId.Unlinked.
        return (HighlightColor == LinkedChartId.Unlinked);
      }
    }
    
    public AdAlert Alert { get; set; }
    public bool DeleteAlertWithMarker { get; set; }
    public bool ExtendPriceZone { get; set; }
    /// <summary>
    /// Global markers are excluded from both lists in AddSerializedListPair.
    /// </summary>
    public bool IsGlobal { get; set; } 
    public string InstrumentName { get; set; }
    public override string ToString() {
      // Price is concatenated using the current culture's number format, unlike the invariant
      // formatting used in the GUID.
      return "AdPriceMarker [GUID=" + GUID + ", Price=" + Price + ", Type=" + Type + ", IsGlobal=" + IsGlobal + ", InstrumentName=" + InstrumentName + ", StaleAutoMarker=" + StaleAutoMarker + ", Text=" + Text + "]";
    }
  }
}
