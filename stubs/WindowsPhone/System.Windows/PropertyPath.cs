// Stand-in for the phone platform: System.Windows.PropertyPath, e.g. "(UIElement.RenderTransform).(TranslateTransform.X)".
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows
{
	public sealed class PropertyPath
	{
		private readonly DependencyProperty _property;

		/// <summary>
		/// Takes only the path text: the platform's PropertyPath(string, params object[]) also
		/// takes path parameters for numbered placeholders, which this stub has no way to accept.
		/// </summary>
		public PropertyPath(string path)
		{
			Path = path ?? throw new ArgumentNullException(nameof(path));
		}

		/// <summary>
		/// A path of one dependency property (or, given text, the path the text spells).
		/// </summary>
		public PropertyPath(object parameter)
		{
			if (parameter is DependencyProperty property)
			{
				_property = property;
				Path = "(" + property.OwnerType.Name + "." + property.Name + ")";
			}
			else
			{
				Path = parameter as string ?? throw new ArgumentException("A property path is a DependencyProperty or text.", nameof(parameter));
			}
		}

		public string Path { get; }

		public override string ToString()
		{
			return Path;
		}

		/// <summary>
		/// Follows the path from <paramref name="root"/> to the object owning the last property. Steps are "Name" or
		/// "(Owner.Name)", optionally followed by "[index]", separated by dots.
		/// </summary>
		internal PropertyPathTarget Resolve(object root)
		{
			if (_property != null)
			{
				if (!(root is DependencyObject target))
				{
					throw new InvalidOperationException("Property path '" + Path + "' needs a DependencyObject target.");
				}
				return new PropertyPathTarget(target, _property, null);
			}
			object current = root;
			List<Step> steps = Parse();
			for (int i = 0; i < steps.Count; i++)
			{
				Step step = steps[i];
				if (current == null)
				{
					throw new InvalidOperationException("Property path '" + Path + "' reaches null before '" + step.Name + "'.");
				}
				PropertyPathTarget target = FindProperty(current, step);
				if (i == steps.Count - 1 && step.Index < 0)
				{
					return target;
				}
				current = target.GetValue();
				if (step.Index >= 0)
				{
					if (!(current is IList list))
					{
						throw new InvalidOperationException("Property path '" + Path + "': '" + step.Name + "' is not a list.");
					}
					current = list[step.Index];
				}
			}
			throw new InvalidOperationException("Property path '" + Path + "' must end in a property.");
		}

		private PropertyPathTarget FindProperty(object obj, Step step)
		{
			Type ownerType = null;
			if (step.Owner != null)
			{
				for (Type t = obj.GetType(); t != null && ownerType == null; t = t.BaseType)
				{
					if (t.Name == step.Owner)
					{
						ownerType = t;
					}
				}
				ownerType = ownerType ?? XamlTypes.FindPresentationType(step.Owner);
			}
			DependencyProperty dp = DependencyProperty.Find(ownerType ?? obj.GetType(), step.Name);
			if (dp != null && obj is DependencyObject dependencyObject)
			{
				return new PropertyPathTarget(dependencyObject, dp, null);
			}
			PropertyInfo property = obj.GetType().GetProperty(step.Name, BindingFlags.Public | BindingFlags.Instance);
			if (property == null)
			{
				throw new InvalidOperationException("Property path '" + Path + "': " + obj.GetType().Name + " has no property '" + step.Name + "'.");
			}
			return new PropertyPathTarget(obj, null, property);
		}

		private List<Step> Parse()
		{
			List<Step> steps = new List<Step>();
			int i = 0;
			string text = Path.Trim();
			while (i < text.Length)
			{
				string owner = null;
				string name;
				if (text[i] == '(')
				{
					int close = text.IndexOf(')', i);
					if (close < 0)
					{
						throw new InvalidOperationException("Property path '" + Path + "' has an unclosed '('.");
					}
					string inner = text.Substring(i + 1, close - i - 1).Trim();
					int dot = inner.LastIndexOf('.');
					owner = dot >= 0 ? inner.Substring(0, dot).Trim() : null;
					name = inner.Substring(dot + 1).Trim();
					i = close + 1;
				}
				else
				{
					int end = i;
					while (end < text.Length && text[end] != '.' && text[end] != '[')
					{
						end++;
					}
					name = text.Substring(i, end - i).Trim();
					i = end;
				}
				int index = -1;
				if (i < text.Length && text[i] == '[')
				{
					int close = text.IndexOf(']', i);
					index = int.Parse(text.Substring(i + 1, close - i - 1), CultureInfo.InvariantCulture);
					i = close + 1;
				}
				steps.Add(new Step(owner, name, index));
				if (i < text.Length && text[i] == '.')
				{
					i++;
				}
			}
			if (steps.Count == 0)
			{
				throw new InvalidOperationException("Property path is empty.");
			}
			return steps;
		}

		private readonly struct Step
		{
			public Step(string owner, string name, int index)
			{
				Owner = owner;
				Name = name;
				Index = index;
			}

			public string Owner { get; }

			public string Name { get; }

			public int Index { get; }
		}
	}
}
