/*
 * Runs one round of a platform-swinging game as a state machine that Update advances every frame
 * and that TouchStart and TouchStop drive from input. The constructor builds the draw layers and
 * the world scale. StartNewGame lays out the starting ledge and platform. Intro, and
 * StartPrepPlatforms after each landing, add a target platform through AddNewPlatform and pan the
 * camera. Play then moves through Waiting, Roping and Swinging to Landed or Game_Over.
 * _playerPlatform, _lastPlatform, the _oldPlatforms row and the camera offsets are shared by all
 * of these steps; platforms, floaters, blasts and flashes are taken from object pools and put back
 * when they are done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Game : FContainer
{
	/// <summary>
	/// Builds the layers, the pools and the shuffle bags, then derives the world scale so that
	/// widthInTopElements platform top tiles exactly span the screen width. For example, a 1050 px
	/// screen with 25 px tiles gives GAME_SCALE = 1050 / (25 * 21) = 2.0, so GAME_WIDTH is 525 game
	/// units.
	/// </summary>
	public Game () : base()
	{
		// Layers are added back to front: score markers, platforms, the player behind diamonds,
		// diamonds, the player in front, then particles.
		_scoreMarkerLayer = new FContainer();
		_platformStage.AddChild(_scoreMarkerLayer);
		
		_platformLayer = new FContainer ();
		_platformStage.AddChild (_platformLayer);
		
		_playerLayerBack = new FContainer();
		_platformStage.AddChild(_playerLayerBack);
		
		_diamondLayer = new FContainer();
		_platformStage.AddChild(_diamondLayer);
		
		_playerLayerFront = new FContainer ();
		_platformStage.AddChild (_playerLayerFront);
		
		_particleLayer = new FContainer();
		_platformStage.AddChild(_particleLayer);
		
		_player = new Player();
		_rope = new Rope();
		_particleSystem = new ParticleSystems(64, 64);
		_spikes = new Spikes();
		_particleLayer.AddChild(_spikes);
		
		// The values drawn are platform widths in top tiles, since AddNewPlatform multiplies them
		// by Platform.topWidth; 2 has the largest weight.
		_shuffleBagPlatforms = new ShuffleBag<int>();
		_shuffleBagPlatforms.Add(1, 3);
		_shuffleBagPlatforms.Add(2, 7);
		_shuffleBagPlatforms.Add(3, 3);
		_shuffleBagPlatforms.Add(4, 2);
		_shuffleBagPlatforms.Add(5, 1);
		_shuffleBagPlatforms.Add(6, 1);

		// Drawn once per new platform from the fourth one on, to decide whether it carries a
		// diamond.
		_shuffleBagDiamonds = new ShuffleBag<bool>();
		_shuffleBagDiamonds .Add(true, 2);
		_shuffleBagDiamonds .Add(false, 6);
		
		// The values 0 to 3 choose one of the four amplitude pairs in the switch in
		// AddNewPlatform.
		_shuffleBagAmplitudes = new ShuffleBag<int>();
		_shuffleBagAmplitudes.Add(0, 4);
		_shuffleBagAmplitudes.Add(1, 1);
		_shuffleBagAmplitudes.Add(2, 1);
		_shuffleBagAmplitudes.Add(3, 1);

		FAtlasElement platformTopElem = Futile.atlasManager.GetElementWithName("Platform_Top");

		// Every other size below is in game units, obtained by dividing screen pixels by this
		// scale.
		Defines.GAME_SCALE = Futile.screen.width / (platformTopElem.sourceRect.width * widthInTopElements);
		Defines.GAME_SCALE_INV = 1.0f / Defines.GAME_SCALE;
		Defines.GAME_WIDTH = Futile.screen.width * Defines.GAME_SCALE_INV;
		Defines.GAME_HEIGHT = Futile.screen.height * Defines.GAME_SCALE_INV;
		Defines.GAME_HALF_WIDTH = Defines.GAME_WIDTH * 0.5f;
		Defines.GAME_HALF_HEIGHT = Defines.GAME_HEIGHT * 0.5f;

		_platformStage.scale = Defines.GAME_SCALE;
	}
	
	/// <summary>
	/// Returns every live floater and platform to its pool and empties the row behind the target.
	/// Both loops end only because PutObject takes the item out of the pool's objects list.
	/// </summary>
	public void CleanUp()
	{
		while (_floaters.objects.Count != 0) {
			Floater floater = _floaters.objects[0];
			floater.RemoveFromContainer();
			_floaters.PutObject(floater);
		}
		
		while (_platforms.objects.Count > 0) {
			Platform platform = _platforms.objects.GetLastItem();
			platform.Destroy();
			platform.RemoveFromContainer();
			_platforms.PutObject(platform);
		}

		_oldPlatforms.Clear ();


		_rope.isVisible = false;
	}
	
	/// <summary>
	/// Resets the per-game state and builds two platforms: a 3-tile start platform at the origin,
	/// and a screen-wide ledge to its left. The start platform is both _playerPlatform and
	/// _lastPlatform until Intro adds the first real target.
	/// </summary>
	public void StartNewGame()
	{

		Stats.instance.ResetForNewGame();

		// The rope and player are added only the first time; later games reuse them where they
		// already are.
		if (_player.stage == null) {
			_playerLayerFront.AddChild (_rope);
			_playerLayerFront.AddChild (_player);
		}

		CleanUp ();
		
		_offsetX = 0;
		_offsetY = 0;
		x = 0;
		y = 0;
		
		_shaking = false;
		_shakeTime = 0.0f;
		_shakeAmount = 4.0f;
		_platformStage.x = 0.0f;
		_platformStage.y = 0.0f;
		
		_touched = false;
		_perfectsInARow = 0;
		
		Platform platform = _platforms.GetObject();
		platform.platformId = 1;
		platform.Reset(3, false);
		platform.Move(0.0f, 0.0f, true);
		platform.HideLeftInset(true);
		_platformLayer.AddChild(platform);

		Platform platform2 = _platforms.GetObject();
		// The left ledge gets id 0; the start platform keeps its id 1.
		platform2.platformId = 0;
		platform2.Reset(widthInTopElements, false);
		// Positions are platform centres, so moving the ledge by half of each width makes its
		// right edge meet the start platform's left edge.
		platform2.Move(-platform.width * 0.5f - platform2.width * 0.5f, platform.yBase, true);
		platform2.HideRightInset(true);
		_platformLayer.AddChild(platform2);
		
		_oldPlatforms.Add(platform2);
		// The ledge goes straight into the row; the start platform joins it inside AddNewPlatform.
		_oldPlatformsTotalWidth = platform2.width;
		
		_playerPlatform = platform;
		_lastPlatform = platform;
		
		CharInfo charInfo = CharacterData.instance.GetCharInfo(CharacterData.instance.GetActiveCharacter());
		charInfo.used++;
		CharacterData.instance.Save();
		
		_player.Reset(charInfo, 0.9f);
		// Places the player at the right edge of the start platform, the side that faces the next
		// target.
		_player.x = platform.x + platform.width * 0.5f - _player.width * 0.5f;
		_player.y = platform.y;
		_rope.color = new Color(charInfo.r, charInfo.g, charInfo.b);
		
		// Counts the two starting platforms, so in AddNewPlatform a value of 2 means the first
		// generated target.
		_nrOfPlatformsCreated = 2;
	}
	
	/// <summary>
	/// Shows the tutorial if it is needed, adds the first target and starts the camera pan. The
	/// tutorial stays hidden at scale 0 until the rope slows down during the first throw.
	/// </summary>
	public void Intro()
	{
		if (_tutorial == null) {
			_tutorial = new Tutorial();
			_tutorial.y = Futile.screen.halfHeight * 0.5f;
			
			_tutorialArrow = new TutorialArrow("Blank", 100.0f, 20.0f, 50);
		}
		
		_tutorial.scale = 0.0f;
		_showTutorial = true;
		_tutorialProgress = 0.0f;
		_gameStarted = false;
		_ropeSpeedFraction = 1.0f;
		
		SwingGameMain.stageGui.AddChild(_tutorial);
		_particleLayer.AddChild(_tutorialArrow);
		_tutorialArrow.alpha = 0.0f;
		_tutorialArrow.Reset();
		_tutorialArrow.x = _playerPlatform.xBase + _playerPlatform.width * 0.5f;
		_tutorialArrow.y = _playerPlatform.yBase;
		
		// _showTutorial has to be settled before AddNewPlatform, which then forces a fixed size
		// and position for the first target.
		if (Stats.instance.scoreRecord >= 7 && Stats.instance.mostRecentScore > 0) {
			_showTutorial = false;
		}
		
		AddNewPlatform();
		
		_prepStartOffsetX = _offsetX;
		_prepStartOffsetY = _offsetY;
		// The end offset centres the midpoint of the two platforms on screen, in pixels. For
		// example, xBase values 0 and 200 at scale 2 give -(0 + 400) * 0.5 = -200.
		_prepEndOffsetX = -(_playerPlatform.xBase * Defines.GAME_SCALE + _lastPlatform.xBase * Defines.GAME_SCALE) * 0.5f;
		_prepEndOffsetY = -(_playerPlatform.yBase * Defines.GAME_SCALE + _lastPlatform.yBase * Defines.GAME_SCALE) * 0.5f;
		state = GameStates.Prep_Platforms;
		_progress = 0.0f;
		
		_player.Shift(_playerPlatform.xBase + _playerPlatform.width * 0.5f - _player.width * 0.5f - 2.0f);
	}
	
	/// <summary>
	/// Runs after each landing. The target becomes the standing platform, the player walks to its
	/// right edge, and a new target plus the camera pan are set up as in Intro.
	/// </summary>
	public void StartPrepPlatforms()
	{
		_playerPlatform = _lastPlatform;
		_player.y = _lastPlatform.y;
		_player.Shift(_playerPlatform.xBase + _playerPlatform.width * 0.5f - _player.width * 0.5f - 2.0f);
		
		AddNewPlatform();
		
		_prepStartOffsetX = _offsetX;
		_prepStartOffsetY = _offsetY;
		_prepEndOffsetX = -(_playerPlatform.xBase * Defines.GAME_SCALE + _lastPlatform.xBase * Defines.GAME_SCALE) * 0.5f;
		_prepEndOffsetY = -(_playerPlatform.yBase * Defines.GAME_SCALE + _lastPlatform.yBase * Defines.GAME_SCALE) * 0.5f;
		state = GameStates.Prep_Platforms;
		_progress = 0.0f;
	}
	
	/// <summary>
	/// Only sets the state; unlike StartRoping, it neither resets nor shows the rope.
	/// </summary>
	public void StartPlaying()
	{
		_state = GameStates.Roping;
	}

	/// <summary>
	/// In Tap mode, a finger still held when the pan ends starts the rope at once; otherwise the
	/// game waits, and _progress then times the automatic start in Update.
	/// </summary>
	private void StartWaiting()
	{
		if (Settings.instance.controlMethod == ControlMethods.Tap) {
			if (_touched) {
				StartRoping();
			} else {
				_state = GameStates.Waiting;
				_progress = 0.0f;
			}
		} else {
			_state = GameStates.Waiting;
			_progress = 0.0f;
		}
	}
	
	/// <summary>
	/// Anchors a fresh rope between the player and the standing platform. It records the camera
	/// offset so that swinging can pan back to it, and stops the target from moving while the rope
	/// is thrown.
	/// </summary>
	private void StartRoping()
	{
		_rope.isVisible = true;
		_rope.Reset();
		_rope.StartRoping(_player, _playerPlatform);
		_player.StartRoping();
		_ropingStartOffsetX = _offsetX;
		
		_state = GameStates.Roping;
		
		_lastPlatform.SetAmplitudes(0.0f, 0.0f);
	}
	
	/// <summary>
	/// The player swings around the top of the standing platform's right edge. Removing and
	/// re-adding the player puts it on top of the front layer; _descentStarted lets Update move it
	/// to the back layer halfway through the swing.
	/// </summary>
	private void StartSwinging()
	{
		_rope.Swing();
		_player.Swing(_playerPlatform.xBase + _playerPlatform.width * 0.5f, _playerPlatform.yBase);
		
		_player.RemoveFromContainer();
		_playerLayerFront.AddChild(_player);
		
		_swingingStartOffsetX = _offsetX;
		
		SoundPlayer.instance.PlaySound("Whoosh");
		
		_descentStarted = false;
		_state = GameStates.Swinging;
	}
	
	/// <summary>
	/// In Tap mode, a press during Waiting starts the rope early. In the other mode, a press during
	/// Roping starts the swing.
	/// </summary>
	public void TouchStart(Vector2 pos)
	{
		_touched = true;
		
		if (Settings.instance.controlMethod == ControlMethods.Tap) {
			if (_state == GameStates.Waiting) {
				_gameStarted = true;
				StartRoping();
			}
		} else {
			if (_state == GameStates.Roping) {
				// A player who has never scored cannot swing while the rope is at full speed, so
				// the first throw has to wait for the tutorial slowdown.
				if (!(Stats.instance.scoreRecord <= 0 && Stats.instance.scoreGame <= 0 && _ropeSpeedFraction >= 1.0f))
				{
					StartSwinging();
				}
			}
		}
	}
	
	/// <summary>
	/// In Tap mode, holding extends the rope and releasing during Roping swings.
	/// </summary>
	public void TouchStop()
	{
		_touched = false;
		
		if (Settings.instance.controlMethod == ControlMethods.Tap) {
			if (_state == GameStates.Roping) {
				StartSwinging();
			}
		}
	}
	
	/// <summary>
	/// Moves the old target into the row, packs the row, then generates a new target. Its width,
	/// distance and drop depend on score, platform count and the tutorial. It then adds score
	/// markers, a diamond and motion, and drops the leftmost row platform once the row is wider
	/// than the screen.
	/// </summary>
	private void AddNewPlatform()
	{
		_lastPlatform.HideLeftInset(false);
		_lastPlatform.ShiftTops();
		
		_oldPlatforms.Add(_lastPlatform);
		_oldPlatformsTotalWidth += _lastPlatform.width;
		
		// ox starts at the right edge of the old target; each platform is placed so its right edge
		// sits at ox, and ox then steps left by that width, so the row packs flush leftwards.
		float ox = _lastPlatform.x + _lastPlatform.width * 0.5f;
		float oy = _lastPlatform.y;
		for (int n = _oldPlatforms.Count - 1; n >= 0; n--) {
			Platform oldPlatform = _oldPlatforms[n];
			
			oldPlatform.easeMethod = EaseMethods.easeMethodInOutSine;
			oldPlatform.Move(ox - oldPlatform.width * 0.5f, oy, false);
			
			if (n == _oldPlatforms.Count - 2) {
				oldPlatform.HideRightInset(false);
			}
			
			ox = ox - oldPlatform.width;
		}
		
		// The first generated target of a session is 5 tiles wide. A 1-tile draw becomes 2 while
		// the game score is below 1, and a 6-tile draw is replaced by a small random width after
		// 20 platforms.
		int topAmount = Stats.instance.scoreSessionRecord == 0 && _nrOfPlatformsCreated == 2 ? 5 : _shuffleBagPlatforms.Next();
		if (topAmount <= 1 && Stats.instance.scoreGame < 1) {
			topAmount = 2;
		}
		if (topAmount == 6 && _nrOfPlatformsCreated > 20) {
			topAmount = NMRandom.Range(1, 4);
		}
		
		if (_nrOfPlatformsCreated == 2 && _showTutorial) {
			topAmount = 3;
		}
		
		// The centre-to-centre distance is kept between the sum of both widths and the screen
		// width minus both widths. For example, GAME_WIDTH 525 with widths 75 and 50 gives 125 to
		// 400.
		float newWidth = topAmount * Platform.topWidth;
		float minDist = _lastPlatform.width + newWidth;
		float maxDist = Defines.GAME_WIDTH - _lastPlatform.width - newWidth;
		
		float dist = NMRandom.Range(minDist, maxDist);
		// Height is negative, so the new target is always lower; the lowest allowed drop grows by
		// 13 per platform created, up to 140 plus 10 per tile.
		float height = NMRandom.Range(Mathf.Max(-_nrOfPlatformsCreated*13, -140 - topAmount*10), -10);
		
		float ow = _lastPlatform.width;
		// ow and nw are both widths, so dist2 is the gap between the two platforms' edges.
		float nw = newWidth;
		float ld = dist;
		float ow2 = ow*0.5f;
		float nw2 = nw*0.5f;
		
		float dist2 = ld - ow2 - nw2;
		
		// For targets of 1 or 2 tiles, distance and height are drawn again until the gap between
		// edges is at least the drop.
		while (topAmount <= 2 && dist2 < Mathf.Abs(height)) {
			
			dist = NMRandom.Range(minDist, maxDist);
			height = NMRandom.Range(Mathf.Max(-_nrOfPlatformsCreated*13, -150), -10);
			
			ow = _lastPlatform.width;
			nw = newWidth;
			ld = dist;
			ow2 = ow*0.5f;
			nw2 = nw*0.5f;
			
			dist2 = ld - ow2 - nw2;
		};
		
		// Limits long jumps onto 1-tile targets at low scores. At score 0 the limit is 0.24 *
		// GAME_WIDTH; half the time the distance is clamped (never below minDist), otherwise the
		// target widens to 2 tiles and moves half a tile farther. Either way the drop is reduced
		// to 35% but stays at least 15.
		float maxDist1 = Defines.GAME_WIDTH * (Stats.instance.scoreGame + 3) * 0.08f;
		if (dist > maxDist1 && topAmount == 1) {
			if (NMRandom.Int(100) < 50) {
				dist = maxDist1;
				dist = Mathf.Max(dist, minDist);
			} else {
				dist += Platform.topWidth*0.5f;
				topAmount = 2;
			}
			height *= 0.35f;
			if (height > -15.0f) {
				height = -15.0f;
			}
		} else {
			// The same limit applies to 2-tile targets, using 0.09 * (score + 4), and widens them
			// to 3 tiles.
			float maxDist2 = Defines.GAME_WIDTH * (Stats.instance.scoreGame + 4) * 0.09f;
			if (dist > maxDist2 && topAmount == 2) {
				if (NMRandom.Int(100) < 50) {
					dist = maxDist2;
					dist = Mathf.Max(dist, minDist);
				} else {
					dist += Platform.topWidth*0.5f;
					topAmount = 3;
				}
			}
		}
		
		if (topAmount == 1) {
			// Narrow targets get shallower drops at low score: the factor eases from 0.45 at score
			// 0 to 0.8 at score 12, and 0.9 by score 7 for 2 tiles. The drop is never less than
			// 20.
			float factor = NMMath.Lerp_clamp_ease(0.45f, 0.8f, Stats.instance.scoreGame / 12.0f, EaseMethods.easeMethodInCubic);
			height = height * factor;
			if (height > -20.0f) {
				height = -20.0f;
			}
		}
		
		if (topAmount == 2) {
			float factor = NMMath.Lerp_clamp_ease(0.45f, 0.9f, Stats.instance.scoreGame / 7.0f, EaseMethods.easeMethodInCubic);
			height = height * factor;
			if (height > -20.0f) {
				height = -20.0f;
			}
		}
		
		// The tutorial target sits a quarter of the way into the distance range and only 10 below.
		if (_nrOfPlatformsCreated == 2 && _showTutorial) {
			dist = (minDist + (maxDist - minDist) * 0.25f);
			height = -10.0f;
		}
		
		Platform platform = _platforms.GetObject();
		platform.platformId = _nrOfPlatformsCreated;
		platform.Reset(topAmount, true);
		
		float x = _lastPlatform.xBase + dist;
		float y = _lastPlatform.yBase + height;
		platform.easeMethod = EaseMethods.easeMethodOutBack;
		// Starts the platform half a screen below its place and moves it up with an OutBack ease,
		// so it rises into place.
		platform.Move(x, y - Defines.GAME_HALF_HEIGHT, true);
		platform.Move(x, y, false);

		_platformLayer.AddChild(platform);
		_nrOfPlatformsCreated++;
		
		_lastPlatform = platform;
		
		// Markers label the platform that would give the next score, scoreGame + 1; several can
		// apply to one platform.
		if (Stats.instance.scoreGame > 0 && _showTutorial == false) {
			Score friendScore = ScoresAndAchievementsManager.instance.GetFriendScore(Stats.instance.scoreGame + 1);
			if (friendScore != null && NMUtils.HasPrintableCharacters(Futile.atlasManager.GetFontWithName("Font"), friendScore.alias)) {
				_lastPlatform.AddScoreMarker(_scoreMarkerLayer, friendScore.alias);
			}
			
			if ((Stats.instance.scoreGame + 1) == Stats.instance.scoreAverage) {
				_lastPlatform.AddScoreMarker(_scoreMarkerLayer, TextManager.GetInstance().GetText("SCORE_MARKER_AVERAGE_SCORE"));
			}
			
			if ((Stats.instance.scoreGame + 1) == Stats.instance.scorePrevious) {
				_lastPlatform.AddScoreMarker(_scoreMarkerLayer, TextManager.GetInstance().GetText("SCORE_MARKER_PREVIOUS_SCORE"));
			}
			
			if ((Stats.instance.scoreGame + 1) == Stats.instance.scoreSessionRecord) {
				_lastPlatform.AddScoreMarker(_scoreMarkerLayer, TextManager.GetInstance().GetText("SCORE_MARKER_SESSION_RECORD"));
			}
			
			if ((Stats.instance.scoreGame + 1) == Stats.instance.scoreDailyRecord) {
				_lastPlatform.AddScoreMarker(_scoreMarkerLayer, TextManager.GetInstance().GetText("SCORE_MARKER_DAILY_RECORD"));
			}
			
			if ((Stats.instance.scoreGame + 1) == Stats.instance.scoreRecord) {
				_lastPlatform.AddScoreMarker(_scoreMarkerLayer, TextManager.GetInstance().GetText("SCORE_MARKER_OVERALL_RECORD"));
			}
		}
		
		if (_nrOfPlatformsCreated > 3) {
			// From the fourth platform on, a diamond comes from the bag, or with 50% chance on
			// targets of 5 or more tiles while the score is below 10.
			if (_shuffleBagDiamonds.Next() || (Stats.instance.scoreGame < 10 && topAmount >= 5 && NMRandom.Int(100) < 50)) {
				_lastPlatform.AddDiamond(_diamondLayer);
			}
		}
		
		// Only Tap mode gets moving targets, from the sixth platform on; in the other mode every
		// target stays still.
		if (Settings.instance.controlMethod == ControlMethods.Tap) {
			if (_nrOfPlatformsCreated > 5) {
				switch (_shuffleBagAmplitudes.Next())
				{
					case 0: _lastPlatform.SetAmplitudes(0.0f, 0.0f); break;
					case 1: _lastPlatform.SetAmplitudes(0.0f, 50.0f); break;
					case 2: _lastPlatform.SetAmplitudes(50.0f, 0.0f); break;
					case 3: _lastPlatform.SetAmplitudes(50.0f, 50.0f); break;
				}
			}
		} else {
			_lastPlatform.SetAmplitudes(0.0f, 0.0f);
		}
		
		// The leftmost platform is dropped only while the rest of the row still spans more than
		// the screen, and at most one is removed per call.
		if (_oldPlatforms.Count > 0 && _oldPlatformsTotalWidth - _oldPlatforms[0].width > Defines.GAME_WIDTH) {
			Platform removedPlatform = _oldPlatforms[0];
			_oldPlatformsTotalWidth -= removedPlatform.width;
			
			removedPlatform.Destroy();
			
			removedPlatform.RemoveFromContainer();
			_oldPlatforms.Remove(removedPlatform);
			_platforms.PutObject(removedPlatform);
		}
	}
	
	private void AddBlast(float x, float y, Color color, float radiusEnd, float speed)
	{
		Blast blast = _blasts.GetObject();
		blast.x = x;
		blast.y = y;
		blast.color = color;
		blast.speed = speed;
		blast.radiusEnd = radiusEnd;
		_platformStage.AddChild(blast);
	}
	
	/// <summary>
	/// Flashes are released by UpdateBlastsAndFlashes once they report obsolete.
	/// </summary>
	private void AddFlash(float x, float y, Color color, float size)
	{
		Flash flash = _flashes.GetObject();
		flash.x = x;
		flash.y = y;
		flash.color = color;
		flash.size = size;
		_platformStage.AddChild(flash);
	}
	
	/// <summary>
	/// Checks every live platform's idle diamond against a box around the player: half the diamond
	/// plus 0.7 of the player's width across, and half the diamond plus 0.6 of its height up and
	/// down. Each hit counts in Stats and sets off a burst of 20 spikes, 75 units long in random
	/// directions, plus a flash.
	/// </summary>
	private bool CheckDiamondCollisions()
	{
		bool result = false;

		for (int n = 0; n < _platforms.objects.Count; n++) {
			Platform platform = _platforms.objects[n];
			if (platform.HasDiamond()) {
				Diamond diamond = platform.diamond;
				if (diamond.state == DiamondStates.Idle) {
					float dx = Mathf.Abs(diamond.x - _player.x);
					float dy = Mathf.Abs(diamond.y - _player.y);
					if (dx < diamond.width * 0.5f + _player.width * 0.7f && dy < diamond.height * 0.5f + _player.height * 0.6f) {
						diamond.Collect();
						result = true;
						
						Stats.instance.diamondsBalance++;
						Stats.instance.diamondsCollectedGame++;
						Stats.instance.diamondsCollectedTotal++;
						SoundPlayer.instance.PlaySound("Collect");

						float jx = _lastPlatform.x;
						float jy = _lastPlatform.y + _lastPlatform.diamond.yBase;
						Color color = RXColor.GetColorFromHex(0x6d8bff);
						for (int j = 0; j < 20; j++) {
							float a = NMRandom.Float(Mathf.PI * 2.0f);
							_spikes.AddSpikeOn(jx, jy, jx + Mathf.Cos(a) * 75.0f, jy + Mathf.Sin(a) * 75.0f, 1.0f, color);
						}
						
						AddFlash(jx, jy, color, 0.4f);
					}
				}
			}
		}

		return result;
	}
	
	/// <summary>
	/// Shows a "+N" score at the given spot; calling Update(0) positions it before its first drawn
	/// frame.
	/// </summary>
	private void AddFloater(float x, float y, int value)
	{
		Floater floater = _floaters.GetObject();
		floater.Reset();
		floater.x = x;
		floater.y = y;
		floater.text = "+" + value;
		floater.Update(0.0f);
		_particleLayer.AddChild(floater);
	}
	
	/// <summary>
	/// Text floaters use a 0.7 base scale, smaller than the number floaters.
	/// </summary>
	private void AddFloater(float x, float y, string text)
	{
		Floater floater = _floaters.GetObject();
		floater.Reset();
		floater.x = x;
		floater.y = y;
		floater.text = text;
		floater.baseScale = 0.7f;
		floater.Update(0.0f);
		_particleLayer.AddChild(floater);
	}
	
	/// <summary>
	/// Both loops run backwards because PutObject takes finished items out of the list being
	/// walked.
	/// </summary>
	private void UpdateBlastsAndFlashes(float time)
	{
		int blastsCount = _blasts.objects.Count;
		for (int n = blastsCount-1; n >= 0; n--) {
			Blast blast = _blasts.objects[n];
			blast.Update(time);
			
			if (blast.obsolete) {
				blast.Reset();
				blast.RemoveFromContainer();
				_blasts.PutObject(blast);
			}
		}
		
		int flashCount = _flashes.objects.Count;
		for (int n = flashCount-1; n >= 0; n--) {
			Flash flash = _flashes.objects[n];
			flash.Update(time);
			
			if (flash.obsolete) {
				flash.Reset();
				flash.RemoveFromContainer();
				_flashes.PutObject(flash);
			}
		}
	}
	
	public bool touched { get { return _touched; } }
	
	/// <summary>
	/// The public setter lets callers outside this class change state without the Start methods'
	/// setup.
	/// </summary>
	public GameStates state {get{ return _state; } set { _state = value; } }
	public float offsetX { get { return _offsetX; } set { _offsetX = value; } }
	
	/// <summary>
	/// Each frame it updates the platforms, rope and player, handles the current state, applies the
	/// camera offset, ages floaters and effects, and finally applies screen shake, which overrides
	/// the stage position.
	/// </summary>
	public void Update(float time)
	{
		foreach (Platform platform in _platforms.objects) {
			platform.Update(time);
		}
	
		// The speed fraction restarts at 1 every frame and is lowered only on the tutorial's first
		// throw. Past 85% of the measured distance it is cut, and past 95% the rope and player
		// stop until the player releases.
		_ropeSpeedFraction = 1.0f;
		if (_nrOfPlatformsCreated == 3 && _state == GameStates.Roping && _showTutorial) {
			if (_rope.length > _distanceToNextPlatform * 0.85f) {
				_ropeSpeedFraction = NMMath.Merge(_ropeSpeedFraction, 0.1f, 25.0f * time);
			}
			if (_rope.length > _distanceToNextPlatform * 0.95f) {
				_ropeSpeedFraction = 0.0f;
			}
		}
		
		_rope.Update(time * _ropeSpeedFraction);
		_player.ropePos = _rope.playerPos;
		_player.Update(time * _ropeSpeedFraction);
		
		_particleSystem.Update(time, 0.0f, 0.0f);
		
		if (state == GameStates.Roping) {
			
			// While the rope is thrown the player walks left at 175 units per second. Walking past
			// the left end of the row, found as the standing platform's right edge minus the row's
			// total width, ends the game.
			_player.x -= 175.0f * time * _ropeSpeedFraction;
			if (_player.x - (_player.width * 0.5f) < _playerPlatform.xBase + (_playerPlatform.width * 0.5f) - _oldPlatformsTotalWidth) {
				_player.Walkoff();
				Stats.instance.walkedOffBackTotal++;
				_state = GameStates.Game_Over;
				_rope.Swing();
			}
			
			Vector2 ropePos = _rope.playerPos;
			ropePos.x = _player.x + _player.attachX;
			ropePos.y = _player.y + _player.attachY;
			_rope.playerPos = ropePos;
			
			if (NMRandom.Int(100) < 75.0f * _ropeSpeedFraction) {
				ParticleEmitter particleEmitter = _particleSystem.AddParticleEmitter("Particles/Dust", _particleLayer);
				Effects.InitEmitter_Walk_Dust(particleEmitter, _player.GetPosition(), _player.width * 0.2f);
			}
			
			// sx is the screen x of a point three player widths left of the player; once it leaves
			// the left screen edge, the camera pans right by the overshoot.
			float sx = _player.x * Defines.GAME_SCALE + _offsetX - _player.width * 3.0f;
			if (sx < -Futile.screen.halfWidth) {
				float dist = -Futile.screen.halfWidth - sx;
				_offsetX = NMMath.Merge(_offsetX, _offsetX + dist, 10.0f * time * dist);
			}

			// The tutorial grows at 5 per second, reaching full size in 0.2 s, once the rope has
			// slowed below half speed.
			if (_showTutorial && _tutorialProgress < 1.0f && _ropeSpeedFraction < 0.5f) {
				_tutorialProgress += time * 5.0f;
				_tutorialProgress = Mathf.Clamp01(_tutorialProgress);
				_tutorial.scale = NMMath.Lerp_clamp_ease(0.0f, 1.0f, _tutorialProgress, EaseMethods.easeMethodOutBack);
				_tutorialArrow.alpha = _tutorial.scale * 0.65f;
			}
		}
		
		if (_state == GameStates.Prep_Platforms)
		{
			if (_playerPlatform != _lastPlatform) {
				// The pan takes 0.5 s; waiting starts only when it has finished and the player has
				// stopped walking.
				_progress += time * 2.0f;
				_offsetX = NMMath.Lerp_clamp_ease(_prepStartOffsetX, _prepEndOffsetX, _progress, EaseMethods.easeMethodInOutSine);
				_offsetY = NMMath.Lerp_clamp_ease(_prepStartOffsetY, _prepEndOffsetY, _progress, EaseMethods.easeMethodInOutSine);
				
				if (_player.state == PlayerStates.Shifting && NMRandom.Int(100) < 75) {
					ParticleEmitter particleEmitter = _particleSystem.AddParticleEmitter("Particles/Dust", _particleLayer);
					Effects.InitEmitter_Walk_Dust(particleEmitter, _player.GetPosition(), _player.width * 0.2f);
				}
				
				if (_progress >= 1.0f && _player.state != PlayerStates.Shifting) {
					StartWaiting();
				}
			}
		}
		
		// Offset changes made later in this frame, such as during swinging, reach the stage on the
		// next frame.
		_platformStage.x = _offsetX;
		_platformStage.y = _offsetY;
		
		if (state == GameStates.Swinging) {
			
			if (_player.progress <= 1.0f) {
				// Pans back from the offset at swing start to the one recorded when roping began,
				// following the player's swing progress from 0 to 1.
				_offsetX = NMMath.Lerp_ease(_swingingStartOffsetX, _ropingStartOffsetX, _player.progress, EaseMethods.easeMethodInOutCubic);
			}
			
			_player.CheckPlatformCollisions(_playerPlatform, _lastPlatform);
			CheckDiamondCollisions();
			
			if (_player.state == PlayerStates.Landed) {
				int addValue = 1;
				// A landing on the sweet spot scores one more than the current streak: the first
				// perfect gives 2, the second in a row gives 3. A miss resets the streak.
				if (_player.hitIdx == _lastPlatform.sweetSpotIdx) {
					_perfectsInARow++;
					addValue = _perfectsInARow + 1;
					_lastPlatform.BlinkSweetSpot();
				} else {
					_perfectsInARow = 0;
					_lastPlatform.RemoveSweetSpot(0.5f);
				}
				
				if (_lastPlatform.HasDiamond()) {
					// A diamond still idle when the player lands counts as lost.
					if (_lastPlatform.diamond.state == DiamondStates.Idle) {
						_lastPlatform.RemoveDiamond();
						Stats.instance.diamondsLostTotal++;
					}
				}
				
				Stats.instance.scoreGame += addValue;
				AddFloater(_player.x, _player.y + _player.height * 1.1f, addValue);
				if (addValue > 1) {
					AddFloater(_player.x, _player.y + _player.height * 1.1f + 22.0f, TextManager.GetInstance().GetText("PERFECT"));
				}
				
				if (_lastPlatform.HasScoreMarker()) {
					_lastPlatform.RemoveScoreMarker();
				}
				
				ParticleEmitter particleEmitter = _particleSystem.AddParticleEmitter("Particles/Dust", _particleLayer);
				Effects.InitEmitter_Land_Dust(particleEmitter, _player.GetPosition(), _player.width * 0.6f);
				SoundPlayer.instance.PlaySound("Hit", 1.25f, 0.5f);
				SoundPlayer.instance.PlaySound("Score");

				if (addValue > 1) {
					// The unlock sound's pitch rises with the streak, from 1.0 on the first
					// perfect to 1.2 on the sixth.
					float addPitch = NMMath.Lerp(1.0f, 1.2f, (_perfectsInARow - 1) / 5.0f);
					SoundPlayer.instance.PlaySound("Unlock", addPitch, 0.7f);
				}
				
				_rope.Remove(1.0f);
				_state = GameStates.Landed;
				_progress = 0.0f;
			} else if (_player.state == PlayerStates.Crashed) {
				
				if (_lastPlatform.HasScoreMarker()) {
					_lastPlatform.RemoveScoreMarker();
				}

				if (_player.crashedAgainstNextPlatform) {
					// The crack is placed on whichever platform was hit, at 40% of the player's
					// height above the player's position, measured from the platform's y.
					_lastPlatform.AddCrack(-(_lastPlatform.y - _player.y) + _player.height * 0.4f);
				} else {
					_playerPlatform.AddCrack(-(_playerPlatform.y - _player.y) + _player.height * 0.4f);
				}
				
				for (int n = 0; n < 10; n++) {
					ParticleEmitter particleEmitter = _particleSystem.AddParticleEmitter("Particles/Dust", _particleLayer);
					Vector2 pos = new Vector2(_player.x + NMRandom.Range(-20, 20), _player.y + _player.height * 0.5f + NMRandom.Range(-20, 20));
					Effects.InitEmitter_Walk_Dust(particleEmitter, pos, _player.width * 0.5f);
				}
				
				_shaking = true;
				_shakeTime = 0.3f;
				_shakeAmount = 4.0f;
				SwingGameMain.instance.Flash();
				_rope.Remove(5.0f);
				SoundPlayer.instance.PlaySound("Hit");
				
				_state = GameStates.Game_Over;
			}
			
			// After half a turn the player moves to the back layer, so it is drawn behind diamonds
			// while it descends.
			if (!_descentStarted && _rope.swingProgress >= Math.PI) {
				_player.RemoveFromContainer();
				_playerLayerBack.AddChild(_player);
				_descentStarted = true;
			}
			
			// Any swing ends the tutorial; it shrinks at 5 per second and is removed once its
			// scale reaches zero.
			_showTutorial = false;
			if (_tutorialProgress > 0.0f) {
				_tutorialProgress -= time * 5.0f;
				_tutorialProgress = Mathf.Clamp01(_tutorialProgress);
				_tutorial.scale = NMMath.Lerp_clamp_ease(0.0f, 1.0f, _tutorialProgress, EaseMethods.easeMethodOutBack);
				_tutorialArrow.alpha = _tutorial.scale * 0.65f;
			}

			if (_tutorialProgress <= 0.0f && _tutorial.stage != null) {
				_tutorial.RemoveFromContainer();
				_tutorialArrow.RemoveFromContainer();
			}
		}
		
		// Waits half a second after landing before setting up the next target.
		if (state == GameStates.Landed) {
			_progress += time;
			if (_progress > 0.5f) {
				StartPrepPlatforms();
			}
		}
		
		if (state == GameStates.Waiting) {
			if (Settings.instance.controlMethod == ControlMethods.Tap) {
				_progress += time;
				// Tap mode starts the rope on its own after 0.35 s; the distance to the target is
				// measured here for the arrow and for the tutorial slowdown.
				if (_progress >= 0.35f) {
					_distanceToNextPlatform = NMMath.calcDistance(_player.x, _player.y, _lastPlatform.x, _lastPlatform.y);
					_tutorialArrow.radius = _distanceToNextPlatform;
					StartRoping();
				}
			}
		}
		
		if (state == GameStates.Game_Over) {
			if (_player.state == PlayerStates.Walked_Off) {
				// The drop line is fixed relative to the screen: 70% of the game height down,
				// shifted by the camera offset converted back to game units.
				float drop = -Defines.GAME_HEIGHT * 0.7f - _offsetY * Defines.GAME_SCALE_INV;
				if (_player.y > drop) {
					_player.x -= 175.0f * time * _ropeSpeedFraction;
					_player.dropSpeed += 800.0f * time;
					// Falls with 800 units per second squared of gravity while spinning. The shake
					// and flash below fire once, in the frame the player crosses the line, because
					// the outer check needs y above it.
					_player.y -= _player.dropSpeed * time;
					_player.rotation -= 100.0f * time;
					
					float sx = _player.x * Defines.GAME_SCALE + _offsetX - _player.width * 3.0f;
					if (sx < -Futile.screen.halfWidth) {
						float dist = -Futile.screen.halfWidth - sx;
						_offsetX = NMMath.Merge(_offsetX, _offsetX + dist, 10.0f * time * dist);
					}
					
					if (_player.y <= drop) {
						_shaking = true;
						_shakeTime = 0.3f;
						_shakeAmount = 4.0f;
						SwingGameMain.instance.Flash();
						SoundPlayer.instance.PlaySound("Hit");
					}
				}
			}
		}
		
		// Backwards for the same pool-removal reason as in UpdateBlastsAndFlashes.
		for (int n = _floaters.objects.Count - 1; n >= 0; n--) {
			Floater floater = _floaters.objects[n];
			floater.Update(time);
			if (floater.state == FloaterStates.Done) {
				floater.RemoveFromContainer();
				_floaters.PutObject(floater);
			}
		}

		_spikes.Update(time);
		UpdateBlastsAndFlashes(time);
		
		if (_shaking) {
			// Shake jitters the stage by up to _shakeAmount pixels around the camera offset until
			// _shakeTime runs out, then restores the offset.
			if (_shakeTime > 0.0f) {
				_shakeTime -= time;
				_platformStage.x = _offsetX + NMRandom.Range(-_shakeAmount, _shakeAmount);
				_platformStage.y = _offsetY + NMRandom.Range(-_shakeAmount, _shakeAmount);
			} else {
				_shaking = false;
				_platformStage.x = _offsetX;
				_platformStage.y = _offsetY;
			}
		}
	}
	
	/// <summary>
	/// The stage's scale is the world scale and its position is the camera offset, in screen
	/// pixels.
	/// </summary>
	private FStage _platformStage = SwingGameMain.stageGame;
	/// <summary>
	/// The platforms behind the target, ordered left to right, including the one the player stands
	/// on; index 0 is removed first.
	/// </summary>
	private List<Platform> _oldPlatforms = new List<Platform>();
	private ObjectPool<Platform> _platforms = new ObjectPool<Platform>(() => { return new Platform(); });
	private ObjectPool<Floater> _floaters = new ObjectPool<Floater>(() => { return new Floater(); });
	private ObjectPool<Blast> _blasts = new ObjectPool<Blast>(() => { return new Blast(); });
	private ObjectPool<Flash> _flashes = new ObjectPool<Flash>(() => { return new Flash(); });
	private float _shakeAmount = 5.0f;

	private GameStates _state;
	/// <summary>
	/// Shared timer: a 0 to 1 pan fraction in Prep_Platforms, and seconds elapsed in Waiting and
	/// Landed.
	/// </summary>
	private float _progress;
	
	private FContainer _scoreMarkerLayer;
	private FContainer _platformLayer;
	private FContainer _playerLayerBack;
	private FContainer _diamondLayer;
	private FContainer _playerLayerFront;
	private FContainer _particleLayer;

	private ShuffleBag<int> _shuffleBagPlatforms;
	private ShuffleBag<bool> _shuffleBagDiamonds;
	private ShuffleBag<int> _shuffleBagAmplitudes;
	
	private ParticleSystems _particleSystem;
	private Spikes _spikes;
	/// <summary>
	/// Sum of the widths in _oldPlatforms, updated on every add and remove; walk-off and trimming
	/// depend on it.
	/// </summary>
	private float _oldPlatformsTotalWidth;
	
	/// <summary>
	/// Camera offset in screen pixels, not game units.
	/// </summary>
	private float _offsetX;
	private float _offsetY;
	
	/// <summary>
	/// The target being jumped to; _playerPlatform is the one the player stands on.
	/// </summary>
	private Platform _lastPlatform;
	private Platform _playerPlatform;

	private int widthInTopElements = 21;
	private int _nrOfPlatformsCreated;
	/// <summary>
	/// Set only in Tap mode's Waiting state, before the automatic rope start.
	/// </summary>
	private float _distanceToNextPlatform;

	private Player _player;
	private Rope _rope;
	private bool _descentStarted;

	/// <summary>
	/// Multiplies the time for the rope, the player and walking; values below 1 come only from the
	/// tutorial slowdown.
	/// </summary>
	private float _ropeSpeedFraction;
	
	private float _ropingStartOffsetX;
	private float _swingingStartOffsetX;
	
	private float _prepStartOffsetX;
	private float _prepStartOffsetY;
	private float _prepEndOffsetX;
	private float _prepEndOffsetY;
	
	private bool _touched;
	private float _touchedTime;
	private Vector2 _touchOffset;
	
	private bool _shaking;
	private float _shakeTime;
	
	private Tutorial _tutorial;
	private bool _showTutorial;
	private float _tutorialProgress;
	private bool _gameStarted;
	private TutorialArrow _tutorialArrow;
	private GSpineSprite _spineTest;
	private bool _screenshotMade;
	/// <summary>
	/// Consecutive sweet-spot landings; sets both the bonus score and the pitch of the unlock
	/// sound.
	/// </summary>
	private int _perfectsInARow;
}
