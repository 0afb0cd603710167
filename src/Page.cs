/*
 * Base class for screens: stores the page type and top/bottom Y bounds at the screen edges, and
 * registers the virtual HandleUpdate for updates so subclass overrides receive them.
 */
using UnityEngine;

public class Page : FContainer
{	
	public PageTypes type;
	
	protected float _topY;
	protected float _bottomY;
	
	public float topY { get { return _topY; } }
	public float bottomY { get { return _bottomY; } }
	
	public Page (PageTypes type) : base ()
	{
		this.type = type;
		
		_topY = Futile.screen.halfHeight;
		_bottomY = -Futile.screen.halfHeight;
		
		this.ListenForUpdate (HandleUpdate);
	}
	
	public virtual void Destroy ()
	{
		
	}
	
	public virtual void Start ()
	{

	}
	
	public virtual void Begin ()
	{

	}

	public virtual void HandleUpdate ()
	{

	}
}
