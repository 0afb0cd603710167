using UnityEngine;

/// <summary>
/// A score text that pops in, rises and fades, then reports FloaterStates.Done.
/// </summary>
public class Floater : FContainer
{
	private const float LIFETIME = 1.0f;
	private const float RISE = 20.0f;

	private FLabel _label;
	private FloaterStates _state;
	private float _progress;

	public float baseScale;

	public Floater()
	{
		_label = new FLabel("Font", "");
		_label.scale = 0.5f;
		_label.color = RXColor.GetColorFromHex(0x493432);
		AddChild(_label);

		Reset();
	}

	public void Reset()
	{
		_state = FloaterStates.Appearing;
		_progress = 0.0f;
		baseScale = 1.0f;
		scale = 0.0f;
		alpha = 1.0f;
		_label.y = 0.0f;
	}

	public string text
	{
		get { return _label.text; }
		set { _label.text = value; }
	}

	public FloaterStates state { get { return _state; } }

	public void Update(float time)
	{
		if (_state == FloaterStates.Done)
		{
			return;
		}

		_progress += time / LIFETIME;

		// Pops in over the first fifth, rises all along and fades over the second half.
		scale = baseScale * NMMath.Lerp_clamp_ease(0.0f, 1.0f, _progress * 5.0f, EaseMethods.easeMethodOutBack);
		_label.y = NMMath.Lerp_clamp_ease(0.0f, RISE, _progress, EaseMethods.easeMethodOutQuad);
		alpha = Mathf.Clamp01((1.0f - _progress) * 2.0f);

		if (_progress >= 0.2f)
		{
			_state = FloaterStates.Floating;
		}
		if (_progress >= 1.0f)
		{
			_state = FloaterStates.Done;
		}
	}
}
