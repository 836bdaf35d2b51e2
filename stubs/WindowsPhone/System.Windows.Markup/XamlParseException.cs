// Stand-in for the phone platform: System.Windows.Markup.XamlParseException, naming the file, line and element at fault.
namespace System.Windows.Markup
{
	public class XamlParseException : Exception
	{
		public XamlParseException(string message)
			: base(message)
		{
		}

		public XamlParseException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public int LineNumber { get; internal set; }

		public int LinePosition { get; internal set; }
	}
}
