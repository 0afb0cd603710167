// Stand-in for the Unity engine's UnityEngine.PlayerPrefs: typed key/value pairs kept in the JSON file
// persistentDataPath/PlayerPrefs.json, read on first use and written on every change and on Save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		public const string FileName = "PlayerPrefs.json";

		private class PrefsFile
		{
			public Dictionary<string, string> strings = new Dictionary<string, string>();
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
		}

		private static readonly JsonSerializerOptions _options = new JsonSerializerOptions
		{
			IncludeFields = true,
			WriteIndented = true,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
		};

		// Each value is a string, an int or a float; a key has one type at a time.
		private static Dictionary<string, object> _values;
		private static string _path;

		private static string path
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		private static Dictionary<string, object> values
		{
			get
			{
				if(_values == null || _path != path)
				{
					Load();
				}
				return _values;
			}
		}

		private static void Load()
		{
			_path = path;
			_values = new Dictionary<string, object>();
			if(!File.Exists(_path))
			{
				return;
			}
			PrefsFile file;
			try
			{
				file = JsonSerializer.Deserialize<PrefsFile>(File.ReadAllText(_path), _options);
			}
			catch(JsonException)
			{
				Console.WriteLine("PlayerPrefs: " + _path + " is unreadable; starting empty");
				return;
			}
			if(file == null)
			{
				return;
			}
			foreach(KeyValuePair<string, string> pair in file.strings ?? new Dictionary<string, string>())
			{
				_values[pair.Key] = pair.Value;
			}
			foreach(KeyValuePair<string, int> pair in file.ints ?? new Dictionary<string, int>())
			{
				_values[pair.Key] = pair.Value;
			}
			foreach(KeyValuePair<string, float> pair in file.floats ?? new Dictionary<string, float>())
			{
				_values[pair.Key] = pair.Value;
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
			PrefsFile file = new PrefsFile();
			foreach(KeyValuePair<string, object> pair in values)
			{
				if(pair.Value is string)
				{
					file.strings[pair.Key] = (string)pair.Value;
				}
				else if(pair.Value is int)
				{
					file.ints[pair.Key] = (int)pair.Value;
				}
				else
				{
					file.floats[pair.Key] = (float)pair.Value;
				}
			}
			Directory.CreateDirectory(Path.GetDirectoryName(_path));
			File.WriteAllText(_path, JsonSerializer.Serialize(file, _options));
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if(values.Remove(key))
			{
				Save();
			}
		}

		public static void DeleteAll()
		{
			values.Clear();
			Save();
		}

		public static string GetString(string key, string defaultValue)
		{
			object value;
			return values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		public static void SetString(string key, string value)
		{
			values[key] = value ?? string.Empty;
			Save();
		}

		public static int GetInt(string key, int defaultValue)
		{
			object value;
			return values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value;
			Save();
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object value;
			return values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static void SetFloat(string key, float value)
		{
			values[key] = value;
			Save();
		}
	}
}
