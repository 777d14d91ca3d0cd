namespace QUADETRA.QUADETRACockpit
{
	/// <summary>
	/// Ad placements. L = on loading.
	/// </summary>
	public enum POPs
	{
		L
	}
}
