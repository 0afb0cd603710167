using UnityEngine;

/// <summary>
/// The sky behind the game, in screen units: a full-screen colour per background and two rows of
/// blocks near the bottom that scroll slower than the camera (parallax), wrapping around.
/// </summary>
public class Background : FContainer
{
	public static int nrOfBackgrounds = 4;

	private static uint[] _skyColors = { 0x9ED8E6, 0xF6D1A5, 0xB3E2C4, 0xCFC2EC };

	private const int BLOCKS_PER_LAYER = 12;

	private FSprite _sky;
	private FContainer[] _layers = new FContainer[2];
	private float[] _parallax = { 0.15f, 0.35f };
	private float[] _blockBaseX = new float[BLOCKS_PER_LAYER * 2];
	private float _wrapWidth;

	public float offsetX;

	public Background()
	{
		_sky = new FSprite("Blank");
		_sky.width = Futile.screen.width * 1.1f;
		_sky.height = Futile.screen.height * 1.1f;
		AddChild(_sky);

		// Wider than the screen by more than a block, so a block wraps while out of sight.
		_wrapWidth = Futile.screen.width * 1.5f;

		for (int n = 0; n < _layers.Length; n++)
		{
			_layers[n] = new FContainer();
			for (int i = 0; i < BLOCKS_PER_LAYER; i++)
			{
				FSprite block = new FSprite("Blank");
				block.anchorY = 0.0f;
				block.y = -Futile.screen.halfHeight * 1.05f;
				_layers[n].AddChild(block);
			}
			AddChild(_layers[n]);
		}

		Reset(0);
	}

	public void Reset(int index)
	{
		Color sky = NMMath.GetColorFromHex(_skyColors[NMMath.Wrap(index, _skyColors.Length)]);
		_sky.color = sky;

		float spacing = _wrapWidth / BLOCKS_PER_LAYER;
		for (int n = 0; n < _layers.Length; n++)
		{
			// The far row is close to the sky's colour, the near row darker.
			Color color = Color.Lerp(sky, Color.black, 0.08f + n * 0.08f);
			float maxHeight = Futile.screen.height * (0.35f - n * 0.12f);
			for (int i = 0; i < BLOCKS_PER_LAYER; i++)
			{
				FSprite block = (FSprite)_layers[n].GetChildAt(i);
				block.color = color;
				block.width = spacing * NMRandom.Range(1.0f, 1.6f);
				block.height = maxHeight * NMRandom.Range(0.4f, 1.0f) + Futile.screen.height * 0.05f;
				_blockBaseX[n * BLOCKS_PER_LAYER + i] = i * spacing + NMRandom.Range(-0.2f, 0.2f) * spacing;
			}
		}

		Update(0.0f);
	}

	public void Update(float time)
	{
		for (int n = 0; n < _layers.Length; n++)
		{
			float shift = offsetX * _parallax[n];
			for (int i = 0; i < BLOCKS_PER_LAYER; i++)
			{
				float bx = _blockBaseX[n * BLOCKS_PER_LAYER + i] + shift + _wrapWidth * 0.5f;
				bx -= (float)System.Math.Floor(bx / _wrapWidth) * _wrapWidth;
				_layers[n].GetChildAt(i).x = bx - _wrapWidth * 0.5f;
			}
		}
	}
}
