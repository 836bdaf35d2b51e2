// Stand-in for the phone platform: System.Windows.Media.FontFamily, a font name (no font is loaded).
namespace System.Windows.Media
{
	public class FontFamily
	{
		public FontFamily(string familyName)
		{
			Source = familyName;
		}

		public string Source { get; }

		public override bool Equals(object o)
		{
			return o is FontFamily other && string.Equals(Source, other.Source, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			return Source == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Source);
		}

		public override string ToString()
		{
			return Source;
		}
	}
}
