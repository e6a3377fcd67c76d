// Stand-in for NinjaTrader 7 (the host is not available here): a trading account. No broker is connected: the account
// keeps the orders placed with it (Chart Trader), they are neither filled nor sent anywhere.
using System.Collections.Generic;
using System.Globalization;

namespace NinjaTrader.Cbi
{
	public enum OrderAction
	{
		Buy,
		Sell
	}

	public enum OrderType
	{
		Limit,
		Stop,
		StopLimit
	}

	public class Account
	{
		public Account(string name)
		{
			Name = name;
			Orders = new List<Order>();
		}

		public string Name { get; private set; }
		/// <summary>Orders placed with this account, oldest first.</summary>
		public List<Order> Orders { get; private set; }

		public override string ToString()
		{
			return Name;
		}
	}

	public class Order
	{
		public Order(Instrument instrument, OrderAction orderAction, OrderType orderType, int quantity, double limitPrice, double stopPrice)
		{
			Instrument = instrument;
			OrderAction = orderAction;
			OrderType = orderType;
			Quantity = quantity;
			LimitPrice = limitPrice;
			StopPrice = stopPrice;
		}

		public Instrument Instrument { get; private set; }
		public OrderAction OrderAction { get; private set; }
		public OrderType OrderType { get; private set; }
		public int Quantity { get; private set; }
		/// <summary>0 for a stop order.</summary>
		public double LimitPrice { get; private set; }
		/// <summary>0 for a limit order.</summary>
		public double StopPrice { get; private set; }

		/// <summary>"Buy Limit 1 @ 1234.25".</summary>
		public override string ToString()
		{
			return OrderAction + " " + (OrderType == OrderType.StopLimit ? "Stop Limit" : OrderType.ToString()) + " " + Quantity + " @ "
				+ (OrderType == OrderType.Limit ? LimitPrice : StopPrice).ToString(CultureInfo.InvariantCulture);
		}
	}
}
