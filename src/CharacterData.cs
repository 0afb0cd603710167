using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Singleton with the characters of Resources/Characters.txt and, saved under "Characters", each
/// one's unlocked, used and record.
/// </summary>
public class CharacterData
{
	static public CharacterData instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new CharacterData();
			}

			return _instance;
		}
	}

	private const string _key = "Characters";
	private const string _resourcePath = "Characters";

	private static CharacterData _instance;

	// The index space (GetCharInfo(int), GetCharacterCount) holds the social-page character (Ninja)
	// at index 0, which the characters dialog gives a row of its own, and then, from index 1 (the
	// dialog's grid), the start character and the diamond characters in the file's order: those
	// are _characters.
	private List<CharInfo> _characters = new List<CharInfo>();
	private List<CharInfo> _allCharacters = new List<CharInfo>();

	public CharacterData()
	{
		ReadCharacters();
	}

	public void Load()
	{
		ReadCharacters();

		SavedData savedData = SavedData.Load(_key);

		if (savedData == null)
		{
			return;
		}

		try
		{
			JsonReader reader = new JsonReader(savedData.decryptedData, new JsonReaderSettings());
			CharInfo[] savedCharacters = reader.Deserialize<CharInfo[]>();

			foreach (CharInfo savedCharacter in savedCharacters)
			{
				CharInfo charInfo = GetCharInfo(savedCharacter.characterId);

				if (charInfo != null)
				{
					charInfo.unlocked = charInfo.unlocked || savedCharacter.unlocked;
					charInfo.used = savedCharacter.used;
					charInfo.record = savedCharacter.record;
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log("" + e);
			ReadCharacters();
		}
	}

	public void Save()
	{
		StringBuilder builder = new StringBuilder();
		JsonWriter writer = new JsonWriter(builder, new JsonWriterSettings());

		writer.Write(_allCharacters.ToArray());

		SavedData.Save(builder.ToString(), _key);
	}

	public int GetCharacterCount()
	{
		return _allCharacters.Count;
	}

	public CharInfo GetCharInfo(int index)
	{
		if (index < 0 || index >= _allCharacters.Count)
		{
			return null;
		}

		return _allCharacters[index];
	}

	public CharInfo GetCharInfo(string characterId)
	{
		foreach (CharInfo charInfo in _allCharacters)
		{
			if (charInfo.characterId.Equals(characterId))
			{
				return charInfo;
			}
		}

		return null;
	}

	/// <summary>
	/// The id of Settings' active character, or the start character's when that id is unknown.
	/// </summary>
	public string GetActiveCharacter()
	{
		string activeCharacter = Settings.instance.activeCharacter;

		if (activeCharacter != null && GetCharInfo(activeCharacter) != null)
		{
			return activeCharacter;
		}

		return _characters[0].characterId;
	}

	public int CountUnlockedCharacters()
	{
		int count = 0;

		foreach (CharInfo charInfo in _allCharacters)
		{
			if (charInfo.unlocked)
			{
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// The unlocked characters and those that diamonds can unlock, so PageGame's
	/// CountUnlockedCharacters() &lt; CountUnlockableCharacters() means some diamond character is
	/// still locked, whether the social-page character is unlocked or not.
	/// </summary>
	public int CountUnlockableCharacters()
	{
		return CountUnlockedCharacters() + CountCharactersLeftToUnlock();
	}

	public int CountCharactersLeftToUnlock()
	{
		return GetPrizeCharacters().Count;
	}

	/// <summary>
	/// A random locked character that diamonds can unlock; null when none is left.
	/// </summary>
	public CharInfo GetRandomPrizeCharacter()
	{
		List<CharInfo> prizeCharacters = GetPrizeCharacters();

		if (prizeCharacters.Count == 0)
		{
			return null;
		}

		return prizeCharacters[NMRandom.Int(prizeCharacters.Count)];
	}

	/// <summary>
	/// Makes a random unlocked character (Ninja too, once unlocked) the active one and saves it.
	/// </summary>
	public void RandomizeCharacter()
	{
		List<CharInfo> unlockedCharacters = new List<CharInfo>();

		foreach (CharInfo charInfo in _allCharacters)
		{
			if (charInfo.unlocked)
			{
				unlockedCharacters.Add(charInfo);
			}
		}

		if (unlockedCharacters.Count == 0)
		{
			return;
		}

		Settings.instance.activeCharacter = unlockedCharacters[NMRandom.Int(unlockedCharacters.Count)].characterId;
		Settings.instance.Save();
	}

	private List<CharInfo> GetPrizeCharacters()
	{
		List<CharInfo> prizeCharacters = new List<CharInfo>();

		foreach (CharInfo charInfo in _characters)
		{
			if (charInfo.unlockable && !charInfo.unlocked)
			{
				prizeCharacters.Add(charInfo);
			}
		}

		return prizeCharacters;
	}

	/// <summary>
	/// Reads Resources/Characters.txt: one character a line, "id r g b unlock" with unlock one of
	/// start (unlocked from the start), diamonds (unlockable with diamonds) or social (unlocked
	/// through the social-page button); # starts a comment line.
	/// </summary>
	private void ReadCharacters()
	{
		_characters.Clear();
		_allCharacters.Clear();

		TextAsset textAsset = (TextAsset)Resources.Load(_resourcePath, typeof(TextAsset));

		if (textAsset == null)
		{
			throw new InvalidOperationException("Resources/" + _resourcePath + " not found.");
		}

		string[] lines = textAsset.text.Split('\n');

		foreach (string rawLine in lines)
		{
			string line = rawLine.Trim();

			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}

			string[] fields = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

			if (fields.Length != 5)
			{
				throw new FormatException("Characters: expected \"id r g b unlock\": " + line);
			}

			CharInfo charInfo = new CharInfo();
			charInfo.characterId = fields[0];
			charInfo.r = float.Parse(fields[1], CultureInfo.InvariantCulture);
			charInfo.g = float.Parse(fields[2], CultureInfo.InvariantCulture);
			charInfo.b = float.Parse(fields[3], CultureInfo.InvariantCulture);

			switch (fields[4])
			{
				case "start":
					charInfo.unlocked = true;
					_characters.Add(charInfo);
					break;

				case "diamonds":
					charInfo.unlockable = true;
					_characters.Add(charInfo);
					break;

				case "social":
					_allCharacters.Insert(0, charInfo);
					continue;

				default:
					throw new FormatException("Characters: unknown unlock \"" + fields[4] + "\": " + line);
			}

			_allCharacters.Add(charInfo);
		}
	}
}
