// Stand-in for the phone platform: System.Windows.Input.Cursor (only a name; nothing is shown).
namespace System.Windows.Input
{
	public sealed class Cursor
	{
		internal Cursor(string name)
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
