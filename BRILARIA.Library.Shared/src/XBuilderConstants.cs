namespace BRILARIA.Library.Shared
{
    /// <summary>
    /// Provides constant values for XBuilder registry paths
    /// </summary>
    public static class XBuilderConstants
    {
        public const string RootRegistryKey = @"SOFTWARE\Carrier\XBF11";
        /// <summary>
        /// Subkey of RootRegistryKey; keep both paths in step if the root changes.
        /// </summary>
        public const string ToolBrokerRegistryKey = @"SOFTWARE\Carrier\XBF11\ToolBroker";
        public const string BinPathRegistryKey = "BinPath";
        public const string XmlFilenameRegistryKey = "XMLFileName";
    }
}
