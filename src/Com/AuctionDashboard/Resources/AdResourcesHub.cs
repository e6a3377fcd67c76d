/*
 * Caches resource managers loaded from AuctionDashboardResources.dll in the platform's custom bin
 * directory, and maps tick types and linked chart ids to localized strings. Both getters probe
 * AdStaticDisposeOnTerminationFind with a wrapper that carries only a base name. They return the
 * cached manager while its wrapper is not disposed. Otherwise they hand a disposed wrapper back
 * with false, load the assembly, build a new manager and hand its wrapper over with true. Equality
 * and hashing of the wrapper use only BaseName, which is what lets a name-only probe stand for a
 * registered entry.
 */
using System;
using System.Resources;
using System.ComponentModel;
using System.Reflection;
using System.IO;

using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Data;

using Com.CalriNo.MarketData;

using Com.AuctionDashboard;

namespace Com.AuctionDashboard.Resources
{
	class AdResourcesHub
	{
		/// <summary>
		/// Shared by both getters so that the find, load and register sequence runs for one caller
		/// at a time and a base name is not loaded and registered twice.
		/// </summary>
		private static readonly object ThreadLock = new object();

		/// <summary>
		/// Pairs a resource manager with a base name that serves as its identity; ResourceManager
		/// stays null on probes built from a name alone.
		/// </summary>
		class DisposableResourceManager<T> : IDisposable where T: ResourceManager
		{
			internal String BaseName { get; private set; }

			/// <summary>
			/// Volatile so a getter on another thread sees the flag set by Dispose.
			/// </summary>
			private volatile bool disposed = false;
			internal bool IsDisposed { get { return disposed; } }

			internal T ResourceManager = null;

			/// <summary>
			/// Compare by BaseName only and read members of both operands directly, so neither
			/// operand may be null.
			/// </summary>
			public static bool operator == (DisposableResourceManager<T> a, DisposableResourceManager<T> b) { return a.BaseName == b.BaseName; }
			public static bool operator != (DisposableResourceManager<T> a, DisposableResourceManager<T> b) { return a.BaseName != b.BaseName; }

			/// <summary>
			/// Whatever T is, this returns a wrapper typed on ResourceManager with no manager
			/// attached.
			/// </summary>
			internal static DisposableResourceManager<ResourceManager> Create(String baseName)
			{
				return new DisposableResourceManager<ResourceManager>
				{
					BaseName = baseName
				};
			}

			internal static DisposableResourceManager<ResourceManager> Create(ResourceManager resourceManager)
			{
				return new DisposableResourceManager<ResourceManager>
				{
					BaseName = resourceManager.BaseName,
					ResourceManager = resourceManager
				};
			}

			/// <summary>
			/// The key is the component type's simple Name, not the manager's own base name, so one
			/// cached manager exists per type name.
			/// </summary>
			internal static DisposableResourceManager<AssemblyComponentResourceManager> Create(AssemblyComponentResourceManager assemblyComponentResourceManager, Type type)
			{
				return new DisposableResourceManager<AssemblyComponentResourceManager>
				{
					BaseName = type.Name,
					ResourceManager = assemblyComponentResourceManager
				};
			}

			private DisposableResourceManager() {}

			/// <summary>
			/// The flag is set before release, so a getter treats the entry as stale even if
			/// ReleaseAllResources throws; that exception is swallowed.
			/// </summary>
			public void Dispose()
			{
				disposed = true;

				if (ResourceManager != null)
				{
					try { ResourceManager.ReleaseAllResources(); }
					catch (Exception) {}
				}

			}

			public override int GetHashCode() { return BaseName.GetHashCode(); }
			/// <summary>
			/// True only for a wrapper of the same T with an equal BaseName, matching GetHashCode
			/// above.
			/// </summary>
			public override bool Equals(object obj) { return obj is DisposableResourceManager<T> && this.BaseName.Equals(((DisposableResourceManager<T>)obj).BaseName); }
			public override string ToString() { return "DisposableResourceManager[" + BaseName + "]"; }
		}

		/// <summary>
		/// ComponentResourceManager(type) points MainAssembly at the type's own assembly; replacing
		/// it afterwards makes lookups read the loaded resource assembly instead.
		/// </summary>
		class AssemblyComponentResourceManager : ComponentResourceManager
		{
			internal AssemblyComponentResourceManager(Type type, Assembly assembly) : base(type) { this.MainAssembly = assembly; }
		}

