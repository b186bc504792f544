namespace Torritix.SupportAssist.Client.Utilities.Contracts
{
    /// <summary>
    /// Reads the client's registry values; every read gives no value where a key or value is absent.
    /// </summary>
    public interface IRegistryUtility
    {
        /// <summary>Whether this is the first start of the service since install; resetFlag marks it as started.</summary>
        bool IsFirstServiceStart(bool resetFlag);

        /// <summary>Value of a property of the installed update manager, or null.</summary>
        string GetPropertyValue(string propertyName);

        /// <summary>Last successful Windows Update install, or null.</summary>
        string GetWindowsUpdatedTime();
    }

    /// <summary>
    /// Talks to the client's other programs.
    /// </summary>
    public interface IApplicationUtility
    {
        /// <summary>Has the data vault write a fresh summary file now, and waits for it.</summary>
        void GenerateDDVSummaryFileimmediately();
    }

    /// <summary>
    /// Starts programs for the service.
    /// </summary>
    public interface IServiceWindowLauncher
    {
        /// <summary>Starts the program with the arguments; true when it started.</summary>
        bool LaunchProcess(string fileName, string arguments);
    }

    /// <summary>
    /// Native methods of the client.
    /// </summary>
    public interface IDllImports
    {
    }

    /// <summary>
    /// Checks the addresses of services.
    /// </summary>
    public interface ICertificateUtility
    {
        /// <summary>Whether the url is a well-formed absolute http or https address.</summary>
        bool ValidateDomain(string url);
    }
}
