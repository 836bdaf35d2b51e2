// Stand-in for the phone platform: System.Windows.Ink.StrokeCollection (no ink; app files import the namespace but use none of it).
using System.Collections.ObjectModel;

namespace System.Windows.Ink
{
	public sealed class StrokeCollection : Collection<object>
	{
	}
}
