using System.Security.Policy;

namespace Ch.Ralrofen.DotNetLib
{
    /// <summary>
    /// Handler for the event AssemblyLoading
    /// </summary>
    public delegate void AssemblyLoadingEventHandler(object sender, AssemblyLoadingEventArgs e);
}
