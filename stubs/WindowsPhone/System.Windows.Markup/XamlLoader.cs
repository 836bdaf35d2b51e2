// Stand-in for the phone platform: the XAML loader behind Application.LoadComponent and XamlReader.Load.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Xml;
using System.Xml.Linq;

namespace System.Windows.Markup
{
	/// <summary>
	/// Builds objects from XAML by reflection: elements are types, attributes are properties, events (hooked to the
	/// component's methods) or attached properties; property elements, content properties, collections, x:Name,
	/// x:Key and {StaticResource}. Styles: a Setter's Property is looked up on the enclosing Style's TargetType and its
	/// Value converted to that property's type; a Style without x:Key is keyed by its TargetType. Templates
	/// (ControlTemplate) keep their XAML and build it anew for each control, with their own name scope, {TemplateBinding}
	/// copying the control's value at that time. {Binding} is ignored.
	/// </summary>
	internal sealed class XamlLoader
	{
		private const string MarkupCompatibilityNamespace = "http://schemas.openxmlformats.org/markup-compatibility/2006";
		private const string BlendNamespace = "http://schemas.microsoft.com/expression/blend/2008";

		private static readonly object s_ignoredValue = new object();

		private readonly string _source;
		private readonly object _component;
		private readonly Assembly _componentAssembly;
		private readonly HashSet<string> _ignorableNamespaces = new HashSet<string> { MarkupCompatibilityNamespace, BlendNamespace };
		private readonly List<object> _ancestors = new List<object>();
		private readonly Dictionary<string, object> _names = new Dictionary<string, object>();
		private readonly DependencyObject _templatedParent;
		private object _root;

		private XamlLoader(string source, object component)
		{
			_source = source;
			_component = component;
			_componentAssembly = component?.GetType().Assembly;
		}

		private XamlLoader(string source, Assembly assembly)
		{
			_source = source;
			_componentAssembly = assembly;
		}

		/// <summary>
		/// A loader for one use of a template: the names it registers go into <paramref name="names"/>, resources are
		/// looked up from where the template was declared.
		/// </summary>
		private XamlLoader(XamlLoader declaring, List<object> ancestors, DependencyObject templatedParent, Dictionary<string, object> names)
		{
			_source = declaring._source;
			_component = declaring._component;
			_componentAssembly = declaring._componentAssembly;
			_ignorableNamespaces = declaring._ignorableNamespaces;
			_ancestors.AddRange(ancestors);
			_templatedParent = templatedParent;
			_names = names;
		}

		internal static void LoadComponent(object component, Uri resourceLocator)
		{
			if (component == null)
			{
				throw new ArgumentNullException(nameof(component));
			}
			if (resourceLocator == null)
			{
				throw new ArgumentNullException(nameof(resourceLocator));
			}
			string text;
			using (Stream stream = ComponentResources.Open(resourceLocator, component.GetType().Assembly))
			{
				if (stream == null)
				{
					throw new IOException("XAML resource '" + resourceLocator.OriginalString + "' was not found (it must be embedded with the path after 'component/' as its logical name).");
				}
				using (StreamReader reader = new StreamReader(stream))
				{
					text = reader.ReadToEnd();
				}
			}
			new XamlLoader(resourceLocator.OriginalString, component).Run(text);
		}

		internal static object Load(string xaml)
		{
			return new XamlLoader("XAML text", null).Run(xaml);
		}

		/// <summary>
		/// Loads XAML that has no code-behind (Themes/generic.xaml); clr-namespace without an assembly means
		/// <paramref name="assembly"/>.
		/// </summary>
		internal static object Load(string xaml, string source, Assembly assembly)
		{
			return new XamlLoader(source, assembly).Run(xaml);
		}

		private object Run(string text)
		{
			XDocument document;
			try
			{
				document = XDocument.Parse(text, LoadOptions.SetLineInfo);
			}
			catch (XmlException ex)
			{
				throw new XamlParseException(_source + ": " + ex.Message, ex) { LineNumber = ex.LineNumber, LinePosition = ex.LinePosition };
			}
			foreach (XElement element in document.Descendants())
			{
				XAttribute ignorable = element.Attribute(XName.Get("Ignorable", MarkupCompatibilityNamespace));
				if (ignorable != null)
				{
					foreach (string prefix in ignorable.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
					{
						XNamespace ns = element.GetNamespaceOfPrefix(prefix);
						if (ns != null)
						{
							_ignorableNamespaces.Add(ns.NamespaceName);
						}
					}
				}
			}
			FrameworkElement.SuspendSizeEvents();
			try
			{
				return Build(document.Root, _component);
			}
			finally
			{
				FrameworkElement.ResumeSizeEvents();
			}
		}

