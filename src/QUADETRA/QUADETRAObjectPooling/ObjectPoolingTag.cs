namespace QUADETRA.QUADETRAObjectPooling.C_Sharp.mod001
{
	/// <summary>
	/// Groups of object pools made together.
	/// </summary>
	public enum ObjectPoolingTag
	{
		Default
	}
}