		/// <summary>
		/// Returns the shared manager for base name Com.AuctionDashboard.Resources.AdResources,
		/// creating and registering it on first use or after disposal.
		/// </summary>
		internal static ResourceManager GetAdResources()
		{
			IDisposable dispRm;
			lock (ThreadLock)
			{
				dispRm = NinjaTrader.Indicator.AuctionDashboard.AdStaticDisposeOnTerminationFind
						(DisposableResourceManager<ResourceManager>.Create("Com.AuctionDashboard.Resources.AdResources"));
				// A found entry that is disposed is handed back with false and then rebuilt below.
				if (dispRm != null && dispRm is DisposableResourceManager<ResourceManager>)
				{
					if (!((DisposableResourceManager<ResourceManager>)dispRm).IsDisposed)
						return ((DisposableResourceManager<ResourceManager>)dispRm).ResourceManager;
					
					NinjaTrader.Indicator.AuctionDashboard.AdStaticDisposeOnTermination(dispRm, false);
				}

				String resourcePath;
				Assembly assembly;
				
				resourcePath = Path.Combine(AdPlatformHub.NtBinCustomDir, "AuctionDashboardResources.dll");
				assembly = Assembly.LoadFrom(resourcePath);

				// The base name must equal the probe's name above, or later calls would miss this
				// entry and load again.
				ResourceManager resourceMgr = new ResourceManager("Com.AuctionDashboard.Resources.AdResources", assembly);
				NinjaTrader.Indicator.AuctionDashboard.AdStaticDisposeOnTermination(DisposableResourceManager<ResourceManager>.Create(resourceMgr), true);

				return resourceMgr;
			}
		}
		
		
		/// <summary>
		/// Same lookup and rebuild as GetAdResources, but keyed by type.Name and producing a
		/// component manager whose resources come from the loaded assembly.
		/// </summary>
		internal static ComponentResourceManager GetComponentResourceManager(Type type)
		{
			IDisposable dispRm;
			lock (ThreadLock)
			{
				dispRm = NinjaTrader.Indicator.AuctionDashboard.AdStaticDisposeOnTerminationFind
						(DisposableResourceManager<AssemblyComponentResourceManager>.Create(type.Name));
				if (dispRm != null && dispRm is DisposableResourceManager<AssemblyComponentResourceManager>)
				{
					if (!((DisposableResourceManager<AssemblyComponentResourceManager>)dispRm).IsDisposed)
						return ((DisposableResourceManager<AssemblyComponentResourceManager>)dispRm).ResourceManager;
					
					NinjaTrader.Indicator.AuctionDashboard.AdStaticDisposeOnTermination(dispRm, false);
				}

				String resourcePath;
				Assembly assembly;
				
				resourcePath = Path.Combine(AdPlatformHub.NtBinCustomDir, "AuctionDashboardResources.dll");
				assembly = Assembly.LoadFrom(resourcePath);
				
				AssemblyComponentResourceManager acrm = new AssemblyComponentResourceManager(type, assembly);
				NinjaTrader.Indicator.AuctionDashboard.AdStaticDisposeOnTermination(
					DisposableResourceManager<AssemblyComponentResourceManager>.Create(acrm, type), true);

				return acrm;
			}
		}

		
		/// <summary>
		/// Up, Down, None and Total map to buy, sell, neutral and total texts; any other value
		/// gives an empty string.
		/// </summary>
		internal static string GetBuySellString(TickType tickType)
		{
			if (tickType == TickType.Up)	return AdResources.TickTypeBuySellFormatter_Buy;
			if (tickType == TickType.Down)	return AdResources.TickTypeBuySellFormatter_Sell;
			if (tickType == TickType.None)	return AdResources.TickTypeBuySellFormatter_Neutral;
			if (tickType == TickType.Total)	return AdResources.TickTypeBuySellFormatter_Total;

			return "";
		}


		/// <summary>
		/// Unlinked and One to Seven map to texts; any other id gives an empty string.
		/// </summary>
		internal static string GetLinkedChartIdString(LinkedChartId linkedChartId)
		{
			if (linkedChartId == LinkedChartId.Unlinked)	return AdResources.ChartLink_Unlinked_Text;
			if (linkedChartId == LinkedChartId.One)		return AdResources.Ordinal_One;
			if (linkedChartId == LinkedChartId.Two)		return AdResources.Ordinal_Two;
			if (linkedChartId == LinkedChartId.Three)	return AdResources.Ordinal_Three;
			if (linkedChartId == LinkedChartId.Four)	return AdResources.Ordinal_Four;
			if (linkedChartId == LinkedChartId.Five)	return AdResources.Ordinal_Five;
			if (linkedChartId == LinkedChartId.Six)		return AdResources.Ordinal_Six;
			if (linkedChartId == LinkedChartId.Seven)	return AdResources.Ordinal_Seven;
			

			return "";
		}
	}
}
