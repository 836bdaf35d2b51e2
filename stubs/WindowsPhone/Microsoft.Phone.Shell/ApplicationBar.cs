// Stand-in for the phone platform: Microsoft.Phone.Shell.ApplicationBar; nothing is drawn, the buttons and menu items are kept.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Markup;

namespace Microsoft.Phone.Shell
{
	[ContentProperty("Buttons")]
	public class ApplicationBar : IApplicationBar
	{
		private readonly List<object> _buttons = new List<object>();
		private readonly List<object> _menuItems = new List<object>();

		public bool IsVisible { get; set; } = true;

		public bool IsMenuEnabled { get; set; } = true;

		public double Opacity { get; set; } = 1;

		public IList Buttons
		{
			get { return _buttons; }
		}

		public IList MenuItems
		{
			get { return _menuItems; }
		}
	}
}
