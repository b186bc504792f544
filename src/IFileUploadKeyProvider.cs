/*
 * Supplies the key for each upload channel, most chosen by an environment type string; only
 * GetRestClientKey takes no argument, and heartbeat has two separate keys.
 */
namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    public interface IFileUploadKeyProvider
    {
        string GetGeneratedKeyCollection(string environmentType);
        string GetGeneratedKeyClickfeed(string environmentType);
        string GetClientInfoServiceProviderKey(string environmentType);
        string GetRestClientKey();
        string GetGeneratedHBKey(string environmentType);
        string GetHeartBeatETorritixApiKey(string environmentType);
        string GetGeneratedKeyDebugLog(string environmentType);
        string GetGeneratedKeyFullSysInfo(string environmentType);
        string GetGeneratedKeyAutoFix(string environmentType);
        string GetGeneratedKeyOobe(string environmentType);
    }
}
