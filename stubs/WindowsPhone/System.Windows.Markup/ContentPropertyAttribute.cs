// Stand-in for the phone platform: System.Windows.Markup.ContentPropertyAttribute, the property XAML content goes to.
namespace System.Windows.Markup
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class ContentPropertyAttribute : Attribute
	{
		public ContentPropertyAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}
