// Stand-in for the phone platform: one property of one object that a property path leads to (internal helper).
using System.Reflection;

namespace System.Windows
{
	internal sealed class PropertyPathTarget
	{
		private readonly object _target;
		private readonly DependencyProperty _property;
		private readonly PropertyInfo _clrProperty;

		internal PropertyPathTarget(object target, DependencyProperty property, PropertyInfo clrProperty)
		{
			_target = target;
			_property = property;
			_clrProperty = clrProperty;
		}

		internal object Target
		{
			get { return _target; }
		}

		internal object GetValue()
		{
			return _property != null ? ((DependencyObject)_target).GetValue(_property) : _clrProperty.GetValue(_target);
		}

		internal void SetValue(object value)
		{
			if (_property != null)
			{
				((DependencyObject)_target).SetValue(_property, value);
			}
			else
			{
				_clrProperty.SetValue(_target, value);
			}
		}

		/// <summary>
		/// The value to put back later: the local value (UnsetValue when there is none) or the CLR value.
		/// </summary>
		internal object ReadLocalValue()
		{
			return _property != null ? ((DependencyObject)_target).ReadLocalValue(_property) : _clrProperty.GetValue(_target);
		}

		internal void Restore(object localValue)
		{
			if (_property != null && localValue == DependencyProperty.UnsetValue)
			{
				((DependencyObject)_target).ClearValue(_property);
			}
			else
			{
				SetValue(localValue);
			}
		}

		internal bool IsSame(PropertyPathTarget other)
		{
			return ReferenceEquals(_target, other._target) && _property == other._property && _clrProperty == other._clrProperty;
		}
	}
}
