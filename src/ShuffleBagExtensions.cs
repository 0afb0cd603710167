/// <summary>
/// Fills a ShuffleBag&lt;int&gt; with consecutive integers, min to max inclusive or 0 to n-1,
/// passing quantity to each Add.
/// </summary>
public static class ShuffleBagExtensions
{
	public static void AddRange(this ShuffleBag<int> bag, int min, int max, int quantity = 1)
	{
		for(int i = min; i <= max; i++)
		{
			bag.Add(i, quantity);
		}
	}
	public static void AddSequence(this ShuffleBag<int> bag, int n, int quantity = 1)
	{
		for(int i = 0; i < n; i++)
		{
			bag.Add(i, quantity);
		}
	}
}
