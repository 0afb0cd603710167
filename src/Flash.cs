/*
 * Draws an additive flash sprite that grows and fades after Reset; each Update advances progress
 * by three times the elapsed time, and once progress passes 1 the flash sets obsolete.
 */
using UnityEngine;

public class Flash : FContainer
{
	public float progress;
	public bool obsolete;
	private FSprite _flash;
	public float size;
	
	private float _baseAlphaBlast = 0.5f;
	private float _baseAlphaHalo = 0.75f;
	
	public Flash ()
	{
		_flash = new FSprite("Particles/Flash");
		_flash.scale = 4;
		_flash.shader = FShader.Additive;
		AddChild(_flash);
		
		Reset();
	}
	
	public void Reset ()
	{
		obsolete = false;
		progress = 0;
		size = 1;
		
		_flash.alpha = _baseAlphaBlast;
	}
	
	public void Update (float time)
	{
		progress += time*3;
		// Alpha falls linearly from 0.5 at progress 0 to 0 at progress 1.
		_flash.alpha = _baseAlphaBlast - progress * _baseAlphaBlast;
		_flash.scale = NMMath.Lerp_ease(10*size, 15*size, progress, EaseMethods.easeMethodOutCubic);
		if (progress > 1)
		{
			obsolete = true;
		}
	}
	
	public Color color
	{
		set
		{
			_flash.color = value;
		}
	}
}
