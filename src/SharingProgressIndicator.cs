using UnityEngine;

/// <summary>
/// The spinner shown while a share is prepared: dots circling the centre over a dark backdrop.
/// It starts invisible; the social manager fades it in and out.
/// </summary>
public class SharingProgressIndicator : FContainer
{
	private const int NR_OF_DOTS = 8;
	private const float RADIUS = 30.0f;
	private const float DOT_SIZE = 10.0f;
	private const float SPEED = 360.0f;

	private FContainer _spinner;

	public SharingProgressIndicator()
	{
		FSprite background = new FSprite("Blank");
		background.color = Color.black;
		background.alpha = 0.5f;
		background.width = Futile.screen.width * 1.1f;
		background.height = Futile.screen.height * 1.1f;
		AddChild(background);

		_spinner = new FContainer();
		AddChild(_spinner);

		for (int i = 0; i < NR_OF_DOTS; i++)
		{
			float angle = i * Mathf.PI * 2.0f / NR_OF_DOTS;

			FSprite dot = new FSprite("Blank");
			dot.color = Color.white;
			dot.width = DOT_SIZE;
			dot.height = DOT_SIZE;
			dot.x = Mathf.Cos(angle) * RADIUS;
			dot.y = Mathf.Sin(angle) * RADIUS;
			// The dots fade along the circle so the turning shows.
			dot.alpha = 1.0f - (float)i / NR_OF_DOTS;
			_spinner.AddChild(dot);
		}

		alpha = 0.0f;

		ListenForUpdate(HandleUpdate);
	}

	private void HandleUpdate()
	{
		_spinner.rotation = (_spinner.rotation + SPEED * SwingGameMain.time) % 360.0f;
	}
}
