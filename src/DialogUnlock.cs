/*
 * Picks a random prize character, marks it unlocked and active, saves both records, then plays a
 * short scene of that character swinging by rope from an offscreen platform onto a centred one.
 * Update runs every frame and drives a three-step state machine: Idle waits and plays a drumroll,
 * Swinging checks for the landing, and Landed keeps the player waving under spinning rays. Landing
 * reveals the header, confetti, share button and a full-screen continue button that hides the
 * dialog. While a share is running, Update also advances the social manager until it reports Idle.
 */
using UnityEngine;
using System.Collections.Generic;
using GameBasics;

public class DialogUnlock : Dialog {
    /// <summary>
    /// Filled once in the constructor; each confetti piece on landing takes a random entry.
    /// </summary>
    private List<Color> _confettiColors = new List<Color>();
	private FSprite _rays1;
	private FSprite _rays2;
	private Confetti _confetti;
	private FAtlasElement _confettiElement;
	private FLabel _header;
	private float _headerScale;
	private Platform _platform1;
	private Platform _platform2;
	private Player _player;
	private Rope _rope;
	private FLabel _labelTapToContinue;
	private float _labelTapToContinueScale;

	private DialogUnlockStates _state = DialogUnlockStates.Idle;

	/// <summary>
	/// Seconds until the first wave in the Landed state; after each wave it is reset to a random 3
	/// to 10 seconds.
	/// </summary>
	private float _waveTimer = 0.4f;
	/// <summary>
	/// Idle countdown from 0 to 1 at 0.6 per second, so about 1.67 s before the swing starts.
	/// </summary>
	private float _progress = 0;
	private FButton _buttonContinue;
	private FButtonScale _buttonShare;
	private bool _sharing = false;
	/// <summary>
	/// Grows by 3 per second and drives the share button's periodic wiggle.
	/// </summary>
	private float _buttonShareProgress = 0;

