/*
 * Checks that the key provider picks each upload and heartbeat key by environment name. UAT and
 * PROD map to their own keys, and any other name, such as DEV or SIT, falls back to the SIT keys.
 * Heartbeat tokens and API keys come from sets of keys, so the second test calls the getters many
 * times and compares the keys it saw with the whole set.
 */
using System.Collections.Generic;
using System.Linq;
using Torritix.SupportAssist.Client.Utilities.KeyCodeConverters;
using Xunit;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads.Tests
{
    public class FileUploadKeyProviderTests
    {
        private static readonly TorritixServerAccessProvider Keys = TorritixServerAccessProvider.Instance;
        private readonly FileUploadKeyProvider _provider = new FileUploadKeyProvider();

        [Theory]
        [InlineData("UAT")]
        [InlineData("PROD")]
        [InlineData("DEV")]
        public void EachKeyComesFromTheEnvironmentAndAnyOtherEnvironmentIsSit(string environment)
        {
            // Each row lines up by position with the getters in actual below. The fallback row has
            // empty strings in the debug-log and full sys info slots, so those two getters must
            // return an empty string outside UAT and PROD.
            var expected = environment switch
            {
                "UAT" => new[] { Keys.UATAzureFileUploadAccessCard, Keys.UATAzureClickStreamFileUploadAccessCard, Keys.UATDPPAntiVirusClientInfoAccessCard, Keys.UATDebugLogFileUploadAccessCard, Keys.UATFullSysInfoFileUploadAccessCard, Keys.UATAzureAutoFixFileUploadAccessCard, Keys.UATAzureOobeFileUploadAccessCard },
                "PROD" => new[] { Keys.PRODAzureFileUploadAccessCard, Keys.PRODAzureClickStreamFileUploadAccessCard, Keys.PRODDPPAntiVirusClientInfoAccessCard, Keys.PRODDebugLogFileUploadAccessCard, Keys.PRODFullSysInfoFileUploadAccessCard, Keys.PRODAzureAutoFixFileUploadAccessCard, Keys.PRODAzureOobeFileUploadAccessCard },
                _ => new[] { Keys.SITAzureFileUploadAccessCard, Keys.SITAzureClickStreamFileUploadAccessCard, Keys.SITDPPAntiVirusClientInfoAccessCard, string.Empty, string.Empty, Keys.SITAzureAutoFixFileUploadAccessCard, Keys.SITAzureOobeFileUploadAccessCard }
            };

            var actual = new[]
            {
                _provider.GetGeneratedKeyCollection(environment), _provider.GetGeneratedKeyClickfeed(environment), _provider.GetClientInfoServiceProviderKey(environment),
                _provider.GetGeneratedKeyDebugLog(environment), _provider.GetGeneratedKeyFullSysInfo(environment), _provider.GetGeneratedKeyAutoFix(environment), _provider.GetGeneratedKeyOobe(environment)
            };

            Assert.Equal(expected, actual);
        }

        [Theory]
        [InlineData("UAT")]
        [InlineData("PROD")]
        [InlineData("SIT")]
        public void EveryHeartBeatKeyOfTheEnvironmentCanBeChosen(string environment)
        {
            // Both members of the pair are collections of keys. Any name outside UAT and PROD,
            // here SIT, takes the SIT pair.
            var (tokens, apiKeys) = environment switch
            {
                "UAT" => (Keys.UATHeartBeatAccessCard, Keys.UATHeartBeatEApiKey),
                "PROD" => (Keys.PRODHeartBeatAccessCard, Keys.PRODHeartBeatEApiKey),
                _ => (Keys.SITHeartBeatAccessCard, Keys.SITHeartBeatEApiKey)
            };
            var chosenTokens = new HashSet<string>();
            var chosenApiKeys = new HashSet<string>();

            // Each getter returns one key per call, so 400 calls are made to reach every member of
            // the set. Both sides are sorted before comparing because HashSet order is not
            // defined. The assert also fails if a key from outside the environment's set turns up.
            for (int i = 0; i < 400; i++)
            {
                chosenTokens.Add(_provider.GetGeneratedHBKey(environment));
                chosenApiKeys.Add(_provider.GetHeartBeatETorritixApiKey(environment));
            }

            Assert.Equal(tokens.OrderBy(x => x), chosenTokens.OrderBy(x => x));
            Assert.Equal(apiKeys.OrderBy(x => x), chosenApiKeys.OrderBy(x => x));
        }
    }
}
