using System;
using System.Text;
using JsonFx.Json;

/// <summary>
/// Singleton with the player's choices, saved as JSON like Stats. Load swaps in a new object.
/// </summary>
public class Settings
{
	static public Settings instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Settings();
			}

			return _instance;
		}
	}

	private const string _key = "Settings";

	private static Settings _instance;

	public ControlMethods	controlMethod		= ControlMethods.Tap;
	public bool				randomizeCharacter;
	public string			activeCharacter		= "Rookie";
	public bool				remindersOn;
	public bool				soundFxOn			= true;

	public Settings()
	{
	}

	public void Load()
	{
		SavedData savedData = SavedData.Load(_key);

		if (savedData != null)
		{
			try
			{
				JsonReader reader = new JsonReader(savedData.decryptedData, new JsonReaderSettings());
				_instance = reader.Deserialize<Settings>();
			}
			catch (Exception e)
			{
				UnityEngine.Debug.Log("" + e);
				_instance = new Settings();
			}
		}
		else
		{
			_instance = new Settings();
		}
	}

	public void Save()
	{
		StringBuilder builder = new StringBuilder();
		JsonWriter writer = new JsonWriter(builder, new JsonWriterSettings());

		// Writes the singleton, so Save on an outdated reference still stores the current choices.
		writer.Write(_instance);

		SavedData.Save(builder.ToString(), _key);
	}
}
