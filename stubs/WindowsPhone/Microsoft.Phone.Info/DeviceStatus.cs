// Stand-in for the phone platform: Microsoft.Phone.Info.DeviceStatus, plain values for a phone with 1 GB of memory.
using System;

namespace Microsoft.Phone.Info
{
	public static class DeviceStatus
	{
		private static long s_peak;

		public static string DeviceManufacturer
		{
			get { return "Stand-in"; }
		}

		public static string DeviceName
		{
			get { return "PhoneStandIn"; }
		}

		public static string DeviceFirmwareVersion
		{
			get { return "1.0.0.0"; }
		}

		public static string DeviceHardwareVersion
		{
			get { return "1.0.0.0"; }
		}

		public static long DeviceTotalMemory
		{
			get { return 1024L * 1024 * 1024; }
		}

		/// <summary>
		/// The memory an app may use on such a phone (300 MB).
		/// </summary>
		public static long ApplicationMemoryUsageLimit
		{
			get { return 300L * 1024 * 1024; }
		}

		/// <summary>
		/// The managed memory in use.
		/// </summary>
		public static long ApplicationCurrentMemoryUsage
		{
			get
			{
				long current = GC.GetTotalMemory(false);
				if (current > s_peak)
				{
					s_peak = current;
				}
				return current;
			}
		}

		/// <summary>
		/// The most of ApplicationCurrentMemoryUsage seen so far.
		/// </summary>
		public static long ApplicationPeakMemoryUsage
		{
			get { return Math.Max(s_peak, ApplicationCurrentMemoryUsage); }
		}
	}
}
