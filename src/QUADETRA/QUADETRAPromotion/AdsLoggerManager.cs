namespace QUADETRA.QUADETRAPromotion
{
	/// <summary>
	/// Promotion logging; nothing is logged through it yet, the loader only creates it.
	/// </summary>
	public class AdsLoggerManager
	{
	}
}
