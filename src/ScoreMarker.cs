/*
 * Drives a marker through Reset, Update and Remove. Reset sets the label and parks the content out
 * of sight in the delay state. Each frame, Update first follows the platform and then advances the
 * current state by SwingGameMain.time. Remove can come at any point after Reset and starts the
 * sink from wherever the content is, so a marker removed mid-rise goes down from its partial
 * height. Update calls RemoveFromContainer only at the end of Hiding.
 */
using UnityEngine;

/// <summary>
/// A flag on a pole with a small label, standing on its platform (x and y are the platform's plus
/// xBase and yBase, kept up to date by its own update while on stage). It rises from behind the
/// platform after a short delay and sinks back when removed, leaving the stage when Done.
/// </summary>
public class ScoreMarker : FContainer
{
	private const float POLE_HEIGHT = 36.0f;
	private const float DELAY = 0.5f;

	public Platform platform;
	public float xBase;
	public float yBase;

	/// <summary>
	/// Holds the pole, flag and label, so the animation can move and fade them together while the
	/// marker's own x and y stay on the platform.
	/// </summary>
	private FContainer _content;
	private FSprite _pole;
	private FSprite _flag;
	private FLabel _label;
	private ScoreMarkerStates _state;
	private float _progress;
	private float _hiddenY;
	private float _hideStartY;

	public ScoreMarker()
	{
		_content = new FContainer();
		AddChild(_content);

		_pole = new FSprite("Blank");
		_pole.anchorY = 0.0f;
		_pole.width = 1.0f;
		_pole.height = POLE_HEIGHT;
		_pole.color = RXColor.GetColorFromHex(0x493432);
		_content.AddChild(_pole);

		_flag = new FSprite("Blank");
		_flag.anchorX = 0.0f;
		_flag.anchorY = 1.0f;
		_flag.x = 0.5f;
		_flag.y = POLE_HEIGHT;
		_flag.width = 10.0f;
		_flag.height = 6.0f;
		_flag.color = RXColor.GetColorFromHex(0xD92E3B);
		_content.AddChild(_flag);

		_label = new FLabel("Font", "");
		_label.scale = 0.35f;
		_label.anchorY = 0.0f;
		_label.y = POLE_HEIGHT + 2.0f;
		_label.color = RXColor.GetColorFromHex(0x493432);
		_content.AddChild(_label);
	}

	public void Reset(string text)
	{
		_label.text = text;
		// Places the top of the label at the marker's origin. For example, the label's bottom sits
		// at POLE_HEIGHT + 2 = 38, so a text 40 units tall at scale 0.35 (14) gives a hidden y of
		// -52.
		_hiddenY = -(_label.y + _label.textRect.height * _label.scale);
		_content.y = _hiddenY;
		_content.alpha = 0.0f;
		_state = ScoreMarkerStates.Delay;
		_progress = 0.0f;
	}

	public void Remove()
	{
		// Repeated calls do not restart the sink, and a marker that is already gone stays gone.
		if (_state == ScoreMarkerStates.Hiding || _state == ScoreMarkerStates.Done)
		{
			return;
		}
		// The sink starts from the current height, which may be partway through Appearing.
		_hideStartY = _content.y;
		_state = ScoreMarkerStates.Hiding;
		_progress = 0.0f;
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		// The update is tied to stage membership, so a marker off stage neither follows its
		// platform nor animates.
		ListenForUpdate(Update);
	}

	public override void HandleRemovedFromStage()
	{
		RemoveListenForUpdate();
		base.HandleRemovedFromStage();
	}

	public void Update()
	{
		float time = SwingGameMain.time;

		if (platform != null)
		{
			x = platform.x + xBase;
			y = platform.y + yBase;
		}

		switch (_state)
		{
			case ScoreMarkerStates.Delay:
				_progress += time;
				if (_progress >= DELAY)
				{
					_state = ScoreMarkerStates.Appearing;
					_progress = 0.0f;
				}
				break;

			case ScoreMarkerStates.Appearing:
				// Times 3 makes the rise last about a third of a second once DELAY has passed.
				_progress = Mathf.Clamp01(_progress + time * 3.0f);
				_content.y = NMMath.Lerp_ease(_hiddenY, 0.0f, _progress, EaseMethods.easeMethodOutBack);
				_content.alpha = _progress;
				if (_progress >= 1.0f)
				{
					_state = ScoreMarkerStates.Idle;
				}
				break;

			case ScoreMarkerStates.Hiding:
				// Times 4 makes the sink last about a quarter of a second.
				_progress = Mathf.Clamp01(_progress + time * 4.0f);
				_content.y = NMMath.Lerp_ease(_hideStartY, _hiddenY, _progress, EaseMethods.easeMethodInBack);
				// Min keeps a marker removed while still fading in from brightening. For example,
				// at alpha 0.3 it stays 0.3 until 1 - progress drops below it.
				_content.alpha = Mathf.Min(_content.alpha, 1.0f - _progress);
				if (_progress >= 1.0f)
				{
					_state = ScoreMarkerStates.Done;
					RemoveFromContainer();
				}
				break;
		}
	}
}
