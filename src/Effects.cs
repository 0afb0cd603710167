/*
 * Static helpers that set up objects the caller passes in or receives. Both dust set-ups start
 * with InitDust for the shared spawn circle, colours, easing, gravity and activation, then set
 * their own speed, spread, size and burst length. The button and header helpers build labels in
 * the shared fonts and colours.
 */
using UnityEngine;

/// <summary>
/// Shared set-ups: dust puffs for the particle emitters, and the dialogs' big buttons and headers.
/// </summary>
public static class Effects
{
	/// <summary>
	/// White at 60% alpha fading to fully transparent, so puffs vanish gradually.
	/// </summary>
	private static Color _dustColor = new Color(1.0f, 1.0f, 1.0f, 0.6f);
	private static Color _dustColorEnd = new Color(1.0f, 1.0f, 1.0f, 0.0f);

	public static void InitEmitter_Walk_Dust(ParticleEmitter emitter, Vector2 position, float radius)
	{
		InitDust(emitter, position, radius);
		emitter.speed = 8.0f;
		emitter.speedVariance = 4.0f;
		emitter.angle = 90.0f;
		emitter.angleVariance = 60.0f;
		// A soft puff: 20 a second for 0.1 seconds makes about two particles, which maxParticles
		// also caps.
		emitter.particleLifespan = 0.4f;
		emitter.particleLifespanVariance = 0.1f;
		emitter.startParticleSize = 3.0f;
		emitter.finishParticleSize = 6.0f;
		emitter.maxParticles = 2;
		emitter.emissionRate = 20.0f;
		emitter.duration = 0.1f;
	}

	public static void InitEmitter_Land_Dust(ParticleEmitter emitter, Vector2 position, float radius)
	{
		InitDust(emitter, position, radius);
		emitter.speed = 25.0f;
		emitter.speedVariance = 8.0f;
		emitter.angle = 90.0f;
		emitter.angleVariance = 80.0f;
		emitter.particleLifespan = 0.5f;
		emitter.particleLifespanVariance = 0.1f;
		emitter.startParticleSize = 4.0f;
		emitter.finishParticleSize = 8.0f;
		emitter.maxParticles = 8;
		// A burst: 120 a second over 0.07 seconds is about 8.4, held to maxParticles' 8.
		emitter.emissionRate = 120.0f;
		emitter.duration = 0.07f;
	}

	private static void InitDust(ParticleEmitter emitter, Vector2 position, float radius)
	{
		emitter.emitterType = ParticleTypes.Continuous;
		emitter.spawnType = EmitterSpawnTypes.Circle;
		emitter.sourcePosition = position;
		emitter.sourceRadius = radius;
		emitter.moveEaseMethod = EaseMethods.easeMethodOutQuad;
		emitter.gravity = new Vector2(0.0f, 5.0f);
		emitter.startColor = _dustColor;
		emitter.finishColor = _dustColorEnd;
		emitter.startParticleSizeVariance = 1.0f;
		emitter.finishParticleSizeVariance = 1.0f;
		emitter.particleSizeEaseMethod = EaseMethods.easeMethodOutQuad;
		emitter.rotationEnd = 90.0f;
		emitter.rotationEndVariance = 90.0f;
		emitter.active = true;
	}

	public static FButtonScale CreateBigButton(string elementName, string text, FNode icon = null)
	{
		FButtonScale button = new FButtonScale(elementName);

		FLabel label = new FLabel("Font", text);
		label.color = Defines.BUTTON_TEXT_COLOR;

		if (icon == null)
		{
			button.AddChild(label);
			// Sizes the button to the text. With an icon, the spacer's combined width is used
			// instead.
			button.UpdateWidth(label.textRect.width);
			button.content = label;
		}
		else
		{
			FSpacer content = new FSpacer(FSpacerType.Horizontal);
			content.spacing = Defines.GUI_SPACING;
			content.AddChild(icon);
			content.AddChild(label);
			content.UpdatePositions();

			button.AddChild(content);
			button.UpdateWidth(content.width);
			button.content = content;
		}

		return button;
	}

	public static FLabel CreateHeader(string text)
	{
		FLabel header = new FLabel("Font_Big", text);
		header.color = Defines.HEADER_TEXT_COLOR;
		return header;
	}

	public static void ScaleToFitWidth(FLabel label, float width)
	{
		if (label.textRect.width * label.scale > width)
		{
			// Only ever shrinks. A 200-wide text at scale 1 fitted to 150 gets scale 0.75, while a
			// label that already fits keeps its scale.
			label.scale = width / label.textRect.width;
		}
	}
}
