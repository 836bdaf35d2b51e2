// Stand-in for the phone platform: System.Windows.FrameworkTemplate, XAML kept to be built anew for each use.
using System.Collections.Generic;

namespace System.Windows
{
	public abstract class FrameworkTemplate : DependencyObject
	{
		/// <summary>
		/// Set by the XAML loader: builds the template's content for a templated parent, filling the names given.
		/// </summary>
		internal Func<DependencyObject, Dictionary<string, object>, object> Content { get; set; }

		internal object LoadContent(DependencyObject templatedParent, Dictionary<string, object> names)
		{
			return Content?.Invoke(templatedParent, names);
		}
	}
}
