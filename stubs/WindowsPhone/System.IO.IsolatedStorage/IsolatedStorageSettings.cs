// Stand-in for the phone platform: System.IO.IsolatedStorage.IsolatedStorageSettings, a dictionary kept in .NET's own IsolatedStorageFile.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace System.IO.IsolatedStorage
{
	/// <summary>
	/// ApplicationSettings is loaded from the application's user store (IsolatedStorageFile.GetUserStoreForApplication)
	/// on first use and written back by Save, with DataContractSerializer: the file's first line lists the value types,
	/// the rest is the dictionary's XML. A file that cannot be read gives empty settings.
	/// </summary>
	public sealed class IsolatedStorageSettings : IDictionary<string, object>, IDictionary
	{
		private const string FileName = "__ApplicationSettings";

		private static readonly object s_lock = new object();
		private static IsolatedStorageSettings s_applicationSettings;

		private readonly Dictionary<string, object> _values;

		private IsolatedStorageSettings(Dictionary<string, object> values)
		{
			_values = values;
		}

		public static IsolatedStorageSettings ApplicationSettings
		{
			get
			{
				lock (s_lock)
				{
					if (s_applicationSettings == null)
					{
						s_applicationSettings = new IsolatedStorageSettings(Load());
					}
					return s_applicationSettings;
				}
			}
		}

		public int Count
		{
			get { return _values.Count; }
		}

		public ICollection<string> Keys
		{
			get { return _values.Keys; }
		}

		public ICollection<object> Values
		{
			get { return _values.Values; }
		}

		public object this[string key]
		{
			get { return _values[key]; }
			set { _values[key] = value; }
		}

		bool ICollection<KeyValuePair<string, object>>.IsReadOnly
		{
			get { return false; }
		}

		bool IDictionary.IsFixedSize
		{
			get { return false; }
		}

		bool IDictionary.IsReadOnly
		{
			get { return false; }
		}

		ICollection IDictionary.Keys
		{
			get { return _values.Keys; }
		}

		ICollection IDictionary.Values
		{
			get { return _values.Values; }
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return ((ICollection)_values).SyncRoot; }
		}

		object IDictionary.this[object key]
		{
			get { return _values[(string)key]; }
			set { _values[(string)key] = value; }
		}

		public void Add(string key, object value)
		{
			_values.Add(key, value);
		}

		public bool Contains(string key)
		{
			return _values.ContainsKey(key);
		}

		public bool Remove(string key)
		{
			return _values.Remove(key);
		}

		public void Clear()
		{
			_values.Clear();
		}

		public bool TryGetValue<T>(string key, out T value)
		{
			if (_values.TryGetValue(key, out object stored) && stored is T typed)
			{
				value = typed;
				return true;
			}
			value = default(T);
			return false;
		}

		/// <summary>
		/// For the tests only (internal, visible to the test assembly): the next use of ApplicationSettings loads the
		/// saved file again, as a new run of the app would.
		/// </summary>
		internal static void ForgetLoadedSettingsForTests()
		{
			lock (s_lock)
			{
				s_applicationSettings = null;
			}
		}

		/// <summary>
		/// Writes the settings into the application's isolated storage.
		/// </summary>
		public void Save()
		{
			List<Type> knownTypes = KnownTypes(_values.Values);
			using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
			using (IsolatedStorageFileStream stream = store.OpenFile(FileName, FileMode.Create, FileAccess.Write))
			{
				byte[] header = Encoding.UTF8.GetBytes(string.Join("\t", knownTypes.Select(t => t.AssemblyQualifiedName)) + "\n");
				stream.Write(header, 0, header.Length);
				DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>), knownTypes);
				using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { CloseOutput = false }))
				{
					serializer.WriteObject(writer, _values);
				}
			}
		}

		bool IDictionary<string, object>.ContainsKey(string key)
		{
			return _values.ContainsKey(key);
		}

		bool IDictionary<string, object>.TryGetValue(string key, out object value)
		{
			return _values.TryGetValue(key, out value);
		}

		void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item)
		{
			((ICollection<KeyValuePair<string, object>>)_values).Add(item);
		}

		bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item)
		{
			return ((ICollection<KeyValuePair<string, object>>)_values).Contains(item);
		}

		void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
		{
			((ICollection<KeyValuePair<string, object>>)_values).CopyTo(array, arrayIndex);
		}

		bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item)
		{
			return ((ICollection<KeyValuePair<string, object>>)_values).Remove(item);
		}

		IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator()
		{
			return _values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _values.GetEnumerator();
		}

		void IDictionary.Add(object key, object value)
		{
			_values.Add((string)key, value);
		}

		bool IDictionary.Contains(object key)
		{
			return key is string text && _values.ContainsKey(text);
		}

		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			return ((IDictionary)_values).GetEnumerator();
		}

		void IDictionary.Remove(object key)
		{
			if (key is string text)
			{
				_values.Remove(text);
			}
		}

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)_values).CopyTo(array, index);
		}

		private static Dictionary<string, object> Load()
		{
			try
			{
				using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
				{
					if (!store.FileExists(FileName))
					{
						return new Dictionary<string, object>();
					}
					using (IsolatedStorageFileStream stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
					{
						List<Type> knownTypes = new List<Type>();
						foreach (string name in ReadLine(stream).Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries))
						{
							Type type = FindType(name);
							if (type != null)
							{
								knownTypes.Add(type);
							}
						}
						DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>), knownTypes);
						using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = false }))
						{
							return (Dictionary<string, object>)serializer.ReadObject(reader) ?? new Dictionary<string, object>();
						}
					}
				}
			}
			catch (Exception ex) when (ex is IOException || ex is SerializationException || ex is XmlException || ex is IsolatedStorageException || ex is InvalidCastException)
			{
				Console.WriteLine("[phone] The application settings could not be read and start empty: " + ex.Message);
				return new Dictionary<string, object>();
			}
		}

		private static string ReadLine(Stream stream)
		{
			List<byte> bytes = new List<byte>();
			for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte())
			{
				bytes.Add((byte)b);
			}
			return Encoding.UTF8.GetString(bytes.ToArray());
		}

		private static Type FindType(string assemblyQualifiedName)
		{
			Type type = Type.GetType(assemblyQualifiedName, false);
			if (type != null)
			{
				return type;
			}
			int comma = assemblyQualifiedName.IndexOf(',');
			string fullName = comma < 0 ? assemblyQualifiedName : assemblyQualifiedName.Substring(0, comma);
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);
		}

		private static List<Type> KnownTypes(IEnumerable<object> values)
		{
			List<Type> types = new List<Type>();
			foreach (object value in values)
			{
				if (value != null && !types.Contains(value.GetType()))
				{
					types.Add(value.GetType());
				}
			}
			return types;
		}
	}
}
