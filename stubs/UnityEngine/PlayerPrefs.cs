// Stand-in for the Unity engine's UnityEngine.PlayerPrefs: string values by key, kept in the JSON file
// persistentDataPath/PlayerPrefs.json, read on first use and written on every change and on Save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		public const string FileName = "PlayerPrefs.json";

		private static readonly JsonSerializerOptions _options = new JsonSerializerOptions
		{
			WriteIndented = true,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
		};

		private static Dictionary<string, string> _values;
		private static string _path;

		private static string path
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		private static Dictionary<string, string> values
		{
			get
			{
				if (_values == null || _path != path)
				{
					Load();
				}
				return _values;
			}
		}

		private static void Load()
		{
			_path = path;
			_values = new Dictionary<string, string>();
			if (!File.Exists(_path))
			{
				return;
			}
			try
			{
				_values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_path), _options) ?? _values;
			}
			catch (JsonException)
			{
				Console.WriteLine("PlayerPrefs: " + _path + " is unreadable; starting empty");
			}
		}

		/// <summary>Drops what was read, so the next use reads the file again (EngineHost.Reset).</summary>
		internal static void Forget()
		{
			_values = null;
			_path = null;
		}

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonSerializer.Serialize(values, _options));
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public static string GetString(string key)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : string.Empty;
		}

		public static void SetString(string key, string value)
		{
			values[key] = value ?? string.Empty;
			Save();
		}
	}
}