		/// <summary>
		/// Creates the object of an element (or fills <paramref name="instance"/> for the root) and applies its
		/// attributes and children.
		/// </summary>
		private object Build(XElement element, object instance)
		{
			Type type = ResolveType(element.Name.NamespaceName, element.Name.LocalName, element);
			if (instance == null)
			{
				if (type == typeof(string) || (type.IsValueType && !element.HasElements))
				{
					return XamlValues.Convert(element.Value, type, name => ResolveTypeName(name, element));
				}
				instance = CreateInstance(type, element);
			}
			else if (!type.IsInstanceOfType(instance))
			{
				throw Error(element, "the root element is " + type.FullName + ", which " + instance.GetType().FullName + " does not derive from");
			}
			if (_root == null)
			{
				_root = instance;
				(instance as FrameworkElement)?.CreateNameScope();
			}
			if (instance is FrameworkTemplate template)
			{
				_ancestors.Add(instance);
				try
				{
					foreach (XAttribute attribute in element.Attributes())
					{
						ApplyAttribute(element, instance, type, attribute);
					}
				}
				finally
				{
					_ancestors.RemoveAt(_ancestors.Count - 1);
				}
				CaptureTemplate(element, template);
				return instance;
			}
			if (instance is Storyboard storyboard && storyboard.Owner == null)
			{
				storyboard.Owner = _root as FrameworkElement;
			}
			_ancestors.Add(instance);
			try
			{
				IEnumerable<XAttribute> attributes = element.Attributes();
				if (instance is Setter)
				{
					// The property first: the value is converted to its type.
					attributes = attributes.OrderBy(a => a.Name.LocalName == "Property" && a.Name.Namespace == XNamespace.None ? 0 : 1);
				}
				foreach (XAttribute attribute in attributes)
				{
					ApplyAttribute(element, instance, type, attribute);
				}
				foreach (XNode node in element.Nodes())
				{
					if (node is XElement child)
					{
						if (child.Name.LocalName.Contains('.'))
						{
							ApplyPropertyElement(element, instance, child);
						}
						else
						{
							AddContent(element, instance, child, Build(child, null));
						}
					}
					else if (node is XText textNode && !string.IsNullOrWhiteSpace(textNode.Value))
					{
						AddContent(element, instance, null, textNode.Value.Trim());
					}
				}
			}
			finally
			{
				_ancestors.RemoveAt(_ancestors.Count - 1);
			}
			return instance;
		}

		/// <summary>
		/// Keeps a template's single content element to be built for each control it is applied to.
		/// </summary>
		private void CaptureTemplate(XElement element, FrameworkTemplate template)
		{
			List<XElement> content = element.Elements().Where(e => !e.Name.LocalName.Contains('.') && !_ignorableNamespaces.Contains(e.Name.NamespaceName)).ToList();
			if (element.Elements().Any(e => e.Name.LocalName.Contains('.')))
			{
				throw Error(element, "property elements of a template are not supported");
			}
			if (content.Count > 1)
			{
				throw Error(content[1], "a template holds one root element");
			}
			if (content.Count == 0)
			{
				return;
			}
			XElement root = content[0];
			List<object> ancestors = new List<object>(_ancestors);
			template.Content = (templatedParent, names) => new XamlLoader(this, ancestors, templatedParent, names).BuildTemplateRoot(root);
		}

		private object BuildTemplateRoot(XElement root)
		{
			FrameworkElement.SuspendSizeEvents();
			try
			{
				return Build(root, null);
			}
			finally
			{
				FrameworkElement.ResumeSizeEvents();
			}
		}

		private object CreateInstance(Type type, XElement element)
		{
			try
			{
				return Activator.CreateInstance(type);
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				throw Error(element, "creating " + type.FullName + " failed: " + ex.InnerException.Message, ex.InnerException);
			}
			catch (MissingMethodException ex)
			{
				throw Error(element, type.FullName + " has no public parameterless constructor", ex);
			}
		}

