using UnityEngine;

/// <summary>
/// Holds emitter settings next to running counters such as particleCount and elapsedTime. It has no
/// methods, so nothing here checks ranges or keeps the counters current.
/// </summary>
public class ParticleEmitter 
{
	/// <summary>
	/// Defaults to false, like every other bool here.
	/// </summary>
	public bool active;					// is the emitter emitting
	public bool fadeParticlesIn; 		// will the particles fade in or appear suddenly?
	public ParticleTypes emitterType;	// types of particle emitters
	public EmitterSpawnTypes spawnType; // emission generation type
	
	public Vector2 sourcePosition;				// position (not variance) where the emitter will spawn particles
	public Vector2 sourcePositionVariance;		// extra radius that will be added to particles spawned
	public float sourceRadius;					// the radius around the emitter to generate particles
	public EaseMethods moveEaseMethod;			// how fast the particles will accelerate in their movement direction
	public float speed;							// how fast the particles will move
	public float speedVariance;					// extra speed that will be added to each particle on spawn
	public float angle;							// this angle that particles will move in
	public float angleVariance;					// extra angle that will be added to the particles angle
	public float radialAcceleration;			// how fast the particles will move to the source
	public float tangentialAcceleration;		// how fast the particles will move tangent to the source position
	public float radialAccelVariance;			// extra acceleration that will be added to the particles radial movement
	public float tangentialAccelVariance;		// extra acceleration that will be added to the tangental movement
	public Vector2 gravity;						// an acceleration that is always applied to all particles on movement
	
	// particle settings
	public float particleLifespan;
	public float particleLifespanVariance;
	/// <summary>
	/// Unset colors default to all zeros, including alpha, so they are transparent black.
	/// </summary>
	public Color startColor;
	public Color startColorVariance;
	public Color finishColor;						// fx will lerp between start & finish color
	public Color finishColorVariance;				// randomized value to add to finish color
	public EaseMethods colorEaseMethod;				// lerp method between start and finish color
	public ColorTypes colorTypes;					// hsl | rgb
	public float saturation;						// used when hsl | rgb
	public float saturationVariance;				// used when hsl | rgb
	public float lumination;						// used when hsl | rgb
	public float luminationVariance;				// used when hsl | rgb
	public float hslProgress;						// current progress of the min -> max saturation lumination ground hue
	public float hslProgressVariance;				// random value to add to the progress
	public float hslSpeed;							// speed of hue shift
	public float hslSpeedVariance;					// random value to add to the speed
	public float startParticleSize;
	public float startParticleSizeVariance;
	public float finishParticleSize;
	public float finishParticleSizeVariance;
	public EaseMethods particleSizeEaseMethod;
	
	//Emitter specific configurations
	public int maxParticles;				// the maximum number of particles allowed at one time
	public int particleCount;		// the current number of particles active system
	public float emissionRate; 		// the rate to emit particles
	public float emitCounter;		// how many particles have been emitted currently
	public float elapsedTime;		// the amount of time since the emitter has been active
	public float duration;			// the amount of time that the emitter should emit for
	public float rotationStart;		// initial rotation
	public float rotationStartVariance; // randomized value to add
	public float rotationEnd;		// final rotation
	public float rotationEndVariance; // randomized value to add
	public EaseMethods rotationEaseMethod;
	public RotationTypes rotationType; // linear (angle, angular velocity) or circular (radius, radius accel, radius speed, rotate speed)
	//circular motion
	public float maxRadius;			// initial circular radius value
	public float maxRadiusVariance; // random value to add
	public float radiusSpeed;		// how quickly it should progress to the minimum circular radius
	public float minRadius;			// the finish value of the circular radius
	public float rotatePerSecond;	// the angular velocity in degrees per second
	public float rotatePerSecondVariance; 	// randomized value to add
	
	/// <summary>
	/// element and layer are null until assigned; shader is the only field given a non-default
	/// starting value.
	/// </summary>
	public FAtlasElement element; 	// for atlas
	
	public FContainer layer;		// which layer to place the particles in
	public FShader shader = FShader.Basic;
}
