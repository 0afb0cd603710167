/*
 * Singleton MonoBehaviour that wraps AudioController calls for music, sound effects, volume
 * categories and pausing, and can swap configured audio clips for ogg or wav files found on disk.
 * The instance getter creates its own GameObject, and Init must then run once to attach the
 * AudioSource and AudioListener and choose the folder to scan. ReloadSounds lists that folder and
 * starts one loadFile coroutine for each matching file. Each coroutine derives an item name and a
 * sub-item index from the file name and puts the clip into the matching AudioItem.
 */
using System;
using System.IO;
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
	private static SoundPlayer _instance;

	FileInfo[] files;

	string[] fileTypes = {"ogg", "wav"};

	/// <summary>
	/// the universal sound player object
	/// </summary>
	public GameObject 	_soundPlayerGameObject;

	/// <summary>
	/// the object that plays background music
	/// </summary>
	AudioSource	_soundSource;
	
	string absolutePath = "./";

	static public SoundPlayer instance
	{
		get
		{
			// Lazily builds the host GameObject and records it, so that Init has an object to
			// attach components to.
			if (_instance == null)
			{
				GameObject gameObj = new GameObject("SoundPlayer");
				_instance = gameObj.AddComponent<SoundPlayer>();
				_instance.soundPlayerGameObject = gameObj;
			}
			
			return _instance;
		}
	}

    public GameObject soundPlayerGameObject
	{
		get
		{
			return _soundPlayerGameObject;
		}
		set
		{
			_soundPlayerGameObject = value;
		}
	}

    public void Init()
	{
        _soundSource = _soundPlayerGameObject.AddComponent<AudioSource>();
        _soundPlayerGameObject.AddComponent<AudioListener>();

        // In the editor, files are read from the Assets folder; elsewhere they are read from the
        // working directory.
        if (Application.isEditor)
        {
            absolutePath = "Assets/";
        }
	}

	void ReloadSounds(){
		DirectoryInfo info = new DirectoryInfo(absolutePath);
		files = info.GetFiles();
		foreach (FileInfo file in files) {
			if(ValidFileType(file.FullName)){
				Debug.Log("Start loading " + file.FullName);
				StartCoroutine(loadFile(file.FullName));
			}
		}
	}

	/// <summary>
	/// Matching is by substring anywhere in the full path, not by extension, and any path
	/// containing ".meta" is rejected before the type check.
	/// </summary>
	bool ValidFileType(string filename){
		foreach(string fileType in fileTypes){
			if(filename.IndexOf(".meta") > -1){
				return false;
			} else if(filename.IndexOf(fileType) > -1){
				return true;
			}
		}
		return false;
	}

	bool IsInt(string str){
		int number;
		return int.TryParse(str, out number);
	}

	System.Collections.IEnumerator loadFile(string path) {
		WWW www = new WWW("file://" + path);
		AudioClip myAudioClip = www.audioClip;
		// Polls until the clip is ready, and ends the coroutine quietly if the request reports an
		// error.
		while (!myAudioClip.isReadyToPlay) {
			if (www.error != null) yield break;
			yield return www;			
 		}
		AudioClip clip = www.GetAudioClip(false);
		// Strips the directories and the extension by keeping the second-to-last dot part, so
		// "dir\sfx_jump_2.ogg" gives "sfx_jump_2".
		string[] parts = path.Split('\\');
		clip.name = parts[parts.Length-1];
		parts = clip.name.Split('.');
		clip.name = parts[parts.Length-2];
		parts = clip.name.Split('/');
		clip.name = parts[parts.Length-1];
			
		parts = clip.name.Split('_');
		int number = 0;
		string name = null;



		// With three or more parts, the last part is the index and the two before it form the
		// name: "sfx_jump_2" gives "sfx_jump" and 2, and "a_b_c_1" gives "b_c" and 1. With two
		// parts, "click_3" gives "click" and 3, while "ui_click" gives "ui_click" and 0.
		if(parts.Length > 2){
			if(IsInt(parts[parts.Length-1])){
				number = Convert.ToInt32(parts[parts.Length-1]);
			}
			name = parts[parts.Length-3] + "_" + parts[parts.Length-2];
			Debug.Log("Replacing audio item: " + name + "_" + number);
		} else if(parts.Length > 1){
			if(IsInt(parts[parts.Length-1])){
				number = Convert.ToInt32(parts[parts.Length-1]);
				name = parts[parts.Length-2];
				Debug.Log("Replacing audio item: " + name + "_" + number);
			} else {
				name = parts[parts.Length-2] + "_" + parts[parts.Length-1];
				Debug.Log("Replacing audio item: " + name);
			}
		} else {
			number = 0;
			name = parts[parts.Length-1];
			Debug.Log("Replacing audio item: " + name);
		}

		AudioItem audioItem = AudioController.GetAudioItem(name);
		if(audioItem !=null){
			if(number < audioItem.subItems.Length){
				audioItem.subItems[number].Clip = clip;
				Debug.Log("Replacement succesful!");
			} else {
				Debug.Log("Can't find sub item: " + number);
			}
		} else {
			// Runs when the derived name is not an item: "ui_click" is retried as "ui_click_0",
			// and that item's first sub-item is replaced.
			audioItem = AudioController.GetAudioItem(name + "_" + number);
			
			if(audioItem !=null){
				audioItem.subItems[0].Clip = clip;
				Debug.Log("Replacement succesful!");
			} else
				Debug.Log("Can't find audio item: " + name);
		}
	}

	public void SetVolume(string categoryId,float volume)
    {
        AudioController.SetCategoryVolume(categoryId, volume);
    }


    #region background play methods
	
    public void Pause()
    {
        AudioController.PauseAll(0.5f);
    }
    public void Resume()
    {
        AudioController.UnpauseAll(0.5f);
    }
	
	public void PlayMusic(string soundId, float delay=0)
	{
		AudioController.PlayMusic(soundId, 1, delay, 0);
	}
	
	public void PauseMusic()
	{
		AudioController.PauseMusic(0.5f);
	}
	
	public void ResumeMusic()
	{
		AudioController.UnpauseMusic(0.5f);
	}

	public void StopMusic()
	{
		AudioController.StopMusic(0.5f);
	}

	public void PlaySound(string soundId)
    {
        AudioController.Play(soundId);
    }

    public void StopSound(string soundId)
    {
        AudioController.Stop(soundId);
    }

	public void PlaySound(string soundId, float pitch, float volume=1)
	{
        // Play may return null, and then pitch and volume are left untouched.
        AudioObject audioObject = AudioController.Play(soundId);
		if (audioObject != null)
		{
			audioObject.pitch = pitch;
			audioObject.volume = volume;
		}
	}

    public void PlaySoundDelayed(string soundId, float delay)
    {
        AudioController.Play(soundId, 1, delay, 0);
    }

    public void PlaySoundDelayed(string soundId, float delay, float pitch)
    {
        AudioObject audioObject = AudioController.Play(soundId, 1, delay, 0);
        if (audioObject != null)
        {
            audioObject.pitch = pitch;
        }
    }

    public void SetSoundVolume(float volume)
    {
        AudioController.SetCategoryVolume("Sound FXs",volume);
	}

	public void SetMusicVolume(float volume)
	{
        AudioController.SetCategoryVolume("Music", volume);
	}
	

	#endregion

}
