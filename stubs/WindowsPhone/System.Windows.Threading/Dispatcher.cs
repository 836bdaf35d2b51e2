// Stand-in for the phone platform: System.Windows.Threading.Dispatcher, one queue for the whole program run by Pump.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Media;

namespace System.Windows.Threading
{
	public sealed class Dispatcher
	{
		// Calls queued while a round runs wait for the next round; a call that keeps queueing itself stops after this many rounds a pump.
		private const int MaxRoundsPerRun = 100;

		private static readonly Dispatcher s_current = new Dispatcher();

		private readonly object _lock = new object();
		private readonly Queue<Action> _queue = new Queue<Action>();
		private readonly List<DispatcherTimer> _timers = new List<DispatcherTimer>();
		private Thread _thread;
		private TimeSpan _now;

		private Dispatcher()
		{
			_thread = Thread.CurrentThread;
		}

		internal static Dispatcher Current
		{
			get { return s_current; }
		}

		/// <summary>
		/// The virtual clock: the sum of the times given to <see cref="Pump"/>.
		/// </summary>
		internal TimeSpan Now
		{
			get { return _now; }
		}

		public bool CheckAccess()
		{
			return Thread.CurrentThread == _thread;
		}

		public void BeginInvoke(Action a)
		{
			if (a == null)
			{
				throw new ArgumentNullException(nameof(a));
			}
			lock (_lock)
			{
				_queue.Enqueue(a);
			}
		}

		public void BeginInvoke(Delegate d, params object[] args)
		{
			if (d == null)
			{
				throw new ArgumentNullException(nameof(d));
			}
			BeginInvoke(() => InvokeDelegate(d, args));
		}

		/// <summary>
		/// Advances the virtual clock by <paramref name="elapsed"/>, runs the queued calls, fires the timers that are due
		/// and raises <see cref="CompositionTarget.Rendering"/> once. The calling thread becomes the UI thread.
		/// </summary>
		public static void Pump(TimeSpan elapsed)
		{
			Dispatcher dispatcher = s_current;
			dispatcher.ClaimCurrentThread();
			if (elapsed > TimeSpan.Zero)
			{
				dispatcher._now += elapsed;
			}
			dispatcher.RunQueue();
			dispatcher.FireTimers();
			dispatcher.RunQueue();
			Run(CompositionTarget.RaiseRendering);
			dispatcher.RunQueue();
		}

		internal void ClaimCurrentThread()
		{
			_thread = Thread.CurrentThread;
		}

		internal void AddTimer(DispatcherTimer timer)
		{
			if (!_timers.Contains(timer))
			{
				_timers.Add(timer);
			}
		}

		internal void RemoveTimer(DispatcherTimer timer)
		{
			_timers.Remove(timer);
		}

		/// <summary>
		/// Runs a call from the pump; an exception goes to Application.UnhandledException and on out of Pump unless handled.
		/// </summary>
		private static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception ex)
			{
				Application application = Application.Current;
				if (application == null || !application.RaiseUnhandledException(ex))
				{
					throw;
				}
			}
		}

		private static void InvokeDelegate(Delegate d, object[] args)
		{
			try
			{
				d.DynamicInvoke(args);
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
		}

		private void RunQueue()
		{
			for (int round = 0; round < MaxRoundsPerRun; round++)
			{
				int count;
				lock (_lock)
				{
					count = _queue.Count;
				}
				if (count == 0)
				{
					return;
				}
				for (int i = 0; i < count; i++)
				{
					Action action;
					lock (_lock)
					{
						action = _queue.Dequeue();
					}
					Run(action);
				}
			}
		}

		private void FireTimers()
		{
			foreach (DispatcherTimer timer in _timers.ToArray())
			{
				if (timer.IsEnabled && timer.DueTime <= _now)
				{
					timer.DueTime = _now + timer.Interval;
					Run(timer.RaiseTick);
				}
			}
		}
	}
}
