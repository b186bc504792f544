// Stand-in of the agent service that hosts the FileUpload plugin, as a console program; a
// stand-in, not the real agent.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torritix.SupportAssist.Client.Plugin.FileUploads;

namespace Agent
{
    /// <summary>
    /// Entry point: <c>Agent &lt;state.json&gt; [Field.Path=json ...]</c> loads the state, changes the
    /// given fields (such as SubClientType=Commercial), starts the plugin in the data folder and runs
    /// the commands read from standard input. The plugin logs to standard error;
    /// standard output holds only "started" and the results.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the agent stand-in until end of input or quit.
        /// </summary>
        public static async Task<int> Main(string[] args)
        {
            if (args.Length == 0 || args.Skip(1).Any(a => a.IndexOf('=') <= 0))
            {
                Console.Error.WriteLine("usage: Agent <state.json> [Field.Path=json ...]");
                return 2;
            }

            AgentState state = AgentState.Load(args[0]);
            foreach (string change in args.Skip(1))
            {
                state = state.With(change[..change.IndexOf('=')], change[(change.IndexOf('=') + 1)..]);
            }
            Directory.CreateDirectory(state.DataFolder);
            // The plugin keeps FileUploadDataStore.db in the current folder and reads the OOBE data
            // from the relative folder "oobe" (see AgentState), so the agent works in the data folder.
            Environment.CurrentDirectory = state.DataFolder;

            using (var agent = new StandInAgent(state))
            {
                FileUpload fileUpload;
                try
                {
                    fileUpload = StandInAgent.StartFileUpload(agent, TimeSpan.FromSeconds(60));
                }
                catch (TimeoutException ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    return 1;
                }
                Console.WriteLine("started");

                var runner = new CommandRunner(agent, fileUpload, Console.Out);
                bool running = true;
                while (running)
                {
                    string line = Console.ReadLine();
                    running = line != null && await runner.ExecuteAsync(line);
                }
                fileUpload.OnStopPlugin();
            }
            return 0;
        }
    }
}
