// Stand-in for the phone platform: System.Windows.DependencyObject, a per-object store of property values.
using System.Collections.Generic;
using System.Windows.Threading;

namespace System.Windows
{
	public class DependencyObject
	{
		private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

		public Dispatcher Dispatcher
		{
			get { return Dispatcher.Current; }
		}

		public bool CheckAccess()
		{
			return Dispatcher.CheckAccess();
		}

		public object GetValue(DependencyProperty dp)
		{
			if (dp == null)
			{
				throw new ArgumentNullException(nameof(dp));
			}
			return _values.TryGetValue(dp, out object value) ? value : dp.DefaultValue;
		}

		/// <summary>
		/// SetValue checks neither the value's type nor the calling thread, unlike the platform,
		/// which throws for a value of the wrong type or for a call made off the UI thread.
		/// </summary>
		public void SetValue(DependencyProperty dp, object value)
		{
			if (dp == null)
			{
				throw new ArgumentNullException(nameof(dp));
			}
			if (value == DependencyProperty.UnsetValue)
			{
				ClearValue(dp);
				return;
			}
			object oldValue = GetValue(dp);
			_values[dp] = value;
			Changed(dp, oldValue, value);
		}

		public void ClearValue(DependencyProperty dp)
		{
			if (dp == null)
			{
				throw new ArgumentNullException(nameof(dp));
			}
			object oldValue = GetValue(dp);
			if (_values.Remove(dp))
			{
				Changed(dp, oldValue, dp.DefaultValue);
			}
		}

		public object ReadLocalValue(DependencyProperty dp)
		{
			if (dp == null)
			{
				throw new ArgumentNullException(nameof(dp));
			}
			return _values.TryGetValue(dp, out object value) ? value : DependencyProperty.UnsetValue;
		}

		private void Changed(DependencyProperty dp, object oldValue, object newValue)
		{
			if (Equals(oldValue, newValue))
			{
				return;
			}
			PropertyChangedCallback callback = dp.Metadata?.PropertyChangedCallback;
			if (callback != null)
			{
				callback(this, new DependencyPropertyChangedEventArgs(dp, oldValue, newValue));
			}
		}
	}
}
