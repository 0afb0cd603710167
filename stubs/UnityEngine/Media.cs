// Stand-in for the Unity engine's media types: UnityEngine.Texture, Texture2D, AudioClip, AudioSource,
// AudioListener and WWW. Nothing is drawn, played or downloaded; they hold what is named on them.
using System.IO;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class AudioClip : Object
	{
		internal AudioClip(string name)
		{
			this.name = name;
		}

		/// <summary>Clips are whole as soon as they exist.</summary>
		public bool isReadyToPlay
		{
			get { return true; }
		}
	}

	public class AudioSource : Behaviour
	{
	}

	public class AudioListener : Behaviour
	{
	}

	public class WWW
	{
		private string _url;
		private AudioClip _audioClip;

		public WWW(string url)
		{
			_url = url;
		}

		/// <summary>A clip named after the address's file.</summary>
		public AudioClip audioClip
		{
			get
			{
				if(_audioClip == null)
				{
					_audioClip = new AudioClip(Path.GetFileName(_url));
				}
				return _audioClip;
			}
		}

		public AudioClip GetAudioClip(bool threeD)
		{
			return audioClip;
		}
	}
}
