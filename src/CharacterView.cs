/*
 * Builds a horizontal spacer that previews one character as a faint background, a platform, an
 * animated player and, if the character is locked, a lock sprite. The constructor stacks these
 * layers, Update advances the player and makes it wave at random intervals, and Unlock fades the
 * lock, restores the player and platform, and saves the unlocked state.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;

using JsonFx.Json;
using GoKit;

///////////////////////////
// CharacterView
///////////////////////////

public class CharacterView : FSpacer {

	private CharInfo _charInfo;
	private Player _player;
	private FSprite _platform;
	private float _waveTimer;
	private FSprite _lock;
	public FNode additionalControl;

	public CharacterView (CharInfo charInfo) : base (FSpacerType.Horizontal, false) {

		marginTop = Defines.GUI_SPACING * 1.0f;
		marginBottom = Defines.GUI_SPACING * 1.0f;
		marginLeft = Defines.GUI_SPACING * 1.0f;
		marginRight = Defines.GUI_SPACING * 1.0f;

		spacing = Defines.GUI_SPACING;

		autoUpdate = false;

		_charInfo = charInfo;

		// Create sprite layers from bottom-up
		FSprite charBg = new FSprite("Character_Preview");
		charBg.color = Color.black;
		charBg.alpha = 0.1f;
		AddChild(charBg);

		// update height
		UpdatePositions();

		// A record of 50 or more earns the gold platform.
		_platform = new FSprite (charInfo.record >= 50 ? "Platform_Preview_Gold" : "Platform_Preview");
		_platform.anchorY = 0.0f;
		_platform.y = -charBg.height * 0.5f;
		AddStaticChild (_platform);

		_player = new Player ();
		_player.Reset (_charInfo, 1.0f);
		_player.y = -charBg.height * 0.5f + 10;
		_player.Idle ();
		AddStaticChild (_player);

		if (!charInfo.unlocked) {
			_player.Lock();

			_platform.color = Color.black;

			_lock = new FSprite("Lock");
			_lock.anchorY = 0.0f;
			_lock.y = _player.y + 8;
			AddStaticChild(_lock);
		}

		// Update player in here to update to player each frame from spacer.
		Update(0.0f);
	}

	public void Update (float time) {

		_player.Update (time);

		// The timer starts at zero, so the constructor's Update(0) does not wave; the first
		// positive time step does.
		_waveTimer -= time;
		if (_waveTimer < 0.0f) {
			_player.Wave();
			// After each wave, the next one comes 3 to 10 seconds later.
			_waveTimer = NMRandom.Range(3.0f,10.0f);
		}
	}

	public void Select () {
		// Wave when player selects us
		_waveTimer = 0.0f;
	}

	public CharInfo charInfo {
		get {
			return _charInfo;
		}
	}

	public void Unlock () {

		if (_lock != null) {
			Go.to (_lock, 0.3f, new TweenConfig().setDelay (0.25f).floatProp ("alpha", 0.0f, false));
		}
		// This delay equals the lock tween's delay, so the player brightens as the lock starts
		// fading.
		Futile.instance.StartDelayedCallback (UnlockPlayer, 0.25f);

		// The flag is saved at once, before the delayed visual unlock runs.
		charInfo.unlocked = true;
		CharacterData.instance.Save ();
	}

	public void UnlockPlayer () {
		_player.Unlock ();
		_platform.color = Color.white;
	}
}
