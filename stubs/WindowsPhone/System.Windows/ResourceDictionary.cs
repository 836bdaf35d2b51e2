// Stand-in for the phone platform: System.Windows.ResourceDictionary, keyed resources of an element or the application.
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows
{
	public class ResourceDictionary : DependencyObject
	{
		private readonly Dictionary<object, object> _items = new Dictionary<object, object>();
		private FrameworkElement _owner;

		/// <summary>
		/// True for the application's resources, which also answer the phone theme's keys (as on the phone, where the
		/// theme is merged into them).
		/// </summary>
		internal bool IncludesTheme { get; set; }

		/// <summary>
		/// The element whose Resources this is; storyboards in it resolve Storyboard.TargetName from there.
		/// </summary>
		internal FrameworkElement Owner
		{
			get { return _owner; }
			set
			{
				_owner = value;
				foreach (object item in _items.Values)
				{
					Adopt(item);
				}
			}
		}

		public object this[object key]
		{
			get
			{
				if (_items.TryGetValue(key, out object value))
				{
					return value;
				}
				return IncludesTheme && key is string name && PhoneThemeResources.TryGet(name, out object themeValue) ? themeValue : null;
			}
			set
			{
				_items[key] = value;
				Adopt(value);
			}
		}

		public void Add(object key, object value)
		{
			_items.Add(key, value);
			Adopt(value);
		}

		public bool Contains(object key)
		{
			return _items.ContainsKey(key) || (IncludesTheme && key is string name && PhoneThemeResources.TryGet(name, out _));
		}

		private void Adopt(object value)
		{
			if (_owner != null && value is Storyboard storyboard)
			{
				storyboard.Owner = _owner;
			}
		}
	}
}
