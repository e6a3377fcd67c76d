namespace NinjaTrader.Cbi { }
