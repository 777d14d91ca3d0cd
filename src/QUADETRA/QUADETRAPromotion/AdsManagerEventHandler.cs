/*
 * Holds a static event through which handlers can request promotion data.
 */
using System;

namespace QUADETRA.QUADETRAPromotion
{
	public static class AdsManagerEventHandler
	{
		public static event Action RequestPromotionDataEvent;
	}
}