		/// <summary>
		/// <paramref name="declaredType"/> is the element's type as the XAML names it: its members are the ones set, as
		/// for the root of a code-behind class that hides a member of its base with one of the same name.
		/// </summary>
		private void ApplyAttribute(XElement element, object instance, Type declaredType, XAttribute attribute)
		{
			if (attribute.IsNamespaceDeclaration)
			{
				return;
			}
			string ns = attribute.Name.NamespaceName;
			string name = attribute.Name.LocalName;
			if (ns == XamlTypes.XamlNamespace)
			{
				switch (name)
				{
					case "Name":
						Invoke(attribute, () => RegisterName(attribute.Value, instance));
						return;
					case "Key":
					case "Class":
					case "ClassModifier":
					case "FieldModifier":
					case "Uid":
						return;
					default:
						throw Error(attribute, "x:" + name + " is not supported");
				}
			}
			if (_ignorableNamespaces.Contains(ns) || ns == XNamespace.Xml.NamespaceName)
			{
				return;
			}
			if (name.Contains('.'))
			{
				ApplyAttachedAttribute(element, instance, attribute);
				return;
			}
			if (name == "Name" && instance is FrameworkElement)
			{
				Invoke(attribute, () => RegisterName(attribute.Value, instance));
				return;
			}
			if (instance is Setter setter && (name == "Property" || (name == "Value" && setter.Property != null)))
			{
				ApplySetterAttribute(setter, name, attribute);
				return;
			}
			if (!SetMember(instance, declaredType, name, attribute.Value, attribute))
			{
				throw Error(attribute, instance.GetType().FullName + " has no property or event '" + name + "'");
			}
		}

		/// <summary>
		/// Setter.Property ("Background", "Grid.Row") is the property of that name on the enclosing Style's TargetType (or
		/// the owner named); Setter.Value is converted to that property's type.
		/// </summary>
		private void ApplySetterAttribute(Setter setter, string name, XAttribute attribute)
		{
			if (name == "Value")
			{
				object value = ParseValue(attribute.Value, setter.Property.PropertyType, attribute);
				if (value != s_ignoredValue)
				{
					setter.Value = Coerce(value, setter.Property.PropertyType, attribute);
				}
				return;
			}
			string propertyName = attribute.Value.Trim();
			Type ownerType = null;
			int dot = propertyName.LastIndexOf('.');
			if (dot >= 0)
			{
				ownerType = ResolveTypeName(propertyName.Substring(0, dot), attribute);
				propertyName = propertyName.Substring(dot + 1);
			}
			else
			{
				ownerType = _ancestors.OfType<Style>().LastOrDefault()?.TargetType;
				if (ownerType == null)
				{
					throw Error(attribute, "a Setter's Property needs the Style's TargetType or an owner type");
				}
			}
			setter.Property = DependencyProperty.Find(ownerType, propertyName)
				?? throw Error(attribute, ownerType.FullName + " has no dependency property '" + propertyName + "'");
		}

		private void ApplyAttachedAttribute(XElement element, object instance, XAttribute attribute)
		{
			string name = attribute.Name.LocalName;
			int dot = name.LastIndexOf('.');
			string ownerName = name.Substring(0, dot);
			string propertyName = name.Substring(dot + 1);
			string ns = attribute.Name.Namespace == XNamespace.None ? element.GetDefaultNamespace().NamespaceName : attribute.Name.NamespaceName;
			Type ownerType = ResolveType(ns, ownerName, attribute);
			MethodInfo setter = FindStaticSetter(ownerType, propertyName, instance);
			if (setter != null)
			{
				Type valueType = setter.GetParameters()[1].ParameterType;
				object value = ParseValue(attribute.Value, valueType, attribute);
				if (value != s_ignoredValue)
				{
					Invoke(attribute, () => setter.Invoke(null, new[] { instance, Coerce(value, valueType, attribute) }));
				}
				return;
			}
			if (ownerType.IsInstanceOfType(instance) && SetMember(instance, ownerType, propertyName, attribute.Value, attribute))
			{
				return;
			}
			throw Error(attribute, "there is no attached property " + ownerType.FullName + "." + propertyName + " for " + instance.GetType().FullName);
		}

