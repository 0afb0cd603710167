// Stand-in for the Unity engine's media types: UnityEngine.Texture, Texture2D, AudioClip, AudioSource,
// AudioListener and WWW. Nothing is drawn, played or downloaded.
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
		public WWW(string url)
		{
		}

		public AudioClip audioClip
		{
			get { return null; }
		}

		public string error
		{
			get { return null; }
		}

		public AudioClip GetAudioClip(bool threeD)
		{
			return null;
		}
	}
}
