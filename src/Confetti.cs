using System.Collections.Generic;
using UnityEngine;

namespace GameBasics
{
	/// <summary>
	/// Pieces of confetti that start at the top of the screen and flutter down, swaying and
	/// spinning. Beyond the maximum count the oldest piece is reused.
	/// </summary>
	public class Confetti : FContainer
	{
		private const float PIECE_WIDTH = 10.0f;
		private const float PIECE_HEIGHT = 6.0f;
		private const float FALL_SPEED = 120.0f;
		private const float DRAG = 1.5f;

		private int _maximumCount;
		private List<Piece> _pieces = new List<Piece>();

		public Confetti(int maximumCount)
		{
			_maximumCount = maximumCount;
		}

		public void AddConfetti(float x, float velocityX, FAtlasElement element, Color color)
		{
			Piece piece;

			if (_pieces.Count >= _maximumCount && _pieces.Count > 0)
			{
				piece = _pieces[0];
				_pieces.RemoveAt(0);
				piece.element = element;
			}
			else
			{
				piece = new Piece(element);
				AddChild(piece);
			}

			piece.color = color;
			piece.x = x;
			piece.y = Futile.screen.halfHeight + PIECE_HEIGHT;
			piece.velocityX = velocityX;
			piece.velocityY = -NMRandom.Range(0.0f, FALL_SPEED);
			piece.fallSpeed = NMRandom.Range(FALL_SPEED * 0.7f, FALL_SPEED * 1.3f);
			piece.swayPhase = NMRandom.Float(Mathf.PI * 2.0f);
			piece.swaySpeed = NMRandom.Range(2.0f, 4.0f);
			piece.swayWidth = NMRandom.Range(20.0f, 50.0f);
			piece.flipPhase = NMRandom.Float(Mathf.PI * 2.0f);
			piece.flipSpeed = NMRandom.Range(4.0f, 10.0f);
			piece.spin = NMRandom.Range(-180.0f, 180.0f);
			piece.rotation = NMRandom.Float(360.0f);
			piece.scaleX = PIECE_WIDTH / element.sourceSize.x;
			piece.baseScaleY = PIECE_HEIGHT / element.sourceSize.y;
			piece.scaleY = piece.baseScaleY;

			_pieces.Add(piece);
		}

		/// <summary>
		/// Moves the pieces on by time seconds; wind is the sideways speed they drift towards.
		/// </summary>
		public void Update(float time, float wind)
		{
			for (int i = _pieces.Count - 1; i >= 0; i--)
			{
				Piece piece = _pieces[i];

				// Air drag slows the throw down to the wind and the fall to a gentle speed.
				float drag = Mathf.Min(1.0f, DRAG * time);
				piece.velocityX += (wind - piece.velocityX) * drag;
				piece.velocityY += (-piece.fallSpeed - piece.velocityY) * drag;

				piece.swayPhase += piece.swaySpeed * time;
				piece.flipPhase += piece.flipSpeed * time;

				piece.x += (piece.velocityX + Mathf.Cos(piece.swayPhase) * piece.swayWidth) * time;
				piece.y += piece.velocityY * time;
				piece.rotation += piece.spin * time;
				// Turning over: the piece looks thinner as it flips.
				piece.scaleY = piece.baseScaleY * Mathf.Cos(piece.flipPhase);

				if (piece.y < -Futile.screen.halfHeight - PIECE_WIDTH)
				{
					piece.RemoveFromContainer();
					_pieces.RemoveAt(i);
				}
			}
		}

		private class Piece : FSprite
		{
			public float velocityX;
			public float velocityY;
			public float fallSpeed;
			public float swayPhase;
			public float swaySpeed;
			public float swayWidth;
			public float flipPhase;
			public float flipSpeed;
			public float spin;
			public float baseScaleY;

			public Piece(FAtlasElement element) : base(element)
			{
			}
		}
	}
}