    public DialogUnlock() : base("DialogUnlock") {
		_darkenBackground = true;
		_darkenColor = Defines.DIALOG_DARKEN_COLOR;
			
		_rays1 = new FSprite("Particles/Rays");
		_rays1.shader = FShader.Additive;
		_rays1.scale = 2.5f;
		_rays1.alpha = 0;
		AddChild(_rays1);

		_rays2 = new FSprite("Particles/Rays");
		_rays2.shader = FShader.Additive;
		_rays2.scale = 2.5f;
		_rays2.alpha = 0;
		AddChild(_rays2);

		_header = new FLabel("Font_Big", TextManager.GetInstance().GetText("NEW_CHARACTER"));
		float headerSizeFit = Futile.screen.width - (Defines.GUI_SPACING * 8);
		Effects.ScaleToFitWidth(_header, headerSizeFit);
		// The fitted scale is stored before the header is zeroed, so the landing tween can grow it
		// back to exactly this size.
		_headerScale = _header.scale;
		_header.y = Futile.screen.halfHeight * 0.5f;
		_header.scale = 0;
		_header.alpha = 0;
		AddChild(_header);

		_platform1 = new Platform();
  		_platform1.Reset(20, false);
  		_platform1.Update(0);
		AddChild(_platform1);

		_platform2 = new Platform();
  		_platform2.Reset(6, false);
  		_platform2.Update(0);
		AddChild(_platform2);

        _buttonShare = Effects.CreateBigButton("Button_Red", TextManager.GetInstance().GetText("SHARE"), null);
		_buttonShare.y = -(_buttonShare.sprite.height * 2.5f);
		_buttonShare.scale = 0;
		_buttonShare.isVisible = false;
		AddChild(_buttonShare);

		_player = new Player();
		_player.doSounds = false;
  		CharInfo charInfo = CharacterData.instance.GetRandomPrizeCharacter();
  		_player.Reset(charInfo, 1.3f);
		AddChild(_player);
		
		// Platform1's centre sits half its width past the left screen edge, so its right edge
		// lines up with that edge; platform2 is centred and lowered by half the player's height.
		_platform1.Move(-Futile.screen.halfWidth - (_platform1.width * 0.5f), 10, true);
		_platform2.Move(0, -_player.height * 0.5f, true);

		_rope = new Rope();
		_rope.color = new Color(charInfo.r, charInfo.g, charInfo.b);
		AddChild(_rope);

		_labelTapToContinue = new FLabel("Font", TextManager.GetInstance().GetText("TAP_TO_CONTINUE"));
		Effects.ScaleToFitWidth(_labelTapToContinue, headerSizeFit);
		_labelTapToContinueScale = _labelTapToContinue.scale;
		_labelTapToContinue.color = Color.white;
		_labelTapToContinue.alpha = 0;
		_labelTapToContinue.y = _header.y - (_header.textRect.height * 0.5f) - (_labelTapToContinue.textRect.height * 0.5f) - Defines.GUI_SPACING;
		AddChild(_labelTapToContinue);

        _confetti = new Confetti(50);
        AddChild(_confetti);
        _confettiElement = Futile.atlasManager.GetElementWithName("Blank");

        _confettiColors.Add(Color.red);
        _confettiColors.Add(Color.green);
        _confettiColors.Add(Color.yellow);
        _confettiColors.Add(Color.magenta);
        _confettiColors.Add(RXColor.GetColorFromHex(0xFF8C00)); // orange

		_rope.StartRoping(_player, _platform1);
		_player.StartRoping();
		// The player starts on platform1's right edge, the same point later passed to Swing.
		_player.x = _platform1.x + (_platform1.width * 0.5f);
		_player.y = _platform1.y;

		// Move the player and rope away from the exit point so the player can slide in properly
		float ropeLength = NMMath.calcDistance(
			_platform1.x + (_platform1.width * 0.5f), _platform1.y,
			_platform2.x, _platform2.y) + 10;
		_player.x -= ropeLength;
		Vector2 ropePos = _rope.playerPos;
		// The rope's player end is moved to the shifted attach point so the rope and player start
		// off-screen together.
		ropePos.x = _player.x + _player.attachX;
		ropePos.y = _player.y + _player.attachY;
		_rope.playerPos = ropePos;
		
		// The unlock and active character are saved at construction, before any animation plays,
		// so closing the dialog early keeps them.
		charInfo.unlocked = true;
		CharacterData.instance.Save();
		Settings.instance.activeCharacter = charInfo.characterId;
		Settings.instance.Save();

		// If the user is not logged in, a press only starts the login; _sharing becomes true only
		// on a press made while already logged in.
		_buttonShare.SignalRelease += delegate( FButton button ) { 
            if (SocialManager.instance.IsLoggedIn()) {
               _sharing = true;
            } else {
               SocialManager.instance.LogIn();
            }

			if(_sharing) {
				Go.to(_buttonShare, 0.3f, new TweenConfig().floatProp("scale", 0));
				Go.to(_labelTapToContinue, 0.3f, new TweenConfig().floatProp("scale", 0));

				Stats.instance.skipNextSessionReset = true;
				// The last score gets thousands separators, e.g. 12345 becomes "12,345".
				string text = string.Format(TextManager.GetInstance().GetText("SHARE_TEXT_UNLOCK"), Stats.instance.scoreLast.ToString("#,##0"));
				SocialManager.instance.Share(text, PageGame.screenshotName, SocialManagerMode.Make_New_Screenshot);
			}
		};

        ListenForUpdate(Update);
	}

