// Stand-in for the phone platform: System.Windows.Threading.DispatcherTimer, ticking on the dispatcher's virtual clock.
namespace System.Windows.Threading
{
	public class DispatcherTimer
	{
		private TimeSpan _interval;

		public event EventHandler Tick;

		public TimeSpan Interval
		{
			get { return _interval; }
			set
			{
				if (value < TimeSpan.Zero)
				{
					throw new ArgumentOutOfRangeException(nameof(value));
				}
				_interval = value;
				if (IsEnabled)
				{
					DueTime = Dispatcher.Current.Now + _interval;
				}
			}
		}

		public bool IsEnabled { get; private set; }

		/// <summary>
		/// Only Dispatcher.Pump fires the timer, once Now reaches this, unlike the phone's timer,
		/// which runs on real time.
		/// </summary>
		internal TimeSpan DueTime { get; set; }

		public void Start()
		{
			DueTime = Dispatcher.Current.Now + _interval;
			IsEnabled = true;
			Dispatcher.Current.AddTimer(this);
		}

		public void Stop()
		{
			IsEnabled = false;
			Dispatcher.Current.RemoveTimer(this);
		}

		internal void RaiseTick()
		{
			Tick?.Invoke(this, EventArgs.Empty);
		}
	}
}
