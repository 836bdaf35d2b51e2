// Stand-in for the phone platform: System.Windows.Style, setters applied to an element when it is given the style.
using System.Windows.Markup;

namespace System.Windows
{
	/// <summary>
	/// Setting FrameworkElement.Style applies the setters of BasedOn first, then its own, each to a property that has no
	/// local value at that time: values set on the element before the style stay, values set after it win.
	/// </summary>
	[ContentProperty("Setters")]
	public sealed class Style : DependencyObject
	{
		private readonly SetterBaseCollection _setters = new SetterBaseCollection();

		public Style()
		{
		}

		public Style(Type targetType)
		{
			TargetType = targetType;
		}

		public Type TargetType { get; set; }

		public Style BasedOn { get; set; }

		public SetterBaseCollection Setters
		{
			get { return _setters; }
		}

		internal void ApplyTo(FrameworkElement element)
		{
			if (TargetType != null && !TargetType.IsInstanceOfType(element))
			{
				throw new InvalidOperationException("A style for " + TargetType.Name + " cannot be applied to " + element.GetType().Name + ".");
			}
			ApplySetters(element);
		}

		private void ApplySetters(FrameworkElement element)
		{
			BasedOn?.ApplySetters(element);
			foreach (SetterBase setterBase in _setters)
			{
				if (setterBase is Setter setter && setter.Property != null && element.ReadLocalValue(setter.Property) == DependencyProperty.UnsetValue)
				{
					element.SetValue(setter.Property, setter.GetValueFor(element));
				}
			}
		}
	}
}
