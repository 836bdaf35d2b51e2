// Stand-in for the phone platform: Microsoft.Phone.Shell.PhoneApplicationService, the app's lifetime events and state.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
	/// <summary>
	/// Created by the app (App.xaml's lifetime objects); the newest instance is Current. PhoneLifetime raises its events.
	/// </summary>
	public class PhoneApplicationService
	{
		private readonly Dictionary<string, object> _state = new Dictionary<string, object>();

		public PhoneApplicationService()
		{
			Current = this;
			PhoneLifetime.OnServiceCreated();
		}

		public static PhoneApplicationService Current { get; private set; }

		public event EventHandler<LaunchingEventArgs> Launching;

		public event EventHandler<ActivatedEventArgs> Activated;

		public event EventHandler<DeactivatedEventArgs> Deactivated;

		public event EventHandler<ClosingEventArgs> Closing;

		/// <summary>
		/// Kept in memory for as long as the program runs.
		/// </summary>
		public IDictionary<string, object> State
		{
			get { return _state; }
		}

		/// <summary>
		/// Disabled lets the app run under the lock screen; the stand-in never locks, so the value is only kept.
		/// </summary>
		public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }

		/// <summary>
		/// Disabled keeps the screen from locking; the stand-in never locks, so the value is only kept.
		/// </summary>
		public IdleDetectionMode UserIdleDetectionMode { get; set; }

		internal void RaiseLaunching()
		{
			Launching?.Invoke(this, new LaunchingEventArgs());
		}

		internal void RaiseActivated(bool isApplicationInstancePreserved)
		{
			Activated?.Invoke(this, new ActivatedEventArgs(isApplicationInstancePreserved));
		}

		internal void RaiseDeactivated()
		{
			Deactivated?.Invoke(this, new DeactivatedEventArgs());
		}

		internal void RaiseClosing()
		{
			Closing?.Invoke(this, new ClosingEventArgs());
		}
	}
}
