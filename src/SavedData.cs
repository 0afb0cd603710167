using UnityEngine;

/// <summary>
/// A saved text kept in PlayerPrefs under its key as "check:encoded": the text encoded with
/// ObfuscateHelpers.Encode, preceded by the check of that encoded text. Load refuses a value whose
/// check does not match, so a save edited by hand falls back to the defaults.
/// </summary>
public class SavedData
{
	public string decryptedData;

	private const char _separator = ':';

	private SavedData(string data)
	{
		decryptedData = data;
	}

	public static void Save(string data, string key)
	{
		string encoded = data.Encode();

		PlayerPrefs.SetString(key, encoded.CreateCheck() + _separator + encoded);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Null when nothing is saved under the key or when the saved value fails its check.
	/// </summary>
	public static SavedData Load(string key)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			return null;
		}

		string saved = PlayerPrefs.GetString(key);
		int separatorIndex = saved.IndexOf(_separator);

		if (separatorIndex < 0)
		{
			return null;
		}

		string check = saved.Substring(0, separatorIndex);
		string encoded = saved.Substring(separatorIndex + 1);

		if (!check.Equals(encoded.CreateCheck()))
		{
			Debug.Log("Saved data '" + key + "' failed its check and is ignored.");
			return null;
		}

		try
		{
			return new SavedData(encoded.Decode());
		}
		catch (System.FormatException)
		{
			return null;
		}
	}
}
