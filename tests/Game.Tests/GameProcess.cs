using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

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

        public ServerProcess()
        {
            m_process = GameRun.Start("GameServer.dll", "--http 0 --udp 0");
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

        public void Dispose()
        {
            if (!m_process.HasExited) m_process.Kill(true);
            m_process.Dispose();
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

        public static Process Start(string dll, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, dll) + "\" " + args)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.Environment["GAME_SPEED"] = "5";
            return Process.Start(info);
        }

        /// <summary>Runs the start against the server with the player's data folder, the script's commands and other settings (args); gives what the console printed and the log.</summary>
        public static (string Output, string Log) Run(ServerProcess server, string dataFolder, string script, string args = "")
        {
            using (Process game = Start("Game.dll", "--master " + server.MasterUrl + " --data \"" + dataFolder + "\" " + args))
            {
                StringBuilder log = new StringBuilder();
                game.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
                game.BeginErrorReadLine();
                game.StandardInput.Write(script.Replace("\r", "") + "\nquit\n");
                game.StandardInput.Close();
                string output = game.StandardOutput.ReadToEnd();
                if (!game.WaitForExit(300000)) game.Kill(true);
                lock (log) return (output, log.ToString());
            }
        }
    }
}
