using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Agent;
using Backend;
using Microsoft.AspNetCore.Builder;
using Microsoft.Data.Sqlite;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Plugin.FileUploads.DataStore;
using Xunit;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads.Tests
{
    [CollectionDefinition("Agent")]
    public class AgentCollection : ICollectionFixture<AgentFixture>
    {
    }

    /// <summary>
    /// One agent stand-in with the started plugin, and the backend stand-in on the address that
    /// endPoints.json names, for the whole test run: the plugin keeps the container of its first
    /// start. Each test resets the state to the example on a fresh copy of its seed.
    /// </summary>
    public sealed class AgentFixture : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("fus-agent-").FullName;
        private readonly string _example = Path.Combine(AppContext.BaseDirectory, "example");
        private readonly WebApplication _backend;
        private readonly string _databaseFile;
        private readonly FileUploadDataAccess _records;
        private int _resets;

        public AgentFixture()
        {
            Store = Path.Combine(_root, "backend-store");
            BackendData = Path.Combine(_root, "backend-data");
            ResetBackendData();
            _backend = BackendHost.Create("http://127.0.0.1:5080", Store, BackendData);
            _backend.StartAsync().GetAwaiter().GetResult();
            Agent = new StandInAgent(NewState());
            FileUpload = StandInAgent.StartFileUpload(Agent, TimeSpan.FromSeconds(60));
            _databaseFile = Path.GetFullPath("FileUploadDataStore.db");
            _records = new FileUploadDataAccess();
        }

        public StandInAgent Agent { get; }

        public FileUpload FileUpload { get; }

        public string Store { get; }

        public string BackendData { get; }

        public AgentState State => Agent.State;

        public string ProgramDataDir => Agent.State.InstallDetails.ProgramDataDir;

        public List<FusDetails> Records => _records.GetFileUploadDetails();

        /// <summary>
        /// The example state on a new copy of its seed, no upload records, an empty backend store and
        /// the backend's shipped data files.
        /// </summary>
        public void Reset()
        {
            Agent.State = NewState();
            Sql("DELETE FROM FileUploadDetails");
            if (Directory.Exists(Store))
            {
                Directory.Delete(Store, true);
            }
            ResetBackendData();
        }

        /// <summary>
        /// Runs SQL on the plugin's record file.
        /// </summary>
        public void Sql(string sql, params (string Name, object Value)[] parameters)
        {
            using var connection = new SqliteConnection($"Data Source={_databaseFile}");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in parameters)
            {
                command.Parameters.AddWithValue(name, value);
            }
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Folders of what the backend received, oldest first: kind is an upload kind such as
        /// "collections", or "clientinfo", or "heartbeat/InstallID".
        /// </summary>
        public List<string> Received(string kind)
        {
            string folder = Path.Combine(Store, kind.Contains('/') || kind == "clientinfo" ? kind : Path.Combine("uploads", kind));
            return Directory.Exists(folder) ? Directory.GetDirectories(folder).OrderBy(x => x).ToList() : new List<string>();
        }

        /// <summary>
        /// Packages are named by the second they are built in; two in one second would share a zip.
        /// </summary>
        public static void NextSecond() => Thread.Sleep(1100);

        /// <summary>
        /// The request headers the backend stored in the folder.
        /// </summary>
        public static Dictionary<string, string> Headers(string folder)
        {
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(folder, "headers.json")));
        }

        /// <summary>
        /// The entry names of the uploaded zip in the folder.
        /// </summary>
        public static List<string> ZipEntries(string folder)
        {
            using ZipArchive zip = ZipFile.OpenRead(UploadedFile(folder));
            return zip.Entries.Select(x => x.FullName).ToList();
        }

        /// <summary>
        /// The uploaded file in the folder.
        /// </summary>
        public static string UploadedFile(string folder)
        {
            return Directory.GetFiles(folder).Single(x => Path.GetFileName(x) != "headers.json");
        }

        /// <summary>
        /// The JSON body the backend stored in the folder.
        /// </summary>
        public static JsonNode Body(string folder, string file)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(folder, file)));
        }

        public void Dispose()
        {
            Agent.Dispose();
            _backend.StopAsync().GetAwaiter().GetResult();
            SqliteConnection.ClearAllPools();
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(_root, true);
        }

        private AgentState NewState()
        {
            JsonNode state = JsonNode.Parse(File.ReadAllText(Path.Combine(_example, "state.json")));
            state["DataFolder"] = Path.Combine(_root, $"data{++_resets}");
            state["SeedFolder"] = Path.Combine(_example, "seed");
            string stateFile = Path.Combine(_root, "state.json");
            File.WriteAllText(stateFile, state.ToJsonString());
            AgentState agentState = AgentState.Load(stateFile);
            // As in the agent stand-in: the plugin reads the OOBE data relative to the current folder.
            Environment.CurrentDirectory = agentState.DataFolder;
            return agentState;
        }

        private void ResetBackendData()
        {
            Directory.CreateDirectory(BackendData);
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
            {
                File.Copy(file, Path.Combine(BackendData, Path.GetFileName(file)), true);
            }
        }
    }
}
