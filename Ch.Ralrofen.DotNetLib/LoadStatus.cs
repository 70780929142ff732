namespace Ch.Ralrofen.DotNetLib
{
    /// <summary>
    /// An enum giving the type of loading status,
    /// Started is the start of the loaddeviceprocess
    /// AssemblyStarted gives the start of the current assembly
    /// AssemblyFinished gives the end of the current assembly
    /// Finished end of the loaddeviceprocess, no more assemblies to load.
    /// AssemblyError indicated an assembly could not be instantiated.
    /// </summary>
    public enum LoadStatus
    {
        /// <summary>
        /// Values are ordered by declaration, so Started is 0. Inserting or reordering members
        /// changes any stored or compared numeric value.
        /// </summary>
        Started,
        Finished,
        AssemblyStarted,
        AssemblyFinished,
        AssemblyError,
    }
    public delegate void LoadStatusChangedEventHandler(object sender, LoadStatusChangedEventArgs e);
}
