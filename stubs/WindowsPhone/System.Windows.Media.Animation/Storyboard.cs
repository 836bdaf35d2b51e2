// Stand-in for the phone platform: System.Windows.Media.Animation.Storyboard; Begin applies the end values at once.
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Threading;

namespace System.Windows.Media.Animation
{
	/// <summary>
	/// Begin sets each child animation's end value on its target and raises Completed through the dispatcher (never for
	/// a storyboard repeating forever). Stop puts back the values from before the first Begin. SkipToFill sets the end
	/// values again.
	/// </summary>
	[ContentProperty("Children")]
	public sealed class Storyboard : Timeline
	{
		public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), new PropertyMetadata(null));
		public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), new PropertyMetadata(null));
		private static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached("Target", typeof(DependencyObject), typeof(Storyboard), new PropertyMetadata(null));

		private readonly List<SavedValue> _savedValues = new List<SavedValue>();
		private TimelineCollection _children = new TimelineCollection();
		private bool _isActive;
		private int _generation;

		public TimelineCollection Children
		{
			get { return _children; }
			set { _children = value ?? new TimelineCollection(); }
		}

		/// <summary>
		/// The element TargetName is looked up from: the owner of the Resources holding the storyboard, or the root of
		/// the XAML that declared it.
		/// </summary>
		internal FrameworkElement Owner { get; set; }

		public static void SetTarget(Timeline timeline, DependencyObject target)
		{
			timeline.SetValue(TargetProperty, target);
		}

		public static string GetTargetName(Timeline element)
		{
			return (string)element.GetValue(TargetNameProperty);
		}

		public static void SetTargetName(Timeline element, string name)
		{
			element.SetValue(TargetNameProperty, name);
		}

		public static PropertyPath GetTargetProperty(Timeline element)
		{
			return (PropertyPath)element.GetValue(TargetPropertyProperty);
		}

		public static void SetTargetProperty(Timeline element, PropertyPath path)
		{
			element.SetValue(TargetPropertyProperty, path);
		}

		public void Begin()
		{
			_isActive = true;
			_generation++;
			bool forever = RepeatBehavior.IsForever;
			foreach (Timeline child in _children)
			{
				PropertyPathTarget target = ResolveTarget(child);
				if (!_savedValues.Exists(s => s.Target.IsSame(target)))
				{
					_savedValues.Add(new SavedValue(target, target.ReadLocalValue()));
				}
				object finalValue = child.GetFinalValue(target.GetValue());
				if (finalValue != DependencyProperty.UnsetValue)
				{
					target.SetValue(finalValue);
				}
				forever |= child.RepeatBehavior.IsForever;
			}
			if (!forever)
			{
				int generation = _generation;
				Dispatcher.Current.BeginInvoke(() => Complete(generation));
			}
		}

		/// <summary>
		/// Jumps to the end: the end values are there already since Begin, so they are only set again; a pending Completed
		/// still comes through the dispatcher.
		/// </summary>
		public void SkipToFill()
		{
			if (!_isActive)
			{
				return;
			}
			foreach (Timeline child in _children)
			{
				PropertyPathTarget target = ResolveTarget(child);
				object finalValue = child.GetFinalValue(target.GetValue());
				if (finalValue != DependencyProperty.UnsetValue)
				{
					target.SetValue(finalValue);
				}
			}
		}

		public void Stop()
		{
			if (!_isActive)
			{
				return;
			}
			_isActive = false;
			_generation++;
			for (int i = _savedValues.Count - 1; i >= 0; i--)
			{
				_savedValues[i].Target.Restore(_savedValues[i].LocalValue);
			}
			_savedValues.Clear();
		}

		private void Complete(int generation)
		{
			if (!_isActive || generation != _generation)
			{
				return;
			}
			foreach (Timeline child in new List<Timeline>(_children))
			{
				child.RaiseCompleted();
			}
			RaiseCompleted();
		}

		private PropertyPathTarget ResolveTarget(Timeline child)
		{
			DependencyObject target = (DependencyObject)child.GetValue(TargetProperty);
			if (target == null)
			{
				string name = GetTargetName(child) ?? GetTargetName(this);
				if (name != null)
				{
					target = Owner?.FindName(name) as DependencyObject;
					if (target == null)
					{
						throw new InvalidOperationException("Storyboard target '" + name + "' was not found.");
					}
				}
				else
				{
					target = (DependencyObject)GetValue(TargetProperty);
				}
			}
			if (target == null)
			{
				throw new InvalidOperationException("A storyboard animation has no target.");
			}
			PropertyPath path = GetTargetProperty(child) ?? GetTargetProperty(this);
			if (path == null)
			{
				throw new InvalidOperationException("A storyboard animation has no target property.");
			}
			return path.Resolve(target);
		}

		private sealed class SavedValue
		{
			public SavedValue(PropertyPathTarget target, object localValue)
			{
				Target = target;
				LocalValue = localValue;
			}

			public PropertyPathTarget Target { get; }

			public object LocalValue { get; }
		}
	}
}
