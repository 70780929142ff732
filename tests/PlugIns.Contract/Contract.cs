namespace Ch.Ralrofen.Tests.PlugIns
{
	/// <summary>
	/// The interface that the tests load plug-ins for.
	/// </summary>
	public interface IPlugIn
	{
		string Name { get; }
	}

	/// <summary>
	/// Two plug-ins implement it.
	/// </summary>
	public interface ITwin
	{
	}

	/// <summary>
	/// One plug-in implements it, and its constructor throws.
	/// </summary>
	public interface IFaulty
	{
	}
}
