// Stand-in for the phone platform: the EventArgs of PhoneApplicationService's Launching, Activated, Deactivated and Closing.
using System;

namespace Microsoft.Phone.Shell
{
	public sealed class LaunchingEventArgs : EventArgs
	{
	}

	public sealed class ActivatedEventArgs : EventArgs
	{
		public ActivatedEventArgs(bool isApplicationInstancePreserved)
		{
			IsApplicationInstancePreserved = isApplicationInstancePreserved;
		}

		/// <summary>
		/// True when the app comes back with its objects still in memory (fast app switching), false after tombstoning.
		/// </summary>
		public bool IsApplicationInstancePreserved { get; }
	}

	public sealed class DeactivatedEventArgs : EventArgs
	{
	}

	public sealed class ClosingEventArgs : EventArgs
	{
	}
}
