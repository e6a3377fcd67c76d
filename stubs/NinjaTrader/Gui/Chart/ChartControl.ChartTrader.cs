// Stand-in for NinjaTrader 7 (the host is not available here): the Chart Trader of the ChartControl. The panel
// "pnlChartTrader" holds "ctrChartTraderControl" with the account, quantity and ATM strategy; while it is enabled the
// chart's context menu offers orders at the price under the mouse (limit towards the market, stop and stop limit beyond
// it), the selected account's orders are painted as lines, and the cross hair shows whether a click would buy or sell.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NinjaTrader.Cbi;

namespace NinjaTrader.Gui.Chart
{
	public partial class ChartControl
	{
		Panel pnlChartTrader;
		ComboBox cboAccount;
		QuantityUpDown nudQuantity;
		bool chartTraderEnabled;
		Point mouse = new Point(-1, -1);
		readonly ToolStripMenuItem[] orderItems = new ToolStripMenuItem[3];

		public bool ChartTraderSupported
		{
			get { return true; }
		}

		public bool ChartTraderEnabled
		{
			get { return chartTraderEnabled; }
			set
			{
				chartTraderEnabled = value;
				pnlChartTrader.Visible = value;
				chartTraderButton.Checked = value;
				ChartPanel.Invalidate();
			}
		}

		public Color CrossHairBuyColor { get; set; }
		public Color CrossHairSellColor { get; set; }
		public Pen EntryPricePen { get; set; }
		public Pen LimitOrderPen { get; set; }
		public Pen ProfitTargetPen { get; set; }
		public Pen StopLimitOrderPen { get; set; }
		public Pen StopLossPen { get; set; }
		public Pen StopMarketOrderPen { get; set; }
		/// <summary>Where order labels are painted, in percent of the canvas width from the left.</summary>
		public int OrderPercent { get; set; }

		void initializeChartTrader()
		{
			CrossHairBuyColor = Color.Blue;
			CrossHairSellColor = Color.Red;
			EntryPricePen = new Pen(Color.Gray, 2);
			LimitOrderPen = new Pen(Color.Cyan, 2);
			ProfitTargetPen = new Pen(Color.LimeGreen, 2);
			StopLimitOrderPen = new Pen(Color.Violet, 2);
			StopLossPen = new Pen(Color.Red, 2);
			StopMarketOrderPen = new Pen(Color.Pink, 2);
			OrderPercent = 66;

			Control ctrChartTraderControl = new UserControl();
			ctrChartTraderControl.Name = "ctrChartTraderControl";
			ctrChartTraderControl.Dock = DockStyle.Fill;
			cboAccount = new ComboBox();
			cboAccount.Name = "cboAccount";
			cboAccount.DropDownStyle = ComboBoxStyle.DropDownList;
			// This stub offers only Sim101, whereas NinjaTrader lists every account of its
			// connections.
			cboAccount.Items.Add(new Account("Sim101"));
			cboAccount.SelectedIndex = 0;
			cboAccount.SelectedIndexChanged += (sender, e) => ChartPanel.Invalidate();
			nudQuantity = new QuantityUpDown();
			nudQuantity.Name = "nudQuantity";
			ComboBox cboStrategy = new ComboBox();
			cboStrategy.Name = "cboStrategy";
			cboStrategy.DropDownStyle = ComboBoxStyle.DropDownList;
			// This stub offers only <None>, whereas NinjaTrader also lists the saved ATM strategy
			// templates.
			cboStrategy.Items.Add("<None>");
			cboStrategy.SelectedIndex = 0;
			Label lblSimOrder = new Label();
			lblSimOrder.Name = "lblSimOrder";
			Label lblOco = new Label();
			lblOco.Name = "lblOco";
			int y = 4;
			foreach (Control control in new Control[] { new Label { Text = "Account" }, cboAccount, new Label { Text = "Quantity" }, nudQuantity,
				new Label { Text = "ATM Strategy" }, cboStrategy, lblSimOrder, lblOco })
			{
				control.SetBounds(4, y, 142, control is Label ? 16 : control.Height);
				y += control.Height + 4;
				ctrChartTraderControl.Controls.Add(control);
			}

			pnlChartTrader = new Panel();
			pnlChartTrader.Name = "pnlChartTrader";
			pnlChartTrader.Dock = DockStyle.Right;
			pnlChartTrader.Width = 150;
			pnlChartTrader.Visible = false;
			pnlChartTrader.Controls.Add(ctrChartTraderControl);
			Controls.Add(pnlChartTrader);

			ContextMenuStrip = new ContextMenuStrip();
			ContextMenuStrip.Opening += contextMenuStripOpening;
			ChartPanel.ContextMenuStrip = ContextMenuStrip;
		}

