// Stand-in for the Heyzap ad network's SDK (HeyzapAds, HZBannerAd, HZIncentivizedAd): no ads are shown;
// each call is printed, and a rewarded video is available once it has been fetched.
using System;
using UnityEngine;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public static void Start(string publisherId, int options)
		{
			Console.WriteLine("Heyzap: Start(" + publisherId + ", " + options + ")");
		}

		public static void ShowMediationTestSuite()
		{
			Console.WriteLine("Heyzap: ShowMediationTestSuite()");
		}
	}

	public static class HZBannerAd
	{
		public static void Hide()
		{
			Console.WriteLine("Heyzap: HZBannerAd.Hide()");
		}
	}

	public static class HZIncentivizedAd
	{
		private static bool _fetched;

		static HZIncentivizedAd()
		{
			EngineHost.Resetting += delegate { _fetched = false; };
		}

		public static void Fetch()
		{
			_fetched = true;
			Console.WriteLine("Heyzap: HZIncentivizedAd.Fetch()");
		}

		public static bool IsAvailable()
		{
			Console.WriteLine("Heyzap: HZIncentivizedAd.IsAvailable() = " + (_fetched ? "true" : "false"));
			return _fetched;
		}
	}
}
