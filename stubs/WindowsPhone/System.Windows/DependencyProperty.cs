// Stand-in for the phone platform: System.Windows.DependencyProperty, a registered property key.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace System.Windows
{
	public class DependencyProperty
	{
		private static readonly Dictionary<Type, Dictionary<string, DependencyProperty>> s_registry = new Dictionary<Type, Dictionary<string, DependencyProperty>>();

		public static readonly object UnsetValue = new object();

		private readonly object _defaultValue;

		private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata, bool isAttached)
		{
			Name = name;
			PropertyType = propertyType;
			OwnerType = ownerType;
			Metadata = metadata;
			IsAttached = isAttached;
			if (metadata != null && metadata.DefaultValue != UnsetValue)
			{
				_defaultValue = metadata.DefaultValue;
			}
			else if (propertyType.IsValueType)
			{
				_defaultValue = Activator.CreateInstance(propertyType);
			}
		}

		internal string Name { get; }

		internal Type PropertyType { get; }

		internal Type OwnerType { get; }

		internal PropertyMetadata Metadata { get; }

		internal bool IsAttached { get; }

		internal object DefaultValue
		{
			get { return _defaultValue; }
		}

		public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
		{
			return Add(new DependencyProperty(name, propertyType, ownerType, typeMetadata, false));
		}

		public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
		{
			return Add(new DependencyProperty(name, propertyType, ownerType, defaultMetadata, true));
		}

		/// <summary>
		/// Finds a property registered by the type or one of its base types (runs their static constructors first).
		/// </summary>
		internal static DependencyProperty Find(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				lock (s_registry)
				{
					if (s_registry.TryGetValue(t, out Dictionary<string, DependencyProperty> properties) && properties.TryGetValue(name, out DependencyProperty property))
					{
						return property;
					}
				}
			}
			return null;
		}

		public override string ToString()
		{
			return OwnerType.Name + "." + Name;
		}

		private static DependencyProperty Add(DependencyProperty property)
		{
			lock (s_registry)
			{
				if (!s_registry.TryGetValue(property.OwnerType, out Dictionary<string, DependencyProperty> properties))
				{
					properties = new Dictionary<string, DependencyProperty>();
					s_registry.Add(property.OwnerType, properties);
				}
				if (properties.ContainsKey(property.Name))
				{
					throw new ArgumentException("Property '" + property.Name + "' is already registered on " + property.OwnerType.FullName + ".");
				}
				properties.Add(property.Name, property);
			}
			return property;
		}
	}
}
