// Stand-in for the Unity engine's UnityEngine.Resources and TextAsset: reads Resources/<path>.<extension>
// from the folder beside the built program.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private byte[] _bytes;

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			_bytes = bytes;
		}

		public byte[] bytes
		{
			get { return _bytes; }
		}

		/// <summary>The bytes as UTF-8, without a byte order mark.</summary>
		public string text
		{
			get
			{
				string result = Encoding.UTF8.GetString(_bytes);
				return result.Length > 0 && result[0] == '\uFEFF' ? result.Substring(1) : result;
			}
		}
	}

	public static class Resources
	{
		internal static string folder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		/// <summary>Only text assets exist here: any file Resources/path.* (the first by name); null where there is none.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if(systemTypeInstance != typeof(TextAsset))
			{
				return null;
			}
			string full = Path.Combine(folder, path.Replace('\\', '/'));
			string directory = Path.GetDirectoryName(full);
			if(!Directory.Exists(directory))
			{
				return null;
			}
			string[] files = Directory.GetFiles(directory, Path.GetFileName(full) + ".*");
			Array.Sort(files, StringComparer.Ordinal);
			foreach(string file in files)
			{
				if(!file.EndsWith(".meta", StringComparison.Ordinal))
				{
					return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
				}
			}
			return null;
		}
	}
}
