/*
 * Keeps the running state of one price level on one side of the book: its raw volume, a filtered
 * volume that counts only increases of at least the ladder's FilterSize, several peak volumes, and
 * the size and time of recent changes. The owning ladder creates a level, passes every new volume
 * through SetVolume, and calls the reset methods when the best price moves or histories are
 * cleared. SetVolume reads the ladder's AskPrice, BidPrice and threshold, so the ladder must
 * settle its best prices before calling it.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using NinjaTrader.Cbi;
using NinjaTrader.Data;

namespace Com.CalriNo.MarketData
{
	partial class LiiPriceLadder
	{
		internal class LiiPriceData
		{
			private LiiPriceLadder parent;
			
			private long volume;
			private long filteredVolume;
			/// <summary>
			/// Volume just after the last filtered add or trim; a decrease reduces filteredVolume
			/// only while it goes below this mark.
			/// </summary>
			private long volumeAtFilteredAdd;
			
			
			internal LiiPriceData(LiiPriceLadder parent, bool isAsk, double price, long volume)
			{
				this.parent = parent;
				IsAsk = isAsk;
				Price = price;
				this.volume = volume;
				MaxVolumeAtPrice = volume;
				MaxVolumeSinceLiftLower = volume;
				MaxVolumeAtPriceAllTime = volume;
				LastVolumeChangeTicks = DateTime.Now.Ticks;
			}
			
			
			/// <summary>
			/// Returns true when the change counts as high volume. Filter example with FilterSize
			/// 10: going from 50 to 65 adds 15 to the filtered volume and sets the mark to 65. A
			/// later drop to 58 trims it to max(0, 15 - 7) = 8 and moves the mark to 58.
			/// </summary>
			internal bool SetVolume(long volume)
			{
				long deltaVolume = volume - this.volume;
				this.volume = volume;
				
				if (deltaVolume >= parent.FilterSize)
				{
					filteredVolume += deltaVolume;
					volumeAtFilteredAdd = volume;
				}
				else if (deltaVolume < 0 && filteredVolume > 0 && volume < volumeAtFilteredAdd)
				{
					filteredVolume = Math.Max(0, filteredVolume - (volumeAtFilteredAdd - volume));
					volumeAtFilteredAdd = volume;
				}
				
				
				// The nested checks rely on MaxVolumeSinceLiftLower ≤ MaxVolumeAtPrice ≤
				// MaxVolumeAtPriceAllTime. The reset methods keep this order because they lower
				// values only to the current volume.
				if (volume > MaxVolumeSinceLiftLower)
				{
					MaxVolumeSinceLiftLower = volume;
					
					if (volume > MaxVolumeAtPrice)
					{
						MaxVolumeAtPrice = volume;
						
						if (volume > MaxVolumeAtPriceAllTime)
						{
							MaxVolumeAtPriceAllTime = volume;
						}
					}
				}
				
				// Inner levels record every signed change in the cumulative delta, last change and
				// timestamp. The current best ask or bid counts only increases, toward its
				// all-time change and the threshold, and leaves those three untouched.
				if (this != parent.AskPrice && this != parent.BidPrice)
				{
					CumVolumeChangeAtPrice += deltaVolume;
					
					if (Math.Abs(deltaVolume) > Math.Abs(MaxVolumeChangeAllTime))
					{
						MaxVolumeChangeAllTime = deltaVolume;
					}
					
					LastVolumeChange = deltaVolume;
					LastVolumeChangeTicks = DateTime.Now.Ticks;
					
					if (Math.Abs(deltaVolume) >= parent.HighVolumeChangeCurrentLevel)
					{
						LastHighVolumeChangeTicks = LastVolumeChangeTicks;
						
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					if (deltaVolume > 0)
					{
						if (deltaVolume > Math.Abs(MaxVolumeChangeAllTime))
						{
							MaxVolumeChangeAllTime = deltaVolume;
						}
						
						if (deltaVolume >= parent.HighVolumeChangeCurrentLevel)
						{
							LastHighVolumeChangeTicks = DateTime.Now.Ticks;
							
							return true;
						}
					}
					
					return false;
				}
			}
			
			
			/// <summary>
			/// Only a larger filter clears the filtered volume, since amounts admitted under the
			/// smaller size may no longer qualify; a smaller size keeps what was counted.
			/// </summary>
			internal void FilterSizeChanged(bool newFilterSizeIsLarger)
			{
				if (newFilterSizeIsLarger)
				{
					filteredVolume = 0;
					volumeAtFilteredAdd = 0;
				}
			}
	
			
			internal bool IsAsk
			{
				get;
				private set;
			}
			
			internal double Price
			{
				get;
				private set;
			}
			
			
			internal bool IsLook
			{
				get;
				private set;
			}
	
			internal void SetLook(bool value)
			{
				IsLook = value;
			}
			
	
			internal long Volume(bool filtered)
			{
				if (!filtered)
				{
					return volume;
				}
				else
				{
					return filteredVolume;
				}
			}
	
			internal bool HasFilteredVolume
			{
				get
				{
					return filteredVolume > 0;
				}
			}
	
			internal long LastVolumeChange
			{
				get;
				private set;
			}
			
			internal long LastVolumeChangeTicks
			{
				get;
				private set;
			}
	
			internal long LastHighVolumeChangeTicks
			{
				get;
				private set;
			}
	
			internal long CumVolumeChangeAtPrice
			{
				get;
				private set;
			}
			
			internal long MaxVolumeAtPrice
			{
				get;
				private set;
			}
			
			internal long MaxVolumeSinceLiftLower
			{
				get;
				private set;
			}
			
			internal long MaxVolumeAtPriceAllTime
			{
				get;
				private set;
			}
			
			internal long MaxVolumeChangeAllTime
			{
				get;
				private set;
			}
			
			
			internal void ResetMaxVolumes()
			{
				MaxVolumeSinceLiftLower = volume;
				MaxVolumeAtPrice = volume;
			}
			
			internal void ResetCumVolumeChangeAtPrice()
			{
				CumVolumeChangeAtPrice = 0;
				LastVolumeChange = 0;
			}
			
			internal void ResetLiftLower()
			{
				MaxVolumeSinceLiftLower = volume;
			}
	
			public override string ToString()
			{
				return "LiiPriceData[IsAsk =" + IsAsk + ", Price=" + Price + ", Volume=" + volume + "]";
			}
		}
	}
}
