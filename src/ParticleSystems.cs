/*
 * Holds one list of live particles, a free list of spent ones, and the emitters that
 * AddParticleEmitter hands out for the caller to configure. Each Update first ages every live
 * particle and returns expired ones, with their sprites, to the free list. It then lets each
 * active emitter spawn: a burst fills its quota at once, while a continuous emitter spawns at its
 * emission rate until its duration runs out. Spawn rolls each particle's settings once from the
 * emitter's values and variances, and UpdateParticle turns them into the sprite's position,
 * colour, alpha, scale and rotation each frame. Particle positions stay in emitter space, and the
 * offsets are added only to the sprites.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the particle emitters: spawns pooled sprites of each emitter's element into its layer,
/// then moves, ages, colours and sizes them from the emitter's settings. Emitters that are done
/// (no longer emitting and without live particles) are dropped; past maxEmitters the oldest goes.
/// </summary>
public class ParticleSystems
{
	/// <summary>
	/// One live or pooled particle. Its settings are rolled once at spawn. Position, velocity,
	/// drift and age change each frame, and so do circleAngle and radius in circular mode. A pooled
	/// particle keeps its sprite for reuse.
	/// </summary>
	private class Particle
	{
		public FSprite sprite;
		public ParticleEmitter emitter;
		public Vector2 origin;
		public Vector2 startPosition;
		public Vector2 position;
		public Vector2 direction;
		public float distance;
		public Vector2 velocity;
		public Vector2 drift;
		public float radialAccel;
		public float tangentialAccel;
		public float lifespan;
		public float age;
		public Color startColor;
		public Color finishColor;
		public float hue;
		public float hueSpeed;
		public float saturation;
		public float lumination;
		public float startSize;
		public float finishSize;
		public float rotationStart;
		public float rotationEnd;
		public float radius;
		public float circleAngle;
		public float rotatePerSecond;
	}

	private int _maxEmitters;
	private int _maxParticles;
	/// <summary>
	/// Emitters in the order they were added, so index 0 is the oldest and is the one
	/// AddParticleEmitter drops at the cap. A dropped emitter's particles keep their reference to
	/// it and run out their lifespans.
	/// </summary>
	private List<ParticleEmitter> _emitters = new List<ParticleEmitter>();
	private List<Particle> _particles = new List<Particle>();
	/// <summary>
	/// Expired particles waiting for Spawn, each still holding its sprite, so a new sprite is made
	/// only when this list is empty.
	/// </summary>
	private List<Particle> _freeParticles = new List<Particle>();

	public ParticleSystems(int maxEmitters, int maxParticles)
	{
		_maxEmitters = maxEmitters;
		_maxParticles = maxParticles;
	}

	public ParticleEmitter AddParticleEmitter(string elementName, FContainer layer)
	{
		if (_emitters.Count >= _maxEmitters)
		{
			_emitters.RemoveAt(0);
		}

		// Setting active means the next Update starts emitting, so the caller sets the rest of the
		// settings on the returned emitter before then.
		ParticleEmitter emitter = new ParticleEmitter();
		emitter.element = Futile.atlasManager.GetElementWithName(elementName);
		emitter.layer = layer;
		emitter.active = true;
		_emitters.Add(emitter);

		return emitter;
	}

	public void Update(float time, float offsetX, float offsetY)
	{
		// Runs backwards so RemoveAt does not skip the next particle. Expired particles leave
		// before the emitters are checked, so each emitter's particleCount is current and the
		// freed slots count against the caps.
		for (int n = _particles.Count - 1; n >= 0; n--)
		{
			Particle particle = _particles[n];
			particle.age += time;
			if (particle.age >= particle.lifespan)
			{
				particle.sprite.RemoveFromContainer();
				particle.emitter.particleCount--;
				particle.emitter = null;
				_particles.RemoveAt(n);
				_freeParticles.Add(particle);
			}
			else
			{
				UpdateParticle(particle, time, offsetX, offsetY);
			}
		}

		for (int n = _emitters.Count - 1; n >= 0; n--)
		{
			ParticleEmitter emitter = _emitters[n];
			emitter.elapsedTime += time;

			if (emitter.active)
			{
				if (emitter.emitterType == ParticleTypes.Burst)
				{
					// A burst spawns everything in one frame, stopping at the emitter's own
					// maxParticles or at the shared _maxParticles, and then never emits again.
					while (emitter.particleCount < emitter.maxParticles && _particles.Count < _maxParticles)
					{
						Spawn(emitter, offsetX, offsetY);
					}
					emitter.active = false;
				}
				else if (emitter.duration < 0.0f || emitter.elapsedTime <= emitter.duration)
				{
					// Whole units of the counter become spawns and the fraction carries over: a
					// rate of 30 over 0.05 s adds 1.5, giving one spawn with 0.5 kept. A negative
					// duration emits without end.
					emitter.emitCounter += emitter.emissionRate * time;
					while (emitter.emitCounter >= 1.0f)
					{
						emitter.emitCounter -= 1.0f;
						// A spawn refused at a cap is lost, not deferred, because the counter has
						// already been reduced.
						if (emitter.particleCount < emitter.maxParticles && _particles.Count < _maxParticles)
						{
							Spawn(emitter, offsetX, offsetY);
						}
					}
				}
				else
				{
					emitter.active = false;
				}
			}

			// An emitter is removed only once it is inactive and has no particles left, so it
			// stays in the list for as long as its particles live.
			if (!emitter.active && emitter.particleCount <= 0)
			{
				_emitters.RemoveAt(n);
			}
		}
	}

	private void Spawn(ParticleEmitter emitter, float offsetX, float offsetY)
	{
		Particle particle;
		if (_freeParticles.Count > 0)
		{
			particle = _freeParticles[_freeParticles.Count - 1];
			_freeParticles.RemoveAt(_freeParticles.Count - 1);
			// The sprite keeps the element of its last emitter, so the element is swapped only
			// when it differs.
			if (particle.sprite.element != emitter.element)
			{
				particle.sprite.element = emitter.element;
			}
		}
		else
		{
			particle = new Particle();
			particle.sprite = new FSprite(emitter.element);
		}
		particle.sprite.shader = emitter.shader;
		particle.emitter = emitter;

		Vector2 position = emitter.sourcePosition;
		if (emitter.spawnType == EmitterSpawnTypes.Circle)
		{
			float a = NMRandom.Float(NMMath.PI * 2.0f);
			// Taking the square root of a uniform number spreads the points evenly over the disc's
			// area instead of bunching them at the centre.
			float d = Mathf.Sqrt(NMRandom.Float()) * emitter.sourceRadius;
			position.x += Mathf.Cos(a) * d;
			position.y += Mathf.Sin(a) * d;
		}
		position.x += emitter.sourcePositionVariance.x * NMRandom.Neg();
		position.y += emitter.sourcePositionVariance.y * NMRandom.Neg();

		particle.origin = emitter.sourcePosition;
		particle.startPosition = position;
		particle.position = position;
		// The floor keeps lifespan above zero, so age / lifespan in UpdateParticle never divides
		// by zero.
		particle.lifespan = Mathf.Max(0.01f, emitter.particleLifespan + emitter.particleLifespanVariance * NMRandom.Neg());
		particle.age = 0.0f;

		float angle = emitter.angle + emitter.angleVariance * NMRandom.Neg();
		float speed = emitter.speed + emitter.speedVariance * NMRandom.Neg();
		particle.direction = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
		// This is the total travel along direction over the whole life, later eased by
		// moveEaseMethod: a speed of 50 and a lifespan of 2 give 100 points.
		particle.distance = speed * particle.lifespan;
		particle.velocity = Vector2.zero;
		particle.drift = Vector2.zero;
		particle.radialAccel = emitter.radialAcceleration + emitter.radialAccelVariance * NMRandom.Neg();
		particle.tangentialAccel = emitter.tangentialAcceleration + emitter.tangentialAccelVariance * NMRandom.Neg();

		particle.startColor = VaryColor(emitter.startColor, emitter.startColorVariance);
		particle.finishColor = VaryColor(emitter.finishColor, emitter.finishColorVariance);
		particle.hue = emitter.hslProgress + emitter.hslProgressVariance * NMRandom.Neg();
		particle.hueSpeed = emitter.hslSpeed + emitter.hslSpeedVariance * NMRandom.Neg();
		particle.saturation = Mathf.Clamp01(emitter.saturation + emitter.saturationVariance * NMRandom.Neg());
		particle.lumination = Mathf.Clamp01(emitter.lumination + emitter.luminationVariance * NMRandom.Neg());

		particle.startSize = Mathf.Max(0.0f, emitter.startParticleSize + emitter.startParticleSizeVariance * NMRandom.Neg());
		particle.finishSize = Mathf.Max(0.0f, emitter.finishParticleSize + emitter.finishParticleSizeVariance * NMRandom.Neg());
		particle.rotationStart = emitter.rotationStart + emitter.rotationStartVariance * NMRandom.Neg();
		particle.rotationEnd = emitter.rotationEnd + emitter.rotationEndVariance * NMRandom.Neg();

		particle.radius = emitter.maxRadius + emitter.maxRadiusVariance * NMRandom.Neg();
		// Circular motion starts at the emission angle, in degrees.
		particle.circleAngle = angle;
		particle.rotatePerSecond = emitter.rotatePerSecond + emitter.rotatePerSecondVariance * NMRandom.Neg();

		emitter.particleCount++;
		_particles.Add(particle);
		emitter.layer.AddChild(particle.sprite);

		// A zero time step places and colours the sprite at once, before it is first drawn.
		UpdateParticle(particle, 0.0f, offsetX, offsetY);
	}

	private void UpdateParticle(Particle particle, float time, float offsetX, float offsetY)
	{
		ParticleEmitter emitter = particle.emitter;
		float t = Mathf.Clamp01(particle.age / particle.lifespan);

		if (emitter.rotationType == RotationTypes.Circular)
		{
			particle.circleAngle += particle.rotatePerSecond * time;
			// Position is measured from origin, which is the emitter's source when this particle
			// spawned, not its current source.
			particle.radius = NMMath.Merge(particle.radius, emitter.minRadius, emitter.radiusSpeed * time);
			particle.position.x = particle.origin.x + Mathf.Cos(particle.circleAngle * Mathf.Deg2Rad) * particle.radius;
			particle.position.y = particle.origin.y + Mathf.Sin(particle.circleAngle * Mathf.Deg2Rad) * particle.radius;
		}
		else
		{
			// Radial acceleration pulls towards the source, tangential pushes across that line.
			Vector2 radial = particle.origin - particle.position;
			float radialLength = radial.magnitude;
			// At the origin radial stays zero, so neither radial nor tangential acceleration acts
			// there.
			if (radialLength > 0.0f)
			{
				radial = radial / radialLength;
			}
			Vector2 tangential = new Vector2(-radial.y, radial.x);
			particle.velocity += (radial * particle.radialAccel + tangential * particle.tangentialAccel + emitter.gravity) * time;
			particle.drift += particle.velocity * time;

			float moved = NMMath.Lerp_ease(0.0f, particle.distance, t, emitter.moveEaseMethod);
			// The eased straight-line travel and the integrated drift add together.
			particle.position = particle.startPosition + particle.direction * moved + particle.drift;
		}

		Color color;
		if (emitter.colorTypes == ColorTypes.HSL)
		{
			// Hue advances with age and wraps inside ColorFromHSL, while alpha still comes from
			// the start and finish colours.
			color = ColorFromHSL(particle.hue + particle.hueSpeed * particle.age, particle.saturation, particle.lumination);
			color.a = NMMath.Lerp_ease(particle.startColor.a, particle.finishColor.a, t, emitter.colorEaseMethod);
		}
		else
		{
			color = new Color(
				NMMath.Lerp_ease(particle.startColor.r, particle.finishColor.r, t, emitter.colorEaseMethod),
				NMMath.Lerp_ease(particle.startColor.g, particle.finishColor.g, t, emitter.colorEaseMethod),
				NMMath.Lerp_ease(particle.startColor.b, particle.finishColor.b, t, emitter.colorEaseMethod),
				NMMath.Lerp_ease(particle.startColor.a, particle.finishColor.a, t, emitter.colorEaseMethod));
		}
		if (emitter.fadeParticlesIn && t < 0.1f)
		{
			// Alpha ramps up over the first tenth of the life, so at t 0.05 it is halved.
			color.a *= t / 0.1f;
		}

		FSprite sprite = particle.sprite;
		sprite.color = new Color(color.r, color.g, color.b, 1.0f);
		sprite.alpha = Mathf.Clamp01(color.a);
		// Size is measured in points of width: a size of 32 on an element 64 wide gives a scale of
		// 0.5.
		sprite.scale = NMMath.Lerp_ease(particle.startSize, particle.finishSize, t, emitter.particleSizeEaseMethod) / emitter.element.sourceSize.x;
		sprite.rotation = NMMath.Lerp_ease(particle.rotationStart, particle.rotationEnd, t, emitter.rotationEaseMethod);
		// The offsets apply to the sprite only, so moving the view does not change the simulated
		// paths.
		sprite.x = particle.position.x + offsetX;
		sprite.y = particle.position.y + offsetY;
	}

	private static Color VaryColor(Color color, Color variance)
	{
		return new Color(
			Mathf.Clamp01(color.r + variance.r * NMRandom.Neg()),
			Mathf.Clamp01(color.g + variance.g * NMRandom.Neg()),
			Mathf.Clamp01(color.b + variance.b * NMRandom.Neg()),
			Mathf.Clamp01(color.a + variance.a * NMRandom.Neg()));
	}

	/// <summary>
	/// Hue wraps around 1; saturation and lumination are 0..1.
	/// </summary>
	private static Color ColorFromHSL(float hue, float saturation, float lumination)
	{
		hue -= (float)System.Math.Floor(hue);
		// This is the standard HSL conversion. With lumination 0.5 and saturation 1, q is 1 and p
		// is 0, and hue 0 gives red 1, green 0 and blue 0 once HueToRGB wraps -1/3 to 2/3.
		float q = lumination < 0.5f ? lumination * (1.0f + saturation) : lumination + saturation - lumination * saturation;
		float p = 2.0f * lumination - q;
		return new Color(HueToRGB(p, q, hue + 1.0f / 3.0f), HueToRGB(p, q, hue), HueToRGB(p, q, hue - 1.0f / 3.0f));
	}

	private static float HueToRGB(float p, float q, float t)
	{
		// t is wrapped into 0..1 first. The value then rises from p to q up to 1/6, stays at q
		// until 1/2, falls back to p by 2/3, and stays at p after that.
		t -= (float)System.Math.Floor(t);
		if (t < 1.0f / 6.0f)
		{
			return p + (q - p) * 6.0f * t;
		}
		if (t < 0.5f)
		{
			return q;
		}
		if (t < 2.0f / 3.0f)
		{
			return p + (q - p) * (2.0f / 3.0f - t) * 6.0f;
		}
		return p;
	}
}
