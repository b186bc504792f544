/*
 * Asynchronous heartbeat upload that takes an upload setting and returns a boolean result.
 */
using System.Threading.Tasks;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    public interface IHeartBeat
    {
        Task<bool> UploadHeartBeatAsync(bool uploadSetting); 
    }
}
