using System;

namespace QUADETRA.QUADETRAPromotion
{
	public static class AdsManagerEventHandler
	{
		public static event Action RequestPromotionDataEvent;

		public static void RaiseRequestPromotionData()
		{
			if (RequestPromotionDataEvent != null)
			{
				RequestPromotionDataEvent();
			}
		}
	}
}
