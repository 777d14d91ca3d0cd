using System;
using QUADETRA.QUADETRALogger;
using QUADETRA.QUADETRAUtils;
using StandIns;

namespace QUADETRA.QUADETRACockpit
{
	/// <summary>
	/// Ads over the ad network: a banner from the start and interstitials at placements, both
	/// skipped for ads-free players; rewarded videos pay coins through OnRewardedVideoWatched.
	/// </summary>
	public class AdsManager : SyncObject<AdsManager>
	{
		public const int REWARDED_VIDEO_COINS = 100;

		public static event Action<int> OnRewardedVideoWatched;

		protected override void Init()
		{
			base.Init();
			if (!CockpitPrefs.AdsFree)
			{
				AdNetwork.ShowBanner();
			}
		}

		public void ShowInterstitial(POPs pop)
		{
			if (CockpitPrefs.AdsFree)
			{
				return;
			}
			string placement = Enum.GetName(typeof(POPs), pop);
			if (!AdNetwork.ShowInterstitial(placement))
			{
				Logger.d(Logger.Type.Cockpit, "No interstitial ready for " + placement);
			}
		}

		public void HideBanner()
		{
			AdNetwork.HideBanner();
		}

		public bool HasRewardedVideo()
		{
			return AdNetwork.RewardedVideoLoaded;
		}

		public void ShowRewardedVideo()
		{
			AdNetwork.ShowRewardedVideo(delegate(bool watched)
			{
				if (watched && OnRewardedVideoWatched != null)
				{
					OnRewardedVideoWatched(REWARDED_VIDEO_COINS);
				}
			});
		}
	}
}
