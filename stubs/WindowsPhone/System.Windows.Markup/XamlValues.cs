// Stand-in for the phone platform: converts XAML attribute text to property values.
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace System.Windows.Markup
{
	internal static class XamlValues
	{
		private static readonly char[] s_separators = { ',', ' ', '\t', '\r', '\n' };

		/// <summary>
		/// Converts <paramref name="text"/> to <paramref name="type"/>; <paramref name="resolveType"/> turns a type name
		/// (possibly prefixed) into a type. Throws FormatException or NotSupportedException.
		/// </summary>
		internal static object Convert(string text, Type type, Func<string, Type> resolveType)
		{
			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
			{
				return string.IsNullOrWhiteSpace(text) || text.Trim() == "{x:Null}" ? null : Convert(text, underlying, resolveType);
			}
			string trimmed = text.Trim();
			if (type == typeof(string) || type == typeof(object))
			{
				return text;
			}
			if (type == typeof(double))
			{
				return ParseDouble(trimmed);
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, trimmed, true);
			}
			if (type == typeof(bool))
			{
				return bool.Parse(trimmed);
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				return System.Convert.ChangeType(trimmed, type, CultureInfo.InvariantCulture);
			}
			if (type == typeof(Thickness))
			{
				double[] n = ParseNumbers(trimmed, 1, 2, 4);
				return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
			}
			if (type == typeof(Point))
			{
				double[] n = ParseNumbers(trimmed, 2);
				return new Point(n[0], n[1]);
			}
			if (type == typeof(Size))
			{
				double[] n = ParseNumbers(trimmed, 2);
				return new Size(n[0], n[1]);
			}
			if (type == typeof(Rect))
			{
				double[] n = ParseNumbers(trimmed, 4);
				return new Rect(n[0], n[1], n[2], n[3]);
			}
			if (type == typeof(TimeSpan))
			{
				return TimeSpan.Parse(trimmed, CultureInfo.InvariantCulture);
			}
			if (type == typeof(Duration))
			{
				if (trimmed == "Automatic")
				{
					return Duration.Automatic;
				}
				return trimmed == "Forever" ? Duration.Forever : new Duration(TimeSpan.Parse(trimmed, CultureInfo.InvariantCulture));
			}
			if (type == typeof(RepeatBehavior))
			{
				if (trimmed == "Forever")
				{
					return RepeatBehavior.Forever;
				}
				if (trimmed.EndsWith("x", StringComparison.Ordinal))
				{
					return new RepeatBehavior(ParseDouble(trimmed.Substring(0, trimmed.Length - 1)));
				}
				return new RepeatBehavior(TimeSpan.Parse(trimmed, CultureInfo.InvariantCulture));
			}
			if (type == typeof(Color))
			{
				return ParseColor(trimmed);
			}
			if (type.IsAssignableFrom(typeof(SolidColorBrush)))
			{
				return new SolidColorBrush(ParseColor(trimmed));
			}
			if (type == typeof(DoubleCollection))
			{
				DoubleCollection collection = new DoubleCollection();
				foreach (double value in ParseNumbers(trimmed))
				{
					collection.Add(value);
				}
				return collection;
			}
			if (type == typeof(GridLength))
			{
				if (string.Equals(trimmed, "Auto", StringComparison.OrdinalIgnoreCase))
				{
					return GridLength.Auto;
				}
				if (trimmed.EndsWith("*", StringComparison.Ordinal))
				{
					string factor = trimmed.Substring(0, trimmed.Length - 1);
					return new GridLength(factor.Length == 0 ? 1.0 : ParseDouble(factor), GridUnitType.Star);
				}
				return new GridLength(ParseDouble(trimmed));
			}
			if (type == typeof(FontFamily))
			{
				return new FontFamily(trimmed);
			}
			if (type == typeof(PropertyPath))
			{
				return new PropertyPath(trimmed);
			}
			if (type == typeof(Uri))
			{
				return new Uri(trimmed, UriKind.RelativeOrAbsolute);
			}
			if (type == typeof(Cursor))
			{
				PropertyInfo cursor = typeof(Cursors).GetProperty(trimmed, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
				if (cursor == null)
				{
					throw new FormatException("Unknown cursor '" + trimmed + "'.");
				}
				return cursor.GetValue(null);
			}
			// Path markup gives null in this stub, whereas the phone platform's XAML reader builds
			// a geometry from it.
			if (type == typeof(Geometry))
			{
				// Shapes are not drawn, so path data is not parsed.
				return null;
			}
			if (type == typeof(ImageSource))
			{
				return CreateImageSource(trimmed);
			}
			if (type == typeof(Type))
			{
				return resolveType(trimmed) ?? throw new FormatException("Unknown type '" + trimmed + "'.");
			}
			MethodInfo parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
			if (parse != null && type.IsAssignableFrom(parse.ReturnType))
			{
				return parse.Invoke(null, new object[] { trimmed });
			}
			throw new NotSupportedException("No conversion from text to " + type.FullName + ".");
		}

		/// <summary>
		/// Fits a value of another type (a resource, a converted string) to the property type.
		/// </summary>
		internal static object Coerce(object value, Type type, Func<string, Type> resolveType)
		{
			if (value == null || type.IsInstanceOfType(value))
			{
				return value;
			}
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (target.IsInstanceOfType(value))
			{
				return value;
			}
			if (value is string text)
			{
				return Convert(text, type, resolveType);
			}
			if (value is Color color && type.IsAssignableFrom(typeof(SolidColorBrush)))
			{
				return new SolidColorBrush(color);
			}
			if (value is IConvertible && (target.IsPrimitive || target == typeof(decimal)))
			{
				return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
			}
			throw new InvalidCastException("A " + value.GetType().Name + " cannot be used as " + type.Name + ".");
		}

		private static double ParseDouble(string text)
		{
			if (string.Equals(text, "Auto", StringComparison.OrdinalIgnoreCase))
			{
				return double.NaN;
			}
			return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		private static double[] ParseNumbers(string text, params int[] allowedCounts)
		{
			string[] parts = text.Split(s_separators, StringSplitOptions.RemoveEmptyEntries);
			if (allowedCounts.Length > 0 && Array.IndexOf(allowedCounts, parts.Length) < 0)
			{
				throw new FormatException("'" + text + "' has " + parts.Length + " numbers.");
			}
			double[] numbers = new double[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				numbers[i] = ParseDouble(parts[i]);
			}
			return numbers;
		}

		private static Color ParseColor(string text)
		{
			if (text.StartsWith("#", StringComparison.Ordinal))
			{
				string hex = text.Substring(1);
				if (hex.Length == 3 || hex.Length == 4)
				{
					string doubled = string.Empty;
					foreach (char c in hex)
					{
						doubled += new string(c, 2);
					}
					hex = doubled;
				}
				if (hex.Length == 6)
				{
					hex = "FF" + hex;
				}
				if (hex.Length != 8)
				{
					throw new FormatException("Bad colour '" + text + "'.");
				}
				uint argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
			}
			PropertyInfo named = typeof(Colors).GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
			if (named == null)
			{
				throw new FormatException("Unknown colour '" + text + "'.");
			}
			return (Color)named.GetValue(null);
		}

		/// <summary>
		/// A BitmapImage for the URI once the stand-in has that type; until then no image.
		/// </summary>
		private static object CreateImageSource(string text)
		{
			Type bitmapImage = typeof(XamlValues).Assembly.GetType("System.Windows.Media.Imaging.BitmapImage", false);
			ConstructorInfo constructor = bitmapImage?.GetConstructor(new[] { typeof(Uri) });
			return constructor?.Invoke(new object[] { new Uri(text, UriKind.RelativeOrAbsolute) });
		}
	}
}
