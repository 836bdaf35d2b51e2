// Stand-in for the phone platform: System.Windows.MessageBox, MessageBoxButton and MessageBoxResult.
using System.Collections.Generic;

namespace System.Windows
{
	public enum MessageBoxButton
	{
		OK,
		OKCancel,
	}

	public enum MessageBoxResult
	{
		None,
		OK,
		Cancel,
	}

	/// <summary>
	/// There is no screen: Show prints the message, keeps it in <see cref="Shown"/> and answers OK at once.
	/// </summary>
	public static class MessageBox
	{
		private static readonly List<string> s_shown = new List<string>();

		/// <summary>
		/// Each message shown, as "caption: text" (the text alone when there is no caption).
		/// </summary>
		public static IReadOnlyList<string> Shown
		{
			get { return s_shown; }
		}

		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
		{
			string message = string.IsNullOrEmpty(caption) ? messageBoxText : caption + ": " + messageBoxText;
			s_shown.Add(message);
			Console.WriteLine("[MessageBox] " + message);
			return MessageBoxResult.OK;
		}
	}
}
