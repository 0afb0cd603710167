// Stand-in for the Spine runtime's Futile sprite (GSpineSprite): the game only names the type, so it is an
// empty container.
public class GSpineSprite : FContainer
{
}
