using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;

namespace Torritix.SupportAssist.Client.RestFramework
{
    /// <summary>
    /// HTTP verbs; both spellings of POST stand for the same verb.
    /// </summary>
    public enum EHttpRestVerb
    {
        Post,
        POST = Post
    }

    /// <summary>
    /// Calls REST services with JSON answers.
    /// </summary>
    public interface IRestClient
    {
        /// <summary>
        /// Sends the body as JSON with both header sets and reads the JSON answer; an error status
        /// or a failed request gives default(TResponse) and the status in errorCode.
        /// </summary>
        TResponse PerformAction<TRequest, TResponse>(EHttpRestVerb verb, string uri, Dictionary<string, string> headers, TRequest body, Dictionary<string, string> additionalHeaders, out string errorCode);

        /// <summary>
        /// Sends the file's bytes with both header sets and reads the JSON answer, as PerformAction does.
        /// </summary>
        TResponse PerformActionForFileUpload<TResponse>(EHttpRestVerb verb, string uri, Dictionary<string, string> headers, byte[] content, Dictionary<string, string> additionalHeaders, out string errorCode);
    }

    /// <summary>
    /// IRestClient over HttpClient.
    /// </summary>
    public class RestClient : IRestClient
    {
        private static readonly HttpClient _httpClient = new HttpClient();
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        /// <inheritdoc/>
        public TResponse PerformAction<TRequest, TResponse>(EHttpRestVerb verb, string uri, Dictionary<string, string> headers, TRequest body, Dictionary<string, string> additionalHeaders, out string errorCode)
        {
            string json = JsonSerializer.Serialize(body, body?.GetType() ?? typeof(object));
            return Send<TResponse>(verb, uri, headers, new StringContent(json, Encoding.UTF8, "application/json"), additionalHeaders, out errorCode);
        }

        /// <inheritdoc/>
        public TResponse PerformActionForFileUpload<TResponse>(EHttpRestVerb verb, string uri, Dictionary<string, string> headers, byte[] content, Dictionary<string, string> additionalHeaders, out string errorCode)
        {
            var byteContent = new ByteArrayContent(content ?? Array.Empty<byte>());
            byteContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            return Send<TResponse>(verb, uri, headers, byteContent, additionalHeaders, out errorCode);
        }

        private static TResponse Send<TResponse>(EHttpRestVerb verb, string uri, Dictionary<string, string> headers, HttpContent content, Dictionary<string, string> additionalHeaders, out string errorCode)
        {
            try
            {
                using (var request = new HttpRequestMessage(new HttpMethod(verb.ToString().ToUpperInvariant()), uri) { Content = content })
                {
                    // A header of the additional set replaces one of the same name in the first set.
                    foreach (var header in (headers ?? new Dictionary<string, string>()).Concat(additionalHeaders ?? new Dictionary<string, string>()))
                    {
                        request.Headers.Remove(header.Key);
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value ?? string.Empty);
                    }
                    using (HttpResponseMessage response = _httpClient.Send(request))
                    {
                        errorCode = ((int)response.StatusCode).ToString();
                        if (!response.IsSuccessStatusCode)
                        {
                            return default;
                        }
                        using (var stream = response.Content.ReadAsStream())
                        {
                            return JsonSerializer.Deserialize<TResponse>(stream, _options);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errorCode = ex.Message;
                return default;
            }
        }
    }

    /// <summary>
    /// Registers the REST client.
    /// </summary>
    public static class RestClientServiceCollectionExtensions
    {
        /// <summary>
        /// Registers IRestClient.
        /// </summary>
        public static IServiceCollection AddRestClient(this IServiceCollection services)
        {
            return services.AddSingleton<IRestClient, RestClient>();
        }
    }
}
