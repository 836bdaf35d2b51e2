// Stand-in for the phone platform: System.Windows.TemplatePartAttribute, naming a part a control's template should have.
namespace System.Windows
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class TemplatePartAttribute : Attribute
	{
		public string Name { get; set; }

		public Type Type { get; set; }
	}
}