		Account selectedAccount
		{
			get { return cboAccount.SelectedItem as Account; }
		}

		/// <summary>Offers the orders at the price under the mouse, in the same three menu items each time.</summary>
		void contextMenuStripOpening(object sender, CancelEventArgs e)
		{
			ContextMenuStrip.Items.Clear();
			int count = Bars.Count;
			if (ChartTraderEnabled && count > 0)
			{
				double price = Bars.Instrument.MasterInstrument.Round2TickSize(getValueByY(ChartPanel.PointToClient(Cursor.Position).Y));
				bool belowMarket = price <= Bars.GetClose(count - 1);
				setOrderItem(0, belowMarket ? OrderAction.Buy : OrderAction.Sell, OrderType.Limit, price);
				setOrderItem(1, belowMarket ? OrderAction.Sell : OrderAction.Buy, OrderType.Stop, price);
				setOrderItem(2, belowMarket ? OrderAction.Sell : OrderAction.Buy, OrderType.StopLimit, price);
			}
			e.Cancel = ContextMenuStrip.Items.Count == 0;
		}

		void setOrderItem(int index, OrderAction orderAction, OrderType orderType, double price)
		{
			ToolStripMenuItem item = orderItems[index];
			if (item == null)
			{
				item = orderItems[index] = new ToolStripMenuItem();
				item.Click += (sender, e) =>
				{
					Account account = selectedAccount;
					if (account != null)
					{
						account.Orders.Add((Order)item.Tag);
						ChartPanel.Invalidate();
					}
				};
			}
			item.Tag = new Order(Bars.Instrument, orderAction, orderType, (int)nudQuantity.Value,
				orderType == OrderType.Stop ? 0 : price, orderType == OrderType.Limit ? 0 : price);
			item.Text = item.Tag.ToString();
			ContextMenuStrip.Items.Add(item);
		}

		void paintOrders(Graphics graphics, Rectangle canvas)
		{
			Account account = selectedAccount;
			if (!ChartTraderEnabled || account == null)
			{
				return;
			}
			int labelX = canvas.Left + canvas.Width * OrderPercent / 100;
			foreach (Order order in account.Orders)
			{
				if (order.Instrument != Bars.Instrument)
				{
					continue;
				}
				Pen pen = order.OrderType == OrderType.Limit ? LimitOrderPen : order.OrderType == OrderType.Stop ? StopMarketOrderPen : StopLimitOrderPen;
				int y = GetYByValue(Bars, order.OrderType == OrderType.Limit ? order.LimitPrice : order.StopPrice);
				graphics.DrawLine(pen, canvas.Left, y, canvas.Right, y);
				using (SolidBrush brush = new SolidBrush(pen.Color))
				{
					graphics.DrawString(order.ToString(), Font, brush, labelX, y - Font.Height - 1);
				}
			}
		}

		/// <summary>Horizontal line at the mouse, in the buy color below the market, else in the sell color.</summary>
		void paintCrossHair(Graphics graphics, Rectangle canvas)
		{
			int count = Bars.Count;
			if (!ChartTraderEnabled || count == 0 || !canvas.Contains(mouse))
			{
				return;
			}
			bool belowMarket = getValueByY(mouse.Y) <= Bars.GetClose(count - 1);
			using (Pen pen = new Pen(belowMarket ? CrossHairBuyColor : CrossHairSellColor))
			{
				graphics.DrawLine(pen, canvas.Left, mouse.Y, canvas.Right, mouse.Y);
			}
		}

		void chartPanelMouseMove(object sender, MouseEventArgs e)
		{
			mouse = e.Location;
			if (ChartTraderEnabled)
			{
				ChartPanel.Invalidate();
			}
		}

		void chartPanelMouseLeave(object sender, EventArgs e)
		{
			mouse = new Point(-1, -1);
			if (ChartTraderEnabled)
			{
				ChartPanel.Invalidate();
			}
		}
	}
}
