// Stand-in for the phone platform: System.Windows.Setter, one property value of a style.
using System.Windows.Markup;

namespace System.Windows
{
	/// <summary>
	/// The value is converted to the property's type when it is text (XAML gives text when the property is not known
	/// yet); a template value is shared by every element the style is applied to.
	/// </summary>
	public sealed class Setter : SetterBase
	{
		public Setter()
		{
		}

		public Setter(DependencyProperty property, object value)
		{
			Property = property;
			Value = value;
		}

		public DependencyProperty Property { get; set; }

		public object Value { get; set; }

		internal object GetValueFor(FrameworkElement element)
		{
			object value = Value;
			if (value is string text && Property.PropertyType != typeof(string) && Property.PropertyType != typeof(object))
			{
				return XamlValues.Convert(text, Property.PropertyType, name => XamlTypes.FindPresentationType(name));
			}
			return value;
		}
	}
}
