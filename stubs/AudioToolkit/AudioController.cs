// Stand-in for ClockStone's Audio Toolkit (AudioController, AudioItem, AudioSubItem, AudioObject): nothing is
// heard; each sound or music it would play is printed with its category's volume ("Sound FXs" for sounds,
// "Music" for music), and it keeps the category volumes and whether music plays or is paused.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class AudioSubItem
{
	public AudioClip Clip;
}

public class AudioItem
{
	public AudioSubItem[] subItems;
}

public class AudioObject
{
	public float volume = 1f;
	public float pitch = 1f;
}

public static class AudioController
{
	private const string SoundCategory = "Sound FXs";
	private const string MusicCategory = "Music";

	private static Dictionary<string, float> _categoryVolumes = new Dictionary<string, float>();
	private static string _musicId;
	private static bool _musicPlaying;
	private static bool _musicPaused;

	static AudioController()
	{
		EngineHost.Resetting += Reset;
	}

	private static void Reset()
	{
		_categoryVolumes.Clear();
		_musicId = null;
		_musicPlaying = false;
		_musicPaused = false;
	}

	public static AudioObject Play(string audioID)
	{
		return Play(audioID, 1f, 0f, 0f);
	}

	public static AudioObject Play(string audioID, float volume, float delay, float startTime)
	{
		Print("Sound: " + audioID, SoundCategory, delay);
		// The returned object is not tied to any sound, so setting its volume or pitch has no
		// effect in this stub, unlike the toolkit, where it controls the playing sound.
		AudioObject audioObject = new AudioObject();
		audioObject.volume = volume;
		return audioObject;
	}

	public static void Stop(string audioID)
	{
		Console.WriteLine("Sound stopped: " + audioID);
	}

	public static AudioObject PlayMusic(string audioID, float volume, float delay, float startTime)
	{
		_musicId = audioID;
		_musicPlaying = true;
		_musicPaused = false;
		Print("Music: " + audioID, MusicCategory, delay);
		AudioObject audioObject = new AudioObject();
		audioObject.volume = volume;
		return audioObject;
	}

	public static void PauseMusic(float fadeOut)
	{
		if(_musicPlaying && !_musicPaused)
		{
			_musicPaused = true;
			Console.WriteLine("Music paused: " + _musicId);
		}
	}

	public static void UnpauseMusic(float fadeIn)
	{
		if(_musicPlaying && _musicPaused)
		{
			_musicPaused = false;
			Console.WriteLine("Music unpaused: " + _musicId);
		}
	}

	public static void StopMusic(float fadeOut)
	{
		if(_musicPlaying)
		{
			Console.WriteLine("Music stopped: " + _musicId);
		}
		_musicPlaying = false;
		_musicPaused = false;
	}

	/// <summary>Pauses everything that plays, the music included.</summary>
	public static void PauseAll(float fadeOut)
	{
		Console.WriteLine("Audio paused");
		PauseMusic(fadeOut);
	}

	public static void UnpauseAll(float fadeIn)
	{
		Console.WriteLine("Audio unpaused");
		UnpauseMusic(fadeIn);
	}

	public static void SetCategoryVolume(string category, float volume)
	{
		_categoryVolumes[category] = volume;
		Console.WriteLine("Volume: " + category + " " + Format(volume));
	}

	/// <summary>1 until set.</summary>
	public static float GetCategoryVolume(string category)
	{
		float volume;
		return _categoryVolumes.TryGetValue(category, out volume) ? volume : 1f;
	}

	/// <summary>No audio items are set up here.</summary>
	public static AudioItem GetAudioItem(string audioID)
	{
		return null;
	}

	private static void Print(string what, string category, float delay)
	{
		string line = what + " (" + category + " volume " + Format(GetCategoryVolume(category));
		if(delay > 0f)
		{
			line += ", delay " + Format(delay);
		}
		Console.WriteLine(line + ")");
	}

	private static string Format(float value)
	{
		return value.ToString(CultureInfo.InvariantCulture);
	}
}
