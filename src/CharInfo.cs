/// <summary>
/// One character: its id, its rope colour (0 to 1) and how the player stands with it.
/// </summary>
public class CharInfo
{
	public string	characterId;
	public float	r;
	public float	g;
	public float	b;
	public bool		unlocked;
	public int		used;
	public int		record;
	/// <summary> true when diamonds can unlock it </summary>
	public bool		unlockable;
}
