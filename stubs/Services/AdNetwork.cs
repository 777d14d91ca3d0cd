// Stand-in for the ad network: no ad is loaded unless a test loads one; every show/hide request is recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
	public static class AdNetwork
	{
		public static bool RewardedVideoLoaded;
		public static bool BannerVisible;
		public static List<string> Requests = new List<string>();

		public static bool ShowInterstitial(string placement)
		{
			Requests.Add("interstitial:" + placement);
			return false;
		}

		public static void ShowBanner()
		{
			Requests.Add("banner:show");
			BannerVisible = true;
		}

		public static void HideBanner()
		{
			Requests.Add("banner:hide");
			BannerVisible = false;
		}

		public static void ShowRewardedVideo(Action<bool> done)
		{
			Requests.Add("rewarded");
			if (!RewardedVideoLoaded)
			{
				done(false);
				return;
			}
			RewardedVideoLoaded = false;
			Engine.NextFrame(() => done(true));
		}
	}
}
