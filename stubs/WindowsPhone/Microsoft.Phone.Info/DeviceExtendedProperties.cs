// Stand-in for the phone platform: Microsoft.Phone.Info.DeviceExtendedProperties, the same plain values by name.
using System.Collections.Generic;

namespace Microsoft.Phone.Info
{
	public static class DeviceExtendedProperties
	{
		/// <summary>
		/// The value of that name ("DeviceTotalMemory", "ApplicationWorkingSetLimit", "ApplicationCurrentMemoryUsage",
		/// "ApplicationPeakMemoryUsage", "DeviceManufacturer", "DeviceName", "DeviceUniqueId", ...), null for another.
		/// </summary>
		public static object GetValue(string propertyName)
		{
			TryGetValue(propertyName, out object value);
			return value;
		}

		public static bool TryGetValue(string propertyName, out object propertyValue)
		{
			switch (propertyName)
			{
				case "DeviceManufacturer":
					propertyValue = DeviceStatus.DeviceManufacturer;
					return true;
				case "DeviceName":
					propertyValue = DeviceStatus.DeviceName;
					return true;
				case "DeviceFirmwareVersion":
					propertyValue = DeviceStatus.DeviceFirmwareVersion;
					return true;
				case "DeviceHardwareVersion":
					propertyValue = DeviceStatus.DeviceHardwareVersion;
					return true;
				case "DeviceTotalMemory":
					propertyValue = DeviceStatus.DeviceTotalMemory;
					return true;
				case "ApplicationWorkingSetLimit":
					propertyValue = DeviceStatus.ApplicationMemoryUsageLimit;
					return true;
				case "ApplicationCurrentMemoryUsage":
					propertyValue = DeviceStatus.ApplicationCurrentMemoryUsage;
					return true;
				case "ApplicationPeakMemoryUsage":
					propertyValue = DeviceStatus.ApplicationPeakMemoryUsage;
					return true;
				case "DeviceUniqueId":
					// DeviceUniqueId here is the same fixed 20-byte array on every call and every
					// run, whereas on a phone the 20 bytes identify the device.
					propertyValue = new byte[] { 0x50, 0x68, 0x6F, 0x6E, 0x65, 0x53, 0x74, 0x61, 0x6E, 0x64, 0x49, 0x6E, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01 };
					return true;
				default:
					propertyValue = null;
					return false;
			}
		}
	}
}