    public void Update() {
        float dt = SwingGameMain.time;

		_rope.Update(dt);
		// The rope is updated first so the player reads this frame's rope end.
		_player.ropePos = _rope.playerPos;
		_player.Update(dt);
        _confetti.Update(dt, 0);

		if(_sharing) {
			SocialManager.instance.Update(SwingGameMain.time);
			// Once the social manager is back to Idle, the tap label regrows and the flag clears,
			// which stops the pumping.
			if(SocialManager.instance.state == SocialManagerStates.Idle) {
				Go.to(_labelTapToContinue, 0.3f, new TweenConfig().floatProp("scale", _labelTapToContinueScale));
				_sharing = false;
			}
		}
		
		_buttonShareProgress += 3 * dt;
		// With 3 units per second, the integer part mod 6 is 4 or 5 for 2 of every 6 units, so the
		// button wiggles ±4 degrees for about 0.67 s out of every 2 s, with one sine cycle per
		// unit.
		if((int)_buttonShareProgress % 6 > 3) {
			_buttonShare.rotation = Mathf.Sin(_buttonShareProgress * Mathf.PI * 2) * 4;
		}else{
			_buttonShare.rotation = 0;
		}
        
        switch(_state) {
			// Add a delay before playing to allow the animations on the dialog to finish
			case DialogUnlockStates.Idle:
				float prevProgress = _progress;
				_progress += dt * 0.6f;
				// Keeps the rope end pinned to the player while the player waits.
				Vector2 ropePos = _rope.playerPos;
				ropePos.x = _player.x + _player.attachX;
				ropePos.y = _player.y + _player.attachY;
				_rope.playerPos = ropePos;

				// Testing the crossing of 0.35, rather than the level, plays the drumroll exactly
				// once, about 0.58 s in.
				if(prevProgress < 0.35f && _progress >= 0.35f) {
					SoundPlayer.instance.PlaySound("Drumroll");
				}
				if(_progress >= 1) {
					_rope.Swing();
					_player.Swing(_platform1.xBase + (_platform1.width * 0.5f), _platform1.yBase);
					SoundPlayer.instance.PlaySound("Whoosh");
					
					_state = DialogUnlockStates.Swinging;
					_progress = 0;
				}
			break;

			// Swing the player toward the exit platform
			case DialogUnlockStates.Swinging:
				_player.CheckPlatformCollisions(_platform1, _platform2);
				if(_player.state == PlayerStates.Landed){
					SoundPlayer.instance.PlaySound("Score");
					SoundPlayer.instance.PlaySound("Unlock");
					_rope.Remove(1f);
					
					_state = DialogUnlockStates.Landed;
					_progress = 0;
					
					// The scale and alpha tweens share the same delay and duration, so the header
					// pops and fades in together.
					Go.to(_header, 0.3f, new TweenConfig().setDelay(0.1f).floatProp("scale", _headerScale).setEaseType(EaseType.BackOut));
					Go.to(_header, 0.3f, new TweenConfig().setDelay(0.1f).floatProp("alpha", 1).setEaseType(EaseType.Linear));
					Go.to(_rays1, 0.3f, new TweenConfig().floatProp("alpha", 1.5f));
					Go.to(_rays2, 0.3f, new TweenConfig().floatProp("alpha", 1.5f));
					// The tap hint appears only after a 2.5 s delay.
					Go.to(_labelTapToContinue, 0.5f, new TweenConfig().setDelay(2.5f).floatProp("alpha", 1));
					_buttonShare.isVisible = true;
					Go.to(_buttonShare, 0.5f, new TweenConfig().setDelay(0.5f).floatProp("scale", 1).setEaseType(EaseType.BackOut));

					for(int i = 0; i < 50; i++) {
						float x = NMRandom.Range(-Futile.screen.halfWidth * 0.5f, Futile.screen.halfWidth * 0.5f);
						float vX = NMRandom.Range(-Futile.screen.halfHeight * 0.5f, Futile.screen.halfHeight * 0.5f);
						_confetti.AddConfetti(x, vX, _confettiElement, _confettiColors[NMRandom.Int(_confettiColors.Count)]);
					}

					// The continue button exists only after landing and covers the whole screen,
					// so any tap outside the share button dismisses the dialog.
					_buttonContinue = new FButton("Empty");
					_buttonContinue.sprite.width = Futile.screen.width;
					_buttonContinue.sprite.height = Futile.screen.height;					
					AddChild(_buttonContinue);
					// Keeps the share button above the full-screen button.
					_buttonContinue.MoveBehindOtherNode(_buttonShare);

					LocalAchievements.instance.Check(false);

					_buttonContinue.SignalRelease += delegate( FButton button ) {
						// The continue button removes itself before the dialog slides away.
						button.RemoveFromContainer();
						Hide(DialogAnimations.SlideUp);
					};
				}
			break;

			// Do the idle state for the landed player
			case DialogUnlockStates.Landed:
				// Drifts the landed player toward the screen centre, x = 0.
				_player.x = NMMath.Merge(_player.x, 0, 100 * dt);
				_rays1.x = _player.x;
				_rays1.y = _player.y + (_player.height * 0.5f);
				_rays2.x = _rays1.x;
				_rays2.y = _rays1.y;
				// The two ray layers turn in opposite directions, at 20 and 50 degrees per second.
				_rays1.rotation += 20 * dt;
				_rays2.rotation -= 50 * dt;

				_waveTimer -= dt;
				if(_waveTimer < 0) {
					_player.Wave();
					_waveTimer = NMRandom.Range(3f, 10f);
				}
			break;
		}
    }
}
