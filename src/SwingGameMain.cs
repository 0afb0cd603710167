using UnityEngine;

/// <summary>
/// The start of the game: sets up Futile, the data and the sound, then runs the game page.
/// Stages, front to back: stageTransition, stageGui, stageGame, then Futile.stage with the page.
/// </summary>
public class SwingGameMain : MonoBehaviour
{
	public static SwingGameMain instance;

	public static FStage stageGame;
	public static FStage stageGui;
	public static FStage stageTransition;

	/// <summary>
	/// Seconds of the current frame, read by the pages and dialogs.
	/// </summary>
	public static float time;

	public FShader solidShader;

	private PageGame _pageGame;

	private void Start()
	{
		instance = this;

		// Futile comes first: Defines reads Futile.screen when it is first touched.
		gameObject.AddComponent<Futile>();
		Futile.instance.Init(Screen.width, Screen.height);

		Futile.atlasManager.LoadAtlas("Atlases/Game");
		Futile.atlasManager.LoadAtlas("Atlases/Round");
		Futile.atlasManager.LoadFont("Font", "Fonts/Font");
		Futile.atlasManager.LoadFont("Font_Big", "Fonts/Font_Big");
		Futile.atlasManager.LoadFont("Font_Score", "Fonts/Font_Score");

		stageGame = new FStage("Game");
		Futile.AddStage(stageGame);

		stageGui = new FStage("Gui");
		Futile.AddStage(stageGui);

		stageTransition = new FStage("Transition");
		Futile.AddStage(stageTransition);

		solidShader = new FShader("Solid");

		Stats.instance.Load();
		Settings.instance.Load();
		CharacterData.instance.Load();
		FreeGiftManager.instance.Load();

		SoundPlayer.instance.Init();
		SoundPlayer.instance.SetVolume("Sound FXs", Settings.instance.soundFxOn ? 1.0f : 0.0f);

		// OnEnable only initialises an instance it had to create, and instance has made it already.
		AdsManager.instance.Init();
		AdsManager.instance.OnEnable();
		ScoresAndAchievementsManager.instance.Start();

		SoundPlayer.instance.PlayMusic("Music");

		_pageGame = new PageGame();
		Futile.stage.AddChild(_pageGame);
		_pageGame.Start();
	}

	private void Update()
	{
		// This behaviour updates before Futile, which raises the frame's updates.
		time = Time.deltaTime;
	}

	public void Flash()
	{
		FSprite flash = new FSprite("Blank");
		flash.color = Color.white;
		flash.width = Futile.screen.width;
		flash.height = Futile.screen.height;
		flash.alpha = 0.8f;
		stageTransition.AddChild(flash);

		Go.to(flash, 0.4f, new TweenConfig().floatProp("alpha", 0.0f).setEaseType(EaseType.SineOut).removeWhenComplete());
	}

	public void OpenFacebookPageTelbetor()
	{
		Application.OpenURL("https://www.facebook.com/Telbetor");
	}

	public void OpenFacebookPageJalneRen()
	{
		Application.OpenURL("https://www.facebook.com/JalneRen");
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			Save();
		}
		else if (_pageGame != null)
		{
			// Coming back starts a new session, unless a share has just left the app.
			Stats.instance.ResetSessionRecord();
			Stats.instance.Save();
		}
	}

	private void OnApplicationQuit()
	{
		Save();
	}

	private void Save()
	{
		// Nothing was loaded yet, so there is nothing to keep.
		if (_pageGame == null)
		{
			return;
		}

		Stats.instance.Save();
		Settings.instance.Save();
		CharacterData.instance.Save();
		FreeGiftManager.instance.Save();
	}
}
