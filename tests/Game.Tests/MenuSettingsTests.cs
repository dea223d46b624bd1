using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Game.Tests
{
    /// <summary>The settings menu's jobs, played at the console against the server stand-in: settings, language, credits,
    /// how to play, help, player profile, Google Play and Facebook sign-in.</summary>
    public class MenuSettingsTests
    {
        const string Menu = "wait 15\n";
        const string Settings = Menu + "click ButtonSettings\nwait 1\n";

        /// <summary>The labels of the settings window (music, sound, chat, language, Facebook, Google Play, player id), from the last show.</summary>
        static string SettingsLabels(string output)
        {
            int at = output.LastIndexOf("\"PID:");
            int from = output.LastIndexOf("<ButtonCloseClick>\n", at);
            return output.Substring(from, output.IndexOf('\n', at) - from);
        }

        [Fact]
        public void SettingsTogglesAreKeptAcrossARestartAndShowThePlayerIdAndVersion()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                var run = GameRun.Run(server, data, Settings + "show\nclick ButtonMusicClick\nclick ButtonSoundClick\nclick ButtonChatClick\nwait 1\nshow");
                Assert.Contains("\"On\"\n  <m_button>\n  \"On\"\n  <m_button>\n  \"On\"", run.Output);
                Assert.Contains("\"Off\"\n  <m_button>\n  \"Off\"\n  <m_button>\n  \"Off\"", SettingsLabels(run.Output));
                Assert.Matches("\"PID:P\\w+ / VER:1.5 \\(Android\\)\"", run.Output);
                var again = GameRun.Run(server, data, Settings + "show");
                Assert.Contains("\"Off\"\n  <m_button>\n  \"Off\"\n  <m_button>\n  \"Off\"", SettingsLabels(again.Output));
                Assert.Equal(SettingsLabels(run.Output), SettingsLabels(again.Output));
            }
        }

        [Fact]
        public void APickedLanguageRelabelsTheMenuAndIsKept()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                var run = GameRun.Run(server, data, Settings + "click ButtonLanguageClick\nwait 1\nshow\nclick x_Portuguese/m_button\nwait 1\nshow");
                Assert.Contains("[UI Root/ManagerUIMain/m_windowSettings/m_windowLanguages/Panel]\n  \"English\"\n  \"Portuguese\"\n  <m_button>", run.Output);
                Assert.Contains("\"Japanese\"", run.Output);
                Assert.Contains("\"Ligado\"\n  <m_button>\n  \"Ligado\"\n  <m_button>\n  \"Ligado\"\n  <m_button>\n  \"Português\"", SettingsLabels(run.Output));
                var again = GameRun.Run(server, data, Settings + "show");
                Assert.Contains("\"Português\"\n  <m_button>\n  \"Conectar\"", SettingsLabels(again.Output));
            }
        }

        [Fact]
        public void CreditsListTheirTextFileLines()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Settings + "click ButtonCreditsClick\nwait 2\nshow");
                Assert.Contains("[UI Root/ManagerUIMain/m_screenCredits/Panel]\n  \"Credits\"\n  \" | \"\n  \"Game design and programming | \"\n  \"The development team\"", run.Output);
                Assert.Contains("\"Thank you for playing!\"", run.Output);
            }
        }

        [Fact]
        public void HowToPlayShowsTheRules()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Settings + "click ButtonHowToPlayClick\nwait 2\nshow\nclick m_windowHowToPlay/ButtonCloseClick\nwait 1\nshow");
                Assert.Contains("[UI Root/ManagerUIMain/m_windowHowToPlay/Panel]\n  \"Drag on the board to aim your bow", run.Output);
                Assert.Contains("\"PID:", run.Output.Substring(run.Output.LastIndexOf("[UI Root]")));
            }
        }

        [Fact]
        public void HelpEntriesOpenOneAtATime()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Settings + "click ButtonHelpAndSupportClick\nwait 2\nshow\n"
                    + "click 0000_help/m_button\nwait 2\nclick 0001_help/m_button\nwait 2\nshow");
                string first = run.Output.Substring(0, run.Output.IndexOf("clicked UI Root/ManagerUIMain/m_windowHelpAndSupport"));
                Assert.Contains("\"How do I play?\"\n  \"+\"\n  <m_button>\n  \"How do I get new cards?\"\n  \"+\"", first);
                Assert.DoesNotContain("Open the key chest", first);
                string last = run.Output.Substring(run.Output.LastIndexOf("[UI Root/ManagerUIMain/m_windowHelpAndSupport/Panel]"));
                Assert.Contains("\"How do I play?\"\n  \"+\"\n  \"Buy card packs in the shop with seeds or tokens.\"\n  \"Open the key chest to pick a card.\"\n  <m_button>\n  \"How do I get new cards?\"\n  \"-\"", last);
                Assert.DoesNotContain("Hit targets of your colour", last);
            }
        }

        [Fact]
        public void AProfileNameIsRefusedWhenEmptyAndKeptWhenTheServerTakesIt()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                var run = GameRun.Run(server, data, Menu + "click ButtonLevelUp\nwait 2\ntype m_playerName \nclick ButtonOkPressed\nwait 2\nshow\n"
                    + "click ButtonClickYes\nwait 1\ntype m_playerName Robin Hood\nclick ButtonOkPressed\nwait 2");
                Assert.Contains("\"That name is not valid.  |  | (E:E03/", run.Output);
                Assert.Contains("SetPlayerInfo: Error = E03", run.Log);
                Assert.Contains("SetPlayerInfo: OK.", run.Log);
                var again = GameRun.Run(server, data, Menu + "click ButtonLevelUp\nwait 2\nshow");
                Assert.Contains("Player data loaded: Robin Hood (", again.Log);
                Assert.Contains("\"Robin Hood\"", again.Output);
            }
        }

        [Fact]
        public void GooglePlaySignsOutAndInAndItsCloudSaveRestoresThePlayerOnAnotherDevice()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                var run = GameRun.Run(server, data, Settings + "show\nclick ButtonGooglePlayClick\nwait 1\nshow\nclick ButtonGooglePlayClick\nwait 2\nshow");
                string[] shows = run.Output.Split("[UI Root]\n");
                Assert.Contains("\"Connect\"\n  <m_button>\n  <m_button>\n  <m_button>\n  <m_button>\n  \"Disconnect\"", shows[1]);
                Assert.Contains("\"Connect\"\n  <m_button>\n  <m_button>\n  <m_button>\n  <m_button>\n  \"Connect\"", shows[2]);
                Assert.Contains("\"Connect\"\n  <m_button>\n  <m_button>\n  <m_button>\n  <m_button>\n  \"Disconnect\"", shows[3]);
                Assert.Contains("GPS_saveSnapshotSucceededEvent", run.Log);
                string device = GameRun.NewDataFolder();
                CopyFolder(Path.Combine(data, "GooglePlayGames"), Path.Combine(device, "GooglePlayGames"));
                var other = GameRun.Run(server, device, Settings + "show");
                Assert.Contains("GPS_loadSnapshotSucceededEvent", other.Log);
                Assert.Equal(PlayerId(run.Output), PlayerId(other.Output));
            }
        }

        [Fact]
        public void FacebookLogsInAndOutFromTheProfile()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                string profileFacebook = "click ButtonLevelUp\nwait 2\nclick ButtonFacebookPressed\nwait 3\nclick ButtonCancelPressed\nwait 1\nclick ButtonSettings\nwait 1\nshow\n";
                var run = GameRun.Run(server, data, Menu + profileFacebook + "click m_windowSettings/ButtonCloseClick\nwait 1\n" + profileFacebook);
                Assert.Contains("Facebook EnterState: Connected", run.Log);
                Assert.Contains("ManagerFacebook.Init: On friends info, 2 friend(s)", run.Log);
                string[] shows = run.Output.Split("[UI Root]\n");
                Assert.Contains("\"English\"\n  <m_button>\n  \"Disconnect\"", shows[1]);
                Assert.Contains("\"English\"\n  <m_button>\n  \"Connect\"", shows[2]);
                var again = GameRun.Run(server, data, Settings + "show");
                Assert.Contains("\"English\"\n  <m_button>\n  \"Connect\"", again.Output);
            }
        }

        [Fact]
        public void WonStagesGiveTheXPOfALevelUpThatThePortraitShows()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                var run = GameRun.Run(server, data, Menu + "show");
                Assert.Contains("<m_uiPlayerPortrait>\n    \"0\"\n    \"1\"", run.Output);
                PlayerLogin login = SavedLogin(data);
                const string won = "{\"stage\":\"L001\",\"isWinner\":true,\"earnedStars\":3,\"starColors\":[0,1,2]}";
                Assert.StartsWith("1|OK|", Send(server, "1|MEND|" + login.id + "|" + login.passcode + "||" + won));
                Assert.StartsWith("2|OK|", Send(server, "2|MEND|" + login.id + "|" + login.passcode + "||" + won));
                var again = GameRun.Run(server, data, Menu + "show");
                Assert.Contains("<m_uiPlayerPortrait>\n    \"160\"\n    \"1\"", again.Output);
                Assert.Equal(1, new PlayerInfo { xp = 160 }.LevelUpsAvail());
            }
        }

        /// <summary>The player's login as the game keeps it in its save (PlayerProfile reads it).</summary>
        static PlayerLogin SavedLogin(string data)
        {
            lock (typeof(PlayerProfile))
            {
                UnityEngine.Application.SetPersistentDataPath(data);
                return PlayerProfile.LoadFromPlayerPrefs<PlayerLogin>("PL", true);
            }
        }

        /// <summary>Sends one request datagram to the game server as the game's UDP clients do and gives its answer.</summary>
        static string Send(ServerProcess server, string request)
        {
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                udp.Client.ReceiveTimeout = 5000;
                byte[] bytes = Encoding.ASCII.GetBytes(request);
                udp.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, server.UdpPort));
                IPEndPoint from = null;
                return Encoding.ASCII.GetString(udp.Receive(ref from));
            }
        }

        static string PlayerId(string output)
        {
            int at = output.LastIndexOf("\"PID:");
            return output.Substring(at, output.IndexOf(' ', at) - at);
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }
    }
}
