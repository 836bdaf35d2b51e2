// Stand-in for the phone platform: maps XAML element names (presentation namespace or clr-namespace) to types.
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Resources;

namespace System.Windows.Markup
{
	internal static class XamlTypes
	{
		internal const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
		internal const string SilverlightNamespace = "http://schemas.microsoft.com/client/2007";
		internal const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

		// The stand-in's namespaces that the presentation namespace covers, searched in this order.
		private static readonly string[] s_presentationClrNamespaces =
		{
			"System.Windows",
			"System.Windows.Controls",
			"System.Windows.Controls.Primitives",
			"System.Windows.Media",
			"System.Windows.Media.Animation",
			"System.Windows.Media.Imaging",
			"System.Windows.Shapes",
			"System.Windows.Input",
			"Microsoft.Phone.Controls",
			"Microsoft.Phone.Shell",
		};

		private static readonly Assembly s_stubAssembly = typeof(XamlTypes).Assembly;
		private static readonly Dictionary<string, Type> s_cache = new Dictionary<string, Type>();

		internal static bool IsPresentationNamespace(string xmlNamespace)
		{
			return xmlNamespace == PresentationNamespace || xmlNamespace == SilverlightNamespace;
		}

		/// <summary>
		/// The stand-in type of that name in the presentation namespace, or null.
		/// </summary>
		internal static Type FindPresentationType(string name)
		{
			return Resolve(PresentationNamespace, name, null);
		}

		/// <summary>
		/// The type an element name stands for, or null: the presentation namespace maps to the stand-in's own
		/// namespaces; "clr-namespace:X;assembly=Y" looks in Y, then the stand-in; "clr-namespace:X" in the component's
		/// assembly, then the stand-in.
		/// </summary>
		internal static Type Resolve(string xmlNamespace, string name, Assembly componentAssembly)
		{
			string key = xmlNamespace + "|" + name + "|" + componentAssembly?.FullName;
			lock (s_cache)
			{
				if (s_cache.TryGetValue(key, out Type cached))
				{
					return cached;
				}
			}
			Type type = Find(xmlNamespace, name, componentAssembly);
			lock (s_cache)
			{
				s_cache[key] = type;
			}
			return type;
		}

		private static Type Find(string xmlNamespace, string name, Assembly componentAssembly)
		{
			if (IsPresentationNamespace(xmlNamespace))
			{
				foreach (string clrNamespace in s_presentationClrNamespaces)
				{
					Type type = s_stubAssembly.GetType(clrNamespace + "." + name, false);
					if (type != null && type.IsPublic)
					{
						return type;
					}
				}
				return null;
			}
			if (!xmlNamespace.StartsWith("clr-namespace:", StringComparison.Ordinal))
			{
				return null;
			}
			string clrNamespacePart = xmlNamespace.Substring("clr-namespace:".Length);
			string assemblyName = null;
			int separator = clrNamespacePart.IndexOf(';');
			if (separator >= 0)
			{
				string rest = clrNamespacePart.Substring(separator + 1).Trim();
				clrNamespacePart = clrNamespacePart.Substring(0, separator);
				if (rest.StartsWith("assembly=", StringComparison.Ordinal))
				{
					assemblyName = rest.Substring("assembly=".Length).Trim();
				}
			}
			string fullName = clrNamespacePart.Trim() + "." + name;
			List<Assembly> candidates = new List<Assembly>();
			if (!string.IsNullOrEmpty(assemblyName))
			{
				Assembly named = ComponentResources.FindAssembly(assemblyName);
				if (named != null)
				{
					candidates.Add(named);
				}
				candidates.Add(typeof(object).Assembly);
			}
			else if (componentAssembly != null)
			{
				candidates.Add(componentAssembly);
			}
			candidates.Add(s_stubAssembly);
			foreach (Assembly assembly in candidates)
			{
				Type type = assembly.GetType(fullName, false);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}
	}
}
