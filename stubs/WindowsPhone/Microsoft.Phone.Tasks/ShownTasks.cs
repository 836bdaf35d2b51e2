// Stand-in for the phone platform: the record of the phone screens (tasks) the app has opened, for the host and the tests.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Tasks
{
	/// <summary>
	/// Every task's Show (launchers and choosers) adds the task instance here and prints what the phone would show.
	/// </summary>
	public static class ShownTasks
	{
		private static readonly List<object> s_tasks = new List<object>();
		private static readonly List<string> s_descriptions = new List<string>();

		/// <summary>
		/// The tasks shown, oldest first (EmailComposeTask, WebBrowserTask, PhotoChooserTask, ...).
		/// </summary>
		public static IReadOnlyList<object> Tasks
		{
			get
			{
				lock (s_tasks)
				{
					return s_tasks.ToArray();
				}
			}
		}

		/// <summary>
		/// One line per task shown, as printed.
		/// </summary>
		public static IReadOnlyList<string> Descriptions
		{
			get
			{
				lock (s_tasks)
				{
					return s_descriptions.ToArray();
				}
			}
		}

		public static void Clear()
		{
			lock (s_tasks)
			{
				s_tasks.Clear();
				s_descriptions.Clear();
			}
		}

		internal static void Add(object task, string description)
		{
			lock (s_tasks)
			{
				s_tasks.Add(task);
				s_descriptions.Add(description);
			}
			Console.WriteLine("[phone] " + description);
		}
	}
}
