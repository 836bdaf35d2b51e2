// Stand-in for the phone platform: System.Windows.Controls.TextBlock (text kept, never drawn).
using System.Windows.Markup;

namespace System.Windows.Controls
{
	[ContentProperty("Text")]
	public sealed class TextBlock : FrameworkElement
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(string.Empty));

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
	}
}
