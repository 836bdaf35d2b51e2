// Stand-in for the phone platform: Microsoft.Phone.Tasks.ChooserBase, a task that answers through Completed.
using System;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Phone.Tasks
{
	/// <summary>
	/// Show records the task (ShownTasks) and queues the answer on the dispatcher, so Completed comes from the next
	/// pump, as after the phone's own screen closes. Only one chooser is open at a time: Show throws
	/// InvalidOperationException while another has not answered yet.
	/// </summary>
	public abstract class ChooserBase<TTaskEventArgs> where TTaskEventArgs : TaskEventArgs
	{
		private static bool s_isOpen;

		public event EventHandler<TTaskEventArgs> Completed;

		public virtual void Show()
		{
			if (s_isOpen)
			{
				throw new InvalidOperationException("Not allowed while another chooser is open.");
			}
			s_isOpen = true;
			ShownTasks.Add(this, Describe());
			Deployment.Current.Dispatcher.BeginInvoke(() =>
			{
				s_isOpen = false;
				Completed?.Invoke(this, Answer());
			});
		}

		internal abstract string Describe();

		internal abstract TTaskEventArgs Answer();
	}
}
