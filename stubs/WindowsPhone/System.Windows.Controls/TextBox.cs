// Stand-in for the phone platform: System.Windows.Controls.TextBox, text with a selection, typed through PhoneInput.Type.
using System.Windows.Input;

namespace System.Windows.Controls
{
	/// <summary>
	/// A press and release on the box gives it the focus (GotFocus). PhoneInput.Type puts text in the focused box in place
	/// of the selection, as the phone's keyboard would. Every change of Text raises TextChanged.
	/// </summary>
	public class TextBox : Control
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata(string.Empty, OnTextChanged));
		public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBox), new PropertyMetadata(TextWrapping.NoWrap));

		private bool _isPressed;
		private int _selectionStart;
		private int _selectionLength;

		public event TextChangedEventHandler TextChanged;

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value ?? string.Empty); }
		}

		public TextWrapping TextWrapping
		{
			get { return (TextWrapping)GetValue(TextWrappingProperty); }
			set { SetValue(TextWrappingProperty, value); }
		}

		public void SelectAll()
		{
			_selectionStart = 0;
			_selectionLength = Text.Length;
		}

		/// <summary>
		/// Replaces the selection with typed text; the caret ends after it.
		/// </summary>
		internal void TypeText(string typed)
		{
			string text = Text;
			string before = text.Substring(0, _selectionStart);
			string after = text.Substring(_selectionStart + _selectionLength);
			Text = before + typed + after;
			_selectionStart = before.Length + typed.Length;
			_selectionLength = 0;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (IsEnabled)
			{
				e.Handled = true;
				_isPressed = true;
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			if (!_isPressed)
			{
				return;
			}
			_isPressed = false;
			e.Handled = true;
			Focus();
		}

		private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextBox textBox = (TextBox)d;
			int length = ((string)e.NewValue ?? string.Empty).Length;
			textBox._selectionStart = Math.Min(textBox._selectionStart, length);
			textBox._selectionLength = Math.Min(textBox._selectionLength, length - textBox._selectionStart);
			textBox.TextChanged?.Invoke(textBox, new TextChangedEventArgs { OriginalSource = textBox });
		}
	}
}
