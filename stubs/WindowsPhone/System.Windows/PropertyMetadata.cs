// Stand-in for the phone platform: System.Windows.PropertyMetadata (default value and changed callback).
namespace System.Windows
{
	public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

	public class PropertyMetadata
	{
		public PropertyMetadata(object defaultValue)
			: this(defaultValue, null)
		{
		}

		public PropertyMetadata(PropertyChangedCallback propertyChangedCallback)
			: this(DependencyProperty.UnsetValue, propertyChangedCallback)
		{
		}

		public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
		{
			DefaultValue = defaultValue;
			PropertyChangedCallback = propertyChangedCallback;
		}

		public object DefaultValue { get; }

		public PropertyChangedCallback PropertyChangedCallback { get; }
	}
}
