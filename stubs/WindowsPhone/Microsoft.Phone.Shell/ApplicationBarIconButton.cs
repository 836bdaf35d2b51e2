// Stand-in for the phone platform: Microsoft.Phone.Shell.ApplicationBarIconButton, a button of the application bar.
using System;

namespace Microsoft.Phone.Shell
{
	/// <summary>
	/// Not an element of the page: the tests press it through the internal <see cref="RaiseClick"/>.
	/// </summary>
	public class ApplicationBarIconButton
	{
		public ApplicationBarIconButton()
		{
		}

		public ApplicationBarIconButton(Uri iconUri)
		{
			IconUri = iconUri;
		}

		public event EventHandler Click;

		public Uri IconUri { get; set; }

		public string Text { get; set; }

		public bool IsEnabled { get; set; } = true;

		/// <summary>
		/// A tap on the button: Click, when enabled.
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
