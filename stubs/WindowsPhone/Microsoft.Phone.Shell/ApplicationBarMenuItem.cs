// Stand-in for the phone platform: Microsoft.Phone.Shell.ApplicationBarMenuItem, an item of the application bar's menu.
using System;

namespace Microsoft.Phone.Shell
{
	/// <summary>
	/// Not an element of the page: the tests press it through the internal <see cref="RaiseClick"/>.
	/// </summary>
	public class ApplicationBarMenuItem
	{
		public ApplicationBarMenuItem()
		{
		}

		public ApplicationBarMenuItem(string text)
		{
			Text = text;
		}

		public event EventHandler Click;

		public string Text { get; set; }

		public bool IsEnabled { get; set; } = true;

		/// <summary>
		/// A tap on the item: Click, when enabled.
		/// </summary>
		internal void RaiseClick()
		{
			if (IsEnabled)
			{
				Click?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
