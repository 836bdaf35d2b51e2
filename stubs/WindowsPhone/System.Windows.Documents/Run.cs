// Stand-in for the phone platform: System.Windows.Documents.Run, a piece of text (app files import the namespace but use none of it).
namespace System.Windows.Documents
{
	public sealed class Run : DependencyObject
	{
		public string Text { get; set; }
	}
}
