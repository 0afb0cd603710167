// Stand-in for the Futile 2D framework's GoKit extension: removeWhenComplete, which takes the
// tween's FNode target out of its container once the tween is done.
public static class FGoKitExtensions
{
	public static TweenConfig removeWhenComplete(this TweenConfig config)
	{
		return config.onComplete(delegate(GoTween tween)
		{
			FNode node = tween.target as FNode;

			if (node != null)
			{
				node.RemoveFromContainer();
			}
		});
	}
}
