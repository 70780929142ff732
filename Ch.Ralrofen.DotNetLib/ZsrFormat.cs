namespace Ch.Ralrofen.DotNetLib
{
    /// <summary>
    /// Format of zsr text output
    /// </summary>
    public enum ZsrFormat
    {
        /// <summary>
        /// output format will be wide
        /// </summary>
        Wide,
        /// <summary>
        /// output format will be narrow
        /// </summary>
        Narrow
    }
}
