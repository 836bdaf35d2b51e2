// Stand-in for the phone platform: System.Windows.RoutedEvent, the key of an event that bubbles up the element tree.
namespace System.Windows
{
	public sealed class RoutedEvent
	{
		internal RoutedEvent(string name)
		{
			Name = name;
		}

		internal string Name { get; }

		public override string ToString()
		{
			return Name;
		}
	}
}
