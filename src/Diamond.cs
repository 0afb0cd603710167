using UnityEngine;

/// <summary>
/// A diamond floating above its platform (x and y are the platform's plus xBase and yBase, kept up
/// to date by its own update while on stage). Collected it flies off, dropped it falls; either way
/// it leaves the stage when Done.
/// </summary>
public class Diamond : FContainer
{
	public Platform platform;
	public float xBase;
	public float yBase;

	private FSprite _sprite;
	private DiamondStates _state;
	private float _progress;
	private float _bobPhase;
	private float _speedY;

	public Diamond()
	{
		_sprite = new FSprite("Diamond");
		_sprite.scale = 0.75f;
		AddChild(_sprite);

		Reset();
	}

	public DiamondStates state { get { return _state; } }
	public float width { get { return _sprite.width; } }
	public float height { get { return _sprite.height; } }

	public void Reset()
	{
		_state = DiamondStates.Idle;
		_progress = 0.0f;
		_speedY = 0.0f;
		_sprite.y = 0.0f;
		scale = 1.0f;
		alpha = 1.0f;
		rotation = 0.0f;
	}

	public void Collect()
	{
		_state = DiamondStates.Disappearing;
		_progress = 0.0f;
	}

	public void Drop()
	{
		_state = DiamondStates.Dropping;
		_progress = 0.0f;
		_speedY = 0.0f;
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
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

		switch (_state)
		{
			case DiamondStates.Idle:
				if (platform != null)
				{
					x = platform.x + xBase;
					y = platform.y + yBase;
				}
				_bobPhase += time * 3.0f;
				_sprite.y = Mathf.Sin(_bobPhase) * 1.5f;
				break;

			case DiamondStates.Disappearing:
				_progress += time * 3.0f;
				y += 60.0f * time;
				scale = NMMath.Lerp_clamp_ease(1.0f, 2.0f, _progress, EaseMethods.easeMethodOutCubic);
				alpha = Mathf.Clamp01(1.0f - _progress);
				if (_progress >= 1.0f)
				{
					Finish();
				}
				break;

			case DiamondStates.Dropping:
				_progress += time * 2.0f;
				_speedY += 500.0f * time;
				y -= _speedY * time;
				rotation += 200.0f * time;
				alpha = Mathf.Clamp01(1.0f - _progress);
				if (_progress >= 1.0f)
				{
					Finish();
				}
				break;
		}
	}

	private void Finish()
	{
		_state = DiamondStates.Done;
		RemoveFromContainer();
	}
}