		/// <summary>
		/// Sets a property or hooks an event of <paramref name="instance"/> from attribute text; false when it has neither.
		/// </summary>
		private bool SetMember(object instance, Type declaredType, string name, string text, XObject location)
		{
			EventInfo eventInfo = declaredType.GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
			if (eventInfo != null)
			{
				HookEvent(instance, eventInfo, text.Trim(), location);
				return true;
			}
			PropertyInfo property = FindProperty(declaredType, name);
			if (property == null)
			{
				return false;
			}
			object value = ParseValue(text, property.PropertyType, location);
			if (value == s_ignoredValue)
			{
				return true;
			}
			if (!property.CanWrite)
			{
				throw Error(location, instance.GetType().FullName + "." + name + " is read-only");
			}
			Invoke(location, () => property.SetValue(instance, Coerce(value, property.PropertyType, location)));
			return true;
		}

		private void HookEvent(object instance, EventInfo eventInfo, string handlerName, XObject location)
		{
			if (_component == null)
			{
				throw Error(location, "event " + eventInfo.Name + " needs a code-behind instance to hook '" + handlerName + "' to");
			}
			for (Type type = _component.GetType(); type != null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name != handlerName)
					{
						continue;
					}
					Delegate handler = method.IsStatic
						? Delegate.CreateDelegate(eventInfo.EventHandlerType, method, false)
						: Delegate.CreateDelegate(eventInfo.EventHandlerType, _component, method, false);
					if (handler != null)
					{
						eventInfo.AddEventHandler(instance, handler);
						return;
					}
				}
			}
			throw Error(location, _component.GetType().FullName + " has no method '" + handlerName + "' fitting event " + eventInfo.Name + " (" + eventInfo.EventHandlerType.Name + ")");
		}

		/// <summary>
		/// A property element such as &lt;Grid.RenderTransform&gt;, &lt;Grid.Resources&gt; or &lt;TransformGroup.Children&gt;.
		/// </summary>
		private void ApplyPropertyElement(XElement element, object instance, XElement propertyElement)
		{
			string name = propertyElement.Name.LocalName;
			int dot = name.LastIndexOf('.');
			Type ownerType = ResolveType(propertyElement.Name.NamespaceName, name.Substring(0, dot), propertyElement);
			string propertyName = name.Substring(dot + 1);
			List<XElement> children = propertyElement.Elements().ToList();
			if (!ownerType.IsInstanceOfType(instance))
			{
				MethodInfo setter = FindStaticSetter(ownerType, propertyName, instance);
				if (setter == null || children.Count != 1)
				{
					throw Error(propertyElement, "there is no attached property " + ownerType.FullName + "." + propertyName + " for " + instance.GetType().FullName);
				}
				Type valueType = setter.GetParameters()[1].ParameterType;
				object value = Build(children[0], null);
				Invoke(propertyElement, () => setter.Invoke(null, new[] { instance, Coerce(value, valueType, propertyElement) }));
				return;
			}
			PropertyInfo property = FindProperty(ownerType, propertyName);
			if (property == null)
			{
				throw Error(propertyElement, instance.GetType().FullName + " has no property '" + propertyName + "'");
			}
			if (children.Count == 0)
			{
				string text = propertyElement.Value;
				if (!string.IsNullOrWhiteSpace(text))
				{
					SetMember(instance, ownerType, propertyName, text.Trim(), propertyElement);
				}
				return;
			}
			object existing = property.CanRead ? property.GetValue(instance) : null;
			bool replaces = children.Count == 1 && property.CanWrite
				&& property.PropertyType.IsAssignableFrom(ResolveType(children[0].Name.NamespaceName, children[0].Name.LocalName, children[0]));
			if (!replaces && IsCollection(existing))
			{
				foreach (XElement child in children)
				{
					AddToCollection(existing, child, Build(child, null));
				}
				return;
			}
			if (children.Count != 1 || !property.CanWrite)
			{
				throw Error(propertyElement, instance.GetType().FullName + "." + propertyName + " takes one value");
			}
			object built = Build(children[0], null);
			Invoke(propertyElement, () => property.SetValue(instance, Coerce(built, property.PropertyType, propertyElement)));
		}

