/*
 * Holds MvpVolumeLevels as a child component, builds the volume-levels context submenu and keeps
 * the MarkCurrentSessionOnly setting, which MvpVolumeLevels reads to choose which sessions to
 * scan.
 */
using System.Windows.Forms;
using Com.AuctionDashboard.Resources;
using static Com.AuctionDashboard.UI.Forms.AdActions;

namespace Com.AuctionDashboard.Strategies
{
    class AdVolumeLevels : AbstractAdComponent
    {
        internal AdVolumeLevels(NinjaTrader.Indicator.AuctionDashboard ad)
            : base(ad)
        {
            MvpVolumeLevels = new MvpVolumeLevels(Ad);
            AddChild(MvpVolumeLevels);
        }

        private object MarketDataTreeLock { get { return Ad.AdMarketData.MarketDataTreeLock; } }

        /// <summary>
        /// The MVP items come first, followed by a separator and the current-session-only action.
        /// </summary>
        internal ToolStripMenuItem CreateContextMenuItem()
        {
            var contextMenu = new ToolStripMenuItem(AdResources.Strategies_AdVolumeLevels_Menu_Text);
            MvpVolumeLevels.InsertContextMenuItems(contextMenu);
            contextMenu.DropDownItems.Add(new ToolStripSeparator());
            contextMenu.DropDownItems.Add(Ad.AdActions.GetAction(typeof(Strategies_AdVolumeLevels_MarkCurrentSessionOnly)).CreateToolStripMenuItem());
            return contextMenu;
        }

        internal MvpVolumeLevels MvpVolumeLevels { get; private set; }
        bool markCurrentSessionOnly = false;
        [AdPropertyView]
        internal bool MarkCurrentSessionOnly
        {
            get { return markCurrentSessionOnly; }
            set
            {
                // The value is compared and stored under the market data tree lock, the same lock
                // MvpVolumeLevels holds while it scans sessions.
                lock (MarketDataTreeLock)
                {
                    if (markCurrentSessionOnly != value)
                    {
                        markCurrentSessionOnly = value;
                    }
                    else return;
                }
                // Raised after the lock is released and only on a real change; MvpVolumeLevels
                // answers it with an immediate recompute when enabled.
                OnPropertyChanged("MarkCurrentSessionOnly");
            }
        }
    }
}
