// Stand-in for the phone platform: Microsoft.Phone.Tasks.TaskEventArgs, how a chooser ended.
using System;

namespace Microsoft.Phone.Tasks
{
	public class TaskEventArgs : EventArgs
	{
		public TaskEventArgs()
		{
		}

		public TaskEventArgs(TaskResult taskResult)
		{
			TaskResult = taskResult;
		}

		public TaskResult TaskResult { get; set; }

		public Exception Error { get; set; }
	}
}