		/// <summary>
		/// Puts a child element (or text) where the element's content goes: a dictionary or list element takes it as an
		/// item, otherwise the [ContentProperty] is added to (a collection) or set.
		/// </summary>
		private void AddContent(XElement element, object instance, XElement child, object value)
		{
			if (instance is ResourceDictionary || (instance is IList && instance.GetType().GetCustomAttribute<ContentPropertyAttribute>() == null))
			{
				AddToCollection(instance, child ?? element, value);
				return;
			}
			ContentPropertyAttribute content = instance.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
			PropertyInfo property = content == null ? null : FindProperty(instance.GetType(), content.Name);
			if (property == null)
			{
				throw Error((XObject)child ?? element, instance.GetType().FullName + " does not take content");
			}
			object existing = property.CanRead ? property.GetValue(instance) : null;
			if (IsCollection(existing) && !(property.CanWrite && property.PropertyType.IsInstanceOfType(value)))
			{
				AddToCollection(existing, child ?? element, value);
				return;
			}
			if (!property.CanWrite)
			{
				throw Error((XObject)child ?? element, instance.GetType().FullName + "." + property.Name + " is read-only");
			}
			Invoke((XObject)child ?? element, () => property.SetValue(instance, Coerce(value, property.PropertyType, (XObject)child ?? element)));
		}

