namespace QUADETRA.QUADETRAGifts
{
	/// <summary>
	/// The game's gift timers; each has its own GiftManager.
	/// </summary>
	public enum GiftsIdentifiers
	{
		SillySlideGiftManager
	}
}
