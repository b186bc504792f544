// Stand-in of the backend services (file upload, client info, heartbeat, update catalog); not the real service.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Backend
{
    /// <summary>
    /// Builds the stand-in backend web application and its routes.
    /// </summary>
    public static class BackendHost
    {
        private static readonly string[] _uploadKinds = { "collections", "logs", "fullsysinfo", "oobe", "clickstream" };

        private static readonly JsonSerializerOptions _answerOptions = new JsonSerializerOptions { PropertyNamingPolicy = null };

        private static readonly JsonSerializerOptions _fileOptions = new JsonSerializerOptions { WriteIndented = true };

        private static readonly object _folderLock = new object();

        /// <summary>
        /// Builds (does not start) the app bound to <paramref name="url"/>, storing received data under
        /// <paramref name="storeDir"/> and reading data files from <paramref name="dataDir"/>.
        /// </summary>
        public static WebApplication Create(string url, string storeDir, string dataDir)
        {
            storeDir = Path.GetFullPath(storeDir);
            dataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(storeDir);

            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
            WebApplication app = builder.Build();

            app.Use(async (context, next) =>
            {
                try
                {
                    await next();
                }
                catch (Exception ex)
                {
                    context.Response.Clear();
                    context.Response.StatusCode = 500;
                    await context.Response.WriteAsJsonAsync(new { Code = "500", Message = ex.Message }, _answerOptions);
                }
                Console.WriteLine($"{context.Request.Method} {context.Request.Path} -> {context.Response.StatusCode}");
            });

            app.MapPost("/api/upload/clientinfo", async (HttpRequest request) =>
            {
                byte[] body = await ReadBodyAsync(request);
                string folder = NewFolder(Path.Combine(storeDir, "clientinfo"), $"{Stamp()}_{Guid.NewGuid()}");
                File.WriteAllBytes(Path.Combine(folder, "body.json"), body);
                WriteHeaders(folder, request);
                return Answer(200, new { Code = "10", Message = "Client info received" });
            });

            app.MapPost("/api/upload/{kind}", async (string kind, HttpRequest request) =>
            {
                if (!_uploadKinds.Contains(kind))
                {
                    return Answer(404, new { Code = "404", Message = $"Unknown upload kind: {kind}" });
                }
                if (!HasHeaders(request, "DeviceID", "AuthToken"))
                {
                    return Answer(401, new { Code = "401", Message = "DeviceID and AuthToken headers are required" });
                }
                byte[] body = await ReadBodyAsync(request);
                if (!IsZip(body) && !IsGzip(body))
                {
                    return Answer(200, new { Code = "26", Message = "Invalid file", FileToken = (string)null });
                }
                string token = Guid.NewGuid().ToString();
                string folder = NewFolder(Path.Combine(storeDir, "uploads", kind), $"{Stamp()}_{token}");
                File.WriteAllBytes(Path.Combine(folder, StoredFileName(request.Headers["FileName"].ToString())), body);
                WriteHeaders(folder, request);
                return Answer(200, new { Code = "10", Message = "File uploaded successfully", FileToken = token });
            });

            app.MapPost("/api/heartbeat/{installId}/info", async (string installId, HttpRequest request) =>
            {
                if (!HasHeaders(request, "apikey", "Token"))
                {
                    return Answer(401, new { Code = "401", Message = "apikey and Token headers are required" });
                }
                if (installId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || installId.Trim('.').Length == 0)
                {
                    return Answer(404, new { Code = "404", Message = "Invalid install id" });
                }
                byte[] body = await ReadBodyAsync(request);
                string folder = NewFolder(Path.Combine(storeDir, "heartbeat", installId), Stamp());
                File.WriteAllBytes(Path.Combine(folder, "message.json"), body);
                WriteHeaders(folder, request);

                string dataFile = Path.Combine(dataDir, "heartbeat.json");
                JsonNode data = File.Exists(dataFile) ? JsonNode.Parse(File.ReadAllText(dataFile)) : null;
                return Answer(200, new
                {
                    Code = "10",
                    Message = "Heartbeat received",
                    Payload = data?["Payload"]?.DeepClone(),
                    EntitlementLastUpdatedDate = data?["EntitlementLastUpdatedDate"]?.DeepClone()
                });
            });

            app.MapGet("/api/catalog", () =>
            {
                string catalogFile = Path.Combine(dataDir, "catalog.json");
                if (!File.Exists(catalogFile))
                {
                    return Answer(404, new { Code = "404", Message = "No catalog" });
                }
                return Results.Content(File.ReadAllText(catalogFile), "application/json");
            });

            return app;
        }

        private static IResult Answer(int status, object value)
        {
            return Results.Json(value, _answerOptions, statusCode: status);
        }

        private static bool HasHeaders(HttpRequest request, params string[] names)
        {
            return names.All(name => !string.IsNullOrWhiteSpace(request.Headers[name].ToString()));
        }

        private static async Task<byte[]> ReadBodyAsync(HttpRequest request)
        {
            using MemoryStream buffer = new MemoryStream();
            await request.Body.CopyToAsync(buffer);
            return buffer.ToArray();
        }

        private static bool IsZip(byte[] data)
        {
            return data.Length >= 4 && data[0] == 0x50 && data[1] == 0x4B
                && ((data[2] == 0x03 && data[3] == 0x04) || (data[2] == 0x05 && data[3] == 0x06));
        }

        private static bool IsGzip(byte[] data)
        {
            return data.Length >= 2 && data[0] == 0x1F && data[1] == 0x8B;
        }

        /// <summary>Bare file name from the FileName header (Windows or Unix path), or upload.bin.</summary>
        private static string StoredFileName(string header)
        {
            string name = Path.GetFileName(header.Replace('\\', '/')).Trim();
            return name.Length == 0 || name == "." || name == ".." ? "upload.bin" : name;
        }

        private static string Stamp()
        {
            return DateTime.UtcNow.ToString("yyyyMMddHHmmssfff");
        }

        /// <summary>Creates a new folder, adding a suffix if two requests land in the same millisecond.</summary>
        private static string NewFolder(string parent, string name)
        {
            lock (_folderLock)
            {
                string path = Path.Combine(parent, name);
                for (int i = 1; Directory.Exists(path); i++)
                {
                    path = Path.Combine(parent, $"{name}_{i}");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        private static void WriteHeaders(string folder, HttpRequest request)
        {
            Dictionary<string, string> headers = request.Headers.ToDictionary(h => h.Key, h => h.Value.ToString());
            File.WriteAllText(Path.Combine(folder, "headers.json"), JsonSerializer.Serialize(headers, _fileOptions));
        }
    }
}