		private void AddToCollection(object collection, XElement child, object value)
		{
			if (collection is ResourceDictionary dictionary)
			{
				object key = child.Attribute(XName.Get("Key", XamlTypes.XamlNamespace))?.Value
					?? child.Attribute(XName.Get("Name", XamlTypes.XamlNamespace))?.Value
					?? child.Attribute("Name")?.Value;
				if (key == null && value is Style style && style.TargetType != null)
				{
					key = style.TargetType;
				}
				if (key == null)
				{
					throw Error(child, "a resource needs an x:Key");
				}
				Invoke(child, () => dictionary.Add(key, value));
				return;
			}
			if (collection is IList list)
			{
				Invoke(child, () => list.Add(value));
				return;
			}
			MethodInfo add = collection.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1);
			Invoke(child, () => add.Invoke(collection, new[] { value }));
		}

		private static bool IsCollection(object value)
		{
			if (value == null || value is string)
			{
				return false;
			}
			if (value is ResourceDictionary || value is IList)
			{
				return true;
			}
			return value is IEnumerable && value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Any(m => m.Name == "Add" && m.GetParameters().Length == 1);
		}

		/// <summary>
		/// Text to a value of <paramref name="type"/>: markup extensions first ({StaticResource}, {x:Null}; {Binding}
		/// and {TemplateBinding} give the ignored marker), else the converter.
		/// </summary>
		private object ParseValue(string text, Type type, XObject location)
		{
			string trimmed = text.Trim();
			if (trimmed.StartsWith("{}", StringComparison.Ordinal))
			{
				return trimmed.Substring(2);
			}
			if (trimmed.StartsWith("{", StringComparison.Ordinal) && trimmed.EndsWith("}", StringComparison.Ordinal))
			{
				string body = trimmed.Substring(1, trimmed.Length - 2).Trim();
				int space = body.IndexOfAny(new[] { ' ', '\t' });
				string extension = space < 0 ? body : body.Substring(0, space);
				string argument = space < 0 ? string.Empty : body.Substring(space + 1).Trim();
				switch (extension)
				{
					case "StaticResource":
						if (argument.StartsWith("ResourceKey=", StringComparison.Ordinal))
						{
							argument = argument.Substring("ResourceKey=".Length).Trim();
						}
						return FindResource(argument, location);
					// A {Binding} sets nothing and creates no binding, so the property keeps the
					// value it already had. The platform would instead bind the property to its
					// source.
					case "Binding":
						return s_ignoredValue;
					case "TemplateBinding":
						return TemplateBindingValue(argument);
					case "x:Null":
						return null;
					case "x:Type":
						return ResolveTypeName(argument, location);
					default:
						throw Error(location, "markup extension {" + extension + "} is not supported");
				}
			}
			try
			{
				return XamlValues.Convert(text, type, name => ResolveTypeName(name, location));
			}
			catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is OverflowException || ex is ArgumentException)
			{
				throw Error(location, "'" + text + "' is not a valid " + type.Name + ": " + ex.Message, ex);
			}
		}

		/// <summary>
		/// {TemplateBinding Name}: the templated control's value of that property now (ignored outside a template, for a
		/// property the control does not have, and for an element that already has a parent).
		/// </summary>
		private object TemplateBindingValue(string propertyName)
		{
			if (_templatedParent == null)
			{
				return s_ignoredValue;
			}
			PropertyInfo property = FindProperty(_templatedParent.GetType(), propertyName.Trim());
			if (property == null || !property.CanRead)
			{
				return s_ignoredValue;
			}
			object value = property.GetValue(_templatedParent);
			if (value == null || (value is UIElement element && element.ParentElement != null))
			{
				return s_ignoredValue;
			}
			return value;
		}

		private object Coerce(object value, Type type, XObject location)
		{
			try
			{
				return XamlValues.Coerce(value, type, name => ResolveTypeName(name, location));
			}
			catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is InvalidCastException || ex is ArgumentException)
			{
				throw Error(location, ex.Message, ex);
			}
		}

		/// <summary>
		/// {StaticResource key}: the resources of the elements being built (innermost first, ending with the root), then
		/// the application's, then the phone theme's.
		/// </summary>
		private object FindResource(string key, XObject location)
		{
			for (int i = _ancestors.Count - 1; i >= 0; i--)
			{
				ResourceDictionary resources = _ancestors[i] switch
				{
					FrameworkElement element => element.ExistingResources,
					ResourceDictionary dictionary => dictionary,
					Application application => application.Resources,
					_ => null,
				};
				if (resources != null && resources.Contains(key))
				{
					return resources[key];
				}
			}
			ResourceDictionary applicationResources = Application.Current?.Resources;
			if (applicationResources != null && applicationResources.Contains(key))
			{
				return applicationResources[key];
			}
			if (PhoneThemeResources.TryGet(key, out object value))
			{
				return value;
			}
			throw Error(location, "resource '" + key + "' was not found");
		}

		private void RegisterName(string name, object instance)
		{
			if (instance is FrameworkElement element)
			{
				element.Name = name;
			}
			if (_templatedParent != null)
			{
				_names[name] = instance;
			}
			if (_root is FrameworkElement root)
			{
				root.RegisterName(name, instance);
			}
			else if (_templatedParent == null)
			{
				_names[name] = instance;
			}
		}

		private Type ResolveType(string xmlNamespace, string name, XObject location)
		{
			return XamlTypes.Resolve(xmlNamespace, name, _componentAssembly)
				?? throw Error(location, "type '" + name + "' of namespace '" + xmlNamespace + "' was not found");
		}

		/// <summary>
		/// A type name in an attribute ("Button", "local:MyControl"), resolved with the prefixes in scope.
		/// </summary>
		private Type ResolveTypeName(string name, XObject location)
		{
			XElement scope = location as XElement ?? location.Parent;
			int colon = name.IndexOf(':');
			XNamespace ns = colon < 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(name.Substring(0, colon));
			if (ns == null)
			{
				throw Error(location, "prefix of '" + name + "' is not declared");
			}
			return ResolveType(ns.NamespaceName, name.Substring(colon + 1), location);
		}

		private static PropertyInfo FindProperty(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				PropertyInfo property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (property != null && property.GetIndexParameters().Length == 0)
				{
					return property;
				}
			}
			return null;
		}

		private static MethodInfo FindStaticSetter(Type ownerType, string propertyName, object instance)
		{
			return ownerType.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
				.FirstOrDefault(m => m.Name == "Set" + propertyName && m.GetParameters().Length == 2 && m.GetParameters()[0].ParameterType.IsInstanceOfType(instance));
		}

		private void Invoke(XObject location, Action action)
		{
			try
			{
				action();
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				throw Error(location, ex.InnerException.Message, ex.InnerException);
			}
			catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is InvalidCastException)
			{
				throw Error(location, ex.Message, ex);
			}
		}

		private XamlParseException Error(XObject location, string message, Exception inner = null)
		{
			IXmlLineInfo lineInfo = location;
			XElement element = location as XElement ?? location?.Parent;
			string where = _source + "(" + lineInfo?.LineNumber + "," + lineInfo?.LinePosition + ")";
			string what = element == null ? string.Empty : " element <" + element.Name.LocalName + ">";
			if (location is XAttribute attribute)
			{
				what += " attribute '" + attribute.Name.LocalName + "'";
			}
			XamlParseException exception = new XamlParseException(where + ":" + what + ": " + message, inner);
			if (lineInfo != null)
			{
				exception.LineNumber = lineInfo.LineNumber;
				exception.LinePosition = lineInfo.LinePosition;
			}
			return exception;
		}
	}
}
