// Stand-in for the phone platform: finds the resources that pack URIs such as "/Adorners;component/Frames/X.xaml" name.
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.Windows.Resources
{
	internal static class ComponentResources
	{
		private const string ComponentMarker = ";component/";

		/// <summary>
		/// Opens the resource a URI names: "/Assembly;component/path" is the embedded resource whose logical name is
		/// the path in that assembly; any other relative path is looked up in the application's assembly and then as a
		/// file beside the program. Returns null when there is none.
		/// </summary>
		internal static Stream Open(Uri uri, Assembly defaultAssembly)
		{
			string text = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;
			int marker = text.IndexOf(ComponentMarker, StringComparison.OrdinalIgnoreCase);
			if (marker >= 0)
			{
				string assemblyName = text.Substring(0, marker).TrimStart('/');
				int version = assemblyName.IndexOf(';');
				if (version >= 0)
				{
					assemblyName = assemblyName.Substring(0, version);
				}
				Assembly assembly = FindAssembly(assemblyName);
				return assembly == null ? null : OpenEmbedded(assembly, text.Substring(marker + ComponentMarker.Length));
			}
			string path = text.TrimStart('/');
			Stream stream = defaultAssembly == null ? null : OpenEmbedded(defaultAssembly, path);
			if (stream == null)
			{
				string file = System.IO.Path.Combine(AppContext.BaseDirectory, path.Replace('/', System.IO.Path.DirectorySeparatorChar));
				if (File.Exists(file))
				{
					stream = File.OpenRead(file);
				}
			}
			return stream;
		}

		/// <summary>
		/// The loaded assembly with this simple name, else the one loaded by that name, else null.
		/// </summary>
		internal static Assembly FindAssembly(string name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (string.Equals(assembly.GetName().Name, name, StringComparison.OrdinalIgnoreCase))
				{
					return assembly;
				}
			}
			try
			{
				return Assembly.Load(new AssemblyName(name));
			}
			catch (IOException)
			{
				return null;
			}
		}

		private static Stream OpenEmbedded(Assembly assembly, string path)
		{
			Stream stream = assembly.GetManifestResourceStream(path);
			if (stream != null)
			{
				return stream;
			}
			string normalized = path.Replace('\\', '/');
			string name = assembly.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n.Replace('\\', '/'), normalized, StringComparison.OrdinalIgnoreCase));
			return name == null ? null : assembly.GetManifestResourceStream(name);
		}
	}
}
