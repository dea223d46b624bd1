using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

// The engine stand-in and the game keep static state (PlayerPrefs' folder, PlayerProfile), so the tests that call
// them in-process must not overlap: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The server stand-in, run as its own process on free ports of 127.0.0.1, as the README's start line runs it.
    /// </summary>
    public sealed class ServerProcess : IDisposable
    {
        readonly Process m_process;
        public int HttpPort { get; private set; }
        public int UdpPort { get; private set; }
        public string MasterUrl { get { return "http://127.0.0.1:" + HttpPort + "/"; } }

        /// <summary>Starts the server; args are its other options (e.g. --vars FILE).</summary>
        public ServerProcess(string args = "")
        {
            m_process = GameRun.Start("GameServer.dll", "--http 0 --udp 0 " + args);
            while (HttpPort == 0 || UdpPort == 0)
            {
                string line = m_process.StandardOutput.ReadLine();
                if (line == null) throw new InvalidOperationException("the server stand-in stopped: " + m_process.StandardError.ReadToEnd());
                string[] parts = line.Split(' ');
                if (parts.Length == 2 && parts[0] == "HTTP") HttpPort = int.Parse(parts[1]);
                if (parts.Length == 2 && parts[0] == "UDP") UdpPort = int.Parse(parts[1]);
            }
            m_process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
            m_process.StandardError.BaseStream.CopyToAsync(Stream.Null);
        }

        /// <summary>A server whose game vars take the fields of this JSON object (--vars, from a file of its own), and these other arguments.</summary>
        public static ServerProcess WithVars(string json, string args = "")
        {
            string vars = Path.Combine(GameRun.NewDataFolder(), "vars.json");
            File.WriteAllText(vars, json);
            return new ServerProcess("--vars \"" + vars + "\" " + args);
        }

        /// <summary>Sends one request datagram to the game server as the game's UDP clients do and gives its answer.</summary>
        public string Send(string request)
        {
            using (System.Net.Sockets.UdpClient udp = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0)))
            {
                udp.Client.ReceiveTimeout = 5000;
                byte[] bytes = Encoding.ASCII.GetBytes(request);
                udp.Send(bytes, bytes.Length, new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, UdpPort));
                System.Net.IPEndPoint from = null;
                return Encoding.ASCII.GetString(udp.Receive(ref from));
            }
        }

        public void Dispose()
        {
            if (!m_process.HasExited) m_process.Kill(true);
            m_process.Dispose();
        }
    }

    /// <summary>
    /// A game run as its own process whose console is fed over time, for two players playing at once: Begin
    /// writes commands, End waits until the game has run them and gives what they printed.
    /// </summary>
    public sealed class LiveGame : IDisposable
    {
        readonly Process m_game;
        readonly StringBuilder m_output = new StringBuilder(), m_log = new StringBuilder();
        int m_marks, m_read;

        public LiveGame(ServerProcess server, string dataFolder, string args = "")
        {
            m_game = GameRun.Start("Game.dll", "--master " + server.MasterUrl + " --data \"" + dataFolder + "\" " + args, Path.Combine(dataFolder, "GooglePlayGames"));
            m_game.OutputDataReceived += (s, e) => { lock (m_output) { m_output.Append(e.Data).Append('\n'); Monitor.PulseAll(m_output); } };
            m_game.ErrorDataReceived += (s, e) => { lock (m_log) m_log.AppendLine(e.Data); };
            m_game.BeginOutputReadLine();
            m_game.BeginErrorReadLine();
        }

        /// <summary>The log so far.</summary>
        public string Log { get { lock (m_log) return m_log.ToString(); } }

        /// <summary>Writes the commands; a click on a button that does not exist marks their end in the output.</summary>
        public void Begin(string script)
        {
            m_game.StandardInput.Write(script.Replace("\r", "") + "\nclick ~end" + (++m_marks) + "\n");
            m_game.StandardInput.Flush();
        }

        /// <summary>Waits until the game has run the commands of the last Begin; gives what they printed.</summary>
        public string End()
        {
            string mark = "no such button ~end" + m_marks + "\n";
            lock (m_output)
            {
                int at;
                while ((at = m_output.ToString().IndexOf(mark, m_read, StringComparison.Ordinal)) < 0)
                    if (!Monitor.Wait(m_output, 120000)) throw new TimeoutException("the game did not answer: " + Log);
                string printed = m_output.ToString(m_read, at - m_read);
                m_read = at + mark.Length;
                return printed;
            }
        }

        /// <summary>Runs the commands and gives what they printed.</summary>
        public string Do(string script)
        {
            Begin(script);
            return End();
        }

        public void Dispose()
        {
            try { m_game.StandardInput.Write("quit\n"); m_game.StandardInput.Close(); } catch (IOException) { }
            if (!m_game.WaitForExit(20000)) m_game.Kill(true);
            m_game.Dispose();
        }
    }

    /// <summary>
    /// Runs the game's start with a console script on standard input, as a user types it, and gives back
    /// what the console printed.
    /// </summary>
    public static class GameRun
    {
        /// <summary>A new empty folder for one player's PlayerPrefs and saves.</summary>
        public static string NewDataFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Puts the player of this data folder past the tutorial, as its save keeps him: the save's tutorial step is put
        /// past the last step through the game's own PlayerProfile, and the device is signed out of Google Play so
        /// that the cloud copy of the save made during the tutorial is not read back. Gives the player's login.
        /// </summary>
        public static PlayerLogin PastTutorial(string dataFolder)
        {
            lock (typeof(PlayerProfile))
            {
                PlayerLogin login = Login(dataFolder);
                login.tutorialStep = (int)TutorialStep.PVP + 1;
                PlayerProfile.SaveToPlayerPrefs(login, "PL", true);
                Prime31.PlayGameServices.signOut();
                return login;
            }
        }

        /// <summary>The login the save of this data folder keeps, read through the game's own PlayerProfile.</summary>
        public static PlayerLogin Login(string dataFolder)
        {
            lock (typeof(PlayerProfile))
            {
                UnityEngine.Application.SetPersistentDataPath(dataFolder);
                return PlayerProfile.LoadFromPlayerPrefs<PlayerLogin>("PL", true);
            }
        }

        /// <summary>
        /// A new player who has won the stages L001 to L(last), as the game reports a finished match (MEND, three wins
        /// each); past the tutorial (PastTutorial) unless pastTutorial is false, when the wins alone move the tutorial on.
        /// </summary>
        public static string PlayerWithStages(ServerProcess server, int last, bool pastTutorial = true)
        {
            string data = NewDataFolder();
            Run(server, data, "wait 15\n");
            PlayerLogin login = pastTutorial ? PastTutorial(data) : Login(data);
            const string won = "{{\"stage\":\"L0{0:D2}\",\"isWinner\":true,\"earnedStars\":3,\"starColors\":[0,1,2]}}";
            for (int n = 1, rid = 1; n <= last; n++)
                for (int win = 0; win < 3; win++, rid++)
                    server.Send(rid + "|MEND|" + login.id + "|" + login.passcode + "||" + string.Format(won, n));
            return data;
        }

        /// <summary>Starts the dll; cloud is the game's Google Play cloud folder (GAME_GOOGLE_PLAY_CLOUD).</summary>
        public static Process Start(string dll, string args, string cloud = null)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, dll) + "\" " + args)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.Environment["GAME_SPEED"] = "5";
            if (cloud != null) info.Environment["GAME_GOOGLE_PLAY_CLOUD"] = cloud;
            return Process.Start(info);
        }

        /// <summary>Runs the start against the server with the player's data folder, the script's commands and other settings (args); gives what the console printed and the log.
        /// The device's Google Play cloud is a folder of its data folder (an account of its own) unless cloud names another.</summary>
        public static (string Output, string Log) Run(ServerProcess server, string dataFolder, string script, string args = "", string cloud = null)
        {
            using (Process game = Start("Game.dll", "--master " + server.MasterUrl + " --data \"" + dataFolder + "\" " + args, cloud ?? Path.Combine(dataFolder, "GooglePlayGames")))
            {
                StringBuilder log = new StringBuilder();
                game.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
                game.BeginErrorReadLine();
                game.StandardInput.Write(script.Replace("\r", "") + "\nquit\n");
                game.StandardInput.Close();
                var output = game.StandardOutput.ReadToEndAsync();
                if (!game.WaitForExit(240000)) game.Kill(true);
                game.WaitForExit();
                lock (log) return (output.Result, log.ToString());
            }
        }
    }
}
