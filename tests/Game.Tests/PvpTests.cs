using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Game.Tests
{
    /// <summary>PvP with a friend: two games on this machine against the same server stand-in, fed at the same time.</summary>
    public class PvpTests
    {
        const string Menu = "wait 15\nclick ButtonOk\nwait 1\n";
        const string PvpList = "click m_screenStartPvp/ButtonPressed\nwait 3\n";

        /// <summary>
        /// A player past the tutorial with the PvP stage unlocked, as a player gets there: a first run makes the
        /// account; the save's tutorial step is put past the last step (and the device signed out of Google Play, so
        /// that the cloud copy of the save is not read back); the five training stages are reported won to the server
        /// as the game reports a finished match (MEND), the last one unlocking the PvP stage.
        /// </summary>
        static PlayerLogin PvpPlayer(ServerProcess server, string data)
        {
            GameRun.Run(server, data, "wait 15");
            PlayerLogin login = GameRun.PastTutorial(data);
            for (int n = 1; n <= 5; n++)
                Assert.StartsWith(n + "|OK|", server.Send(n + "|MEND|" + login.id + "|" + login.passcode + "||{\"stage\":\"L00" + n + "\",\"isWinner\":true}"));
            return login;
        }

        /// <summary>Two such players, made at the same time; their data folders.</summary>
        static (string A, string B, PlayerLogin LoginB) TwoPlayers(ServerProcess server)
        {
            string a = GameRun.NewDataFolder(), b = GameRun.NewDataFolder();
            Task<PlayerLogin> first = Task.Run(() => PvpPlayer(server, a));
            PlayerLogin loginB = PvpPlayer(server, b);
            first.Wait();
            return (a, b, loginB);
        }

        /// <summary>Runs the commands on both games at once (B's own when given); gives what each printed.</summary>
        static (string A, string B) Both(LiveGame a, LiveGame b, string script, string scriptB = null)
        {
            a.Begin(script);
            b.Begin(scriptB ?? script);
            return (a.End(), b.End());
        }

        /// <summary>Runs the commands on both games at once, again and again, until what they printed passes the check.</summary>
        static (string A, string B) Until(LiveGame a, LiveGame b, string script, Func<string, string, bool> check, int tries = 40)
        {
            for (int i = 0; i < tries; i++)
            {
                var printed = Both(a, b, script);
                if (check(printed.A, printed.B)) return printed;
            }
            throw new Xunit.Sdk.XunitException("not reached in " + tries + " runs of: " + script + "\nA:\n" + Tail(a.Log) + "\nB:\n" + Tail(b.Log));
        }

        /// <summary>B accepts the challenge; both games come to the card picking, whose shows this returns.</summary>
        static (string A, string B) AcceptAndPick(LiveGame a, LiveGame b)
        {
            b.Do("click m_yes");
            return Until(a, b, "wait 1\nshow", (sa, sb) => sa.Contains("<ButtonConfirm>") && sb.Contains("<ButtonConfirm>"));
        }

        /// <summary>Both confirm their cards; waits until the match has begun in both.</summary>
        static void Begin(LiveGame a, LiveGame b)
        {
            Both(a, b, "click ButtonConfirm");
            Until(a, b, "wait 1", (sa, sb) => a.Log.Contains("ManagerGame: match begins") && b.Log.Contains("ManagerGame: match begins"));
        }

        /// <summary>A adds B by B's PvP id from the PvP list; once B is online there, A challenges him.</summary>
        static void AddAndChallenge(LiveGame a, LiveGame b, PlayerLogin loginB)
        {
            Both(a, b, Menu + PvpList);
            string added = a.Do("click ButtonFriendPressed\nwait 1\ntype m_friendID " + loginB.info.pvpId + "\nclick ButtonAddPressed\nwait 2\nshow\nclick ButtonClickYes\nwait 1");
            Assert.Contains("\"Friend added!\"", added);
            var online = Until(a, b, "wait 1\nshow", (sa, sb) => sa.Contains("<m_buttonPlay>"));
            Assert.Contains("\"" + loginB.info.gameName + "\"\n  \"Online\"", online.A);
            a.Do("click m_buttonPlay");
            var challenged = Until(a, b, "wait 1\nshow", (sa, sb) => sb.Contains("\"New challenger!\""));
            Assert.Contains("\"Awaiting reply\"", challenged.A);
            Assert.DoesNotContain("<m_yes>", challenged.A);
            Assert.Contains("<m_yes>", challenged.B);
        }

        [Fact]
        public void AFriendAddedByIdIsChallengedAcceptsAndBothPlayTheSameMatchUntilOneGivesUp()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var players = TwoPlayers(server);
                using (LiveGame a = new LiveGame(server, players.A))
                using (LiveGame b = new LiveGame(server, players.B))
                {
                    AddAndChallenge(a, b, players.LoginB);
                    var picking = AcceptAndPick(a, b);
                    Assert.Contains("\"Play\"", picking.A);
                    Begin(a, b);
                    foreach (LiveGame g in new[] { a, b }) Assert.Contains("ManagerGame: OnlineMultiplayer match on stage L030", g.Log);
                    string board = "MapLoader: selected ";
                    Assert.Equal(Line(a.Log, board), Line(b.Log, board));
                    Assert.NotEqual(Line(a.Log, "ManagerGame: match begins"), Line(b.Log, "ManagerGame: match begins"));
                    Both(a, b, "wait 2", "click ButtonChat\nwait 1\nclick Hello\nwait 1");
                    Until(a, b, "wait 1\nshow", (sa, sb) => sa.Contains("\"Hello!\""));
                    // once his balloon is gone, B gives up through the chat menu
                    Both(a, b, "wait 10", "wait 8\nclick ButtonChat\nwait 1\nclick Forfeit\nwait 1\nclick ButtonClickYes");
                    Until(a, b, "wait 1\nshow", (sa, sb) => sa.Contains("\"Your opponent gave up!\"") && sb.Contains("\"Defeat\""));
                    // the end screen's tap goes on to the level up both have earned
                    var closed = Both(a, b, "wait 10\nclick m_screenEndGame/ButtonCloseClick\nwait 3\nshow");
                    foreach (string s in new[] { closed.A, closed.B }) Assert.Contains("\"Level up! You have 2 energy points to spend.\"", s);
                    // B's forfeit reached the server first: A's card in B's list counts the match without a restart
                    string listB = b.Do("click m_screenLevelUp/ButtonCloseClick\nwait 3\n" + PvpList + "show");
                    Assert.Contains("\"1 Wins / 0 Draws / 0 Losses\"", listB); // A's card (B's own has his loss)
                    foreach (LiveGame g in new[] { a, b }) Assert.DoesNotContain("Localization key not found", g.Log);
                }
                string list = GameRun.Run(server, players.A, Menu + PvpList + "show").Output;
                Assert.Contains("\"1 Wins / 0 Draws / 0 Losses\"", list);
                // A's own card, then B's
                Assert.Contains("\"0 Wins / 0 Draws / 1 Losses\"", list.Substring(list.IndexOf("\"" + players.LoginB.info.gameName + "\"")));
            }
        }

        [Fact]
        public void EachTurnPlayedInOneGameIsPlayedInTheOtherAndBothEndTheMatchAlikeAndCountIt()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var players = TwoPlayers(server);
                int resultA;
                using (LiveGame a = new LiveGame(server, players.A))
                using (LiveGame b = new LiveGame(server, players.B))
                {
                    AddAndChallenge(a, b, players.LoginB);
                    AcceptAndPick(a, b);
                    Begin(a, b);
                    // The first player picks his fire card, which the other game shows, and burns a colour with it (a tap on a target).
                    LiveGame first = a.Log.Contains("match begins, first player 0") ? a : b, other = first == a ? b : a;
                    // (once his turn has begun: a board that turned can take a few more seconds to settle)
                    Both(first, other, "wait 6");
                    Until(first, other, "wait 0.5", (sf, so) => first.Log.TrimEnd().EndsWith("Player Entering On State: Resting"));
                    Both(first, other, "click ButtonCards\nwait 1\nclick 00_Fire/ButtonSelf", "wait 1");
                    Until(other, first, "wait 0.5\nshow", (so, sf) => so.Contains("\"Burn Color\""), 10);
                    Both(first, other, "touch 300 560\nwait 0.1\nrelease\nwait 0.5\ntouch 420 760\nwait 0.1\nrelease\nwait 0.5\ntouch 250 900\nwait 0.1\nrelease\nwait 4", "wait 5.8");
                    // Then both type the same each time: a drag aims (its release doesn't shoot), a tap shoots; only the game whose turn it is plays it.
                    var shown = (A: "", B: "");
                    for (int i = 0; i < 80 && !(shown.A.Contains("m_screenEndGame") && shown.B.Contains("m_screenEndGame")); i++)
                    {
                        int x = 200 + 37 * (i % 9);
                        shown = Both(a, b, "touch 360 700\nwait 0.3\ndrag " + x + " 700\nwait 0.3\nrelease\nwait 0.2\ntouch " + x + " 700\nwait 0.1\nrelease\nwait 3\nshow");
                    }
                    // every turn ends with the same scores and board in both games
                    string[] turnsA = Lines(a.Log, "ManagerGame: turn "), turnsB = Lines(b.Log, "ManagerGame: turn ");
                    Assert.Equal(turnsA, turnsB);
                    Assert.Matches("^ManagerGame: turn 1 over, \\S+ 0, \\S+ 0, board .*\\.", turnsA[0]); // the burnt targets, no points
                    Assert.Matches(" [1-9][0-9]*, .* [1-9][0-9]*, board ", turnsA[turnsA.Length - 1]);
                    Assert.Equal(Line(a.Log, "ManagerGame: match over"), Line(b.Log, "ManagerGame: match over"));
                    // the same result in both, and the end screen's tap goes on to the level up both players have earned
                    resultA = Array.FindIndex(Results, shown.A.Contains);
                    Assert.Equal(2 - resultA, Array.FindIndex(Results, shown.B.Contains));
                    var closed = Both(a, b, "wait 10\nclick m_screenEndGame/ButtonCloseClick\nwait 3\nshow");
                    foreach (string s in new[] { closed.A, closed.B })
                    {
                        Assert.DoesNotMatch("\"(Victory!|Draw|Defeat)\"", s);
                        Assert.Contains("\"Level up! You have 2 energy points to spend.\"", s);
                    }
                }
                // A's own card, then B's
                string list = GameRun.Run(server, players.A, Menu + PvpList + "show").Output;
                Assert.Contains(Counts(resultA), list);
                Assert.Contains(Counts(2 - resultA), list.Substring(list.IndexOf("\"" + players.LoginB.info.gameName + "\"")));
            }
        }

        [Fact]
        public void ARefusedChallengeTellsTheChallengerAndAPlayerGoneOfflineIsNoLongerOnline()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var players = TwoPlayers(server);
                using (LiveGame a = new LiveGame(server, players.A))
                using (LiveGame b = new LiveGame(server, players.B))
                {
                    AddAndChallenge(a, b, players.LoginB);
                    b.Do("click m_no");
                    var refused = Until(a, b, "wait 1\nshow", (sa, sb) => sa.Contains("\"Your opponent gave up the challenge.\""));
                    Assert.DoesNotContain("\"New challenger!\"", refused.B);
                    a.Do("click ButtonClickYes");
                    var again = Until(a, b, "wait 1\nshow", (sa, sb) => sa.Contains("<m_buttonPlay>"));
                    Assert.Contains("\"" + players.LoginB.info.gameName + "\"\n  \"Online\"", again.A);
                    b.Do("click m_buttonGoOffline");
                    // the server forgets a player who stopped polling after 15 s of the clock (75 s of the games)
                    var offline = Until(a, b, "wait 5\nshow", (sa, sb) => sa.Contains("\"" + players.LoginB.info.gameName + "\"\n  \"Offline\""));
                    Assert.DoesNotContain("<m_buttonPlay>", offline.A);
                    Assert.Contains("<m_buttonGoOnline>", offline.B);
                }
            }
        }

        [Fact]
        public void AFriendsIdIsRefusedWhenShortOrUnknown()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                PvpPlayer(server, data);
                string add = "click ButtonFriendPressed\nwait 1\ntype m_friendID {0}\nclick ButtonAddPressed\nwait 2\nshow\nclick ButtonClickYes\nwait 1\n";
                string cancel = "click ButtonFriendPressed\nwait 1\ntype m_friendID YYYYYY\nclick ButtonCancelPressed\nwait 2\n";
                var run = GameRun.Run(server, data, Menu + PvpList + cancel + string.Format(add, "ABC12") + string.Format(add, "ZZZZZZ"));
                string[] shows = run.Output.Split("[UI Root]\n");
                Assert.Contains("\"Please enter a player ID.\"", shows[1]);
                Assert.Contains("\"Invalid player ID\"", shows[2]);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Log, "Server ADDFRIEND failed: E04")); // the cancelled one sent nothing
            }
        }

        /// <summary>The end of a log, for a failure message.</summary>
        static string Tail(string log)
        {
            return log.Length > 4000 ? log.Substring(log.Length - 4000) : log;
        }

        /// <summary>The end screen's titles: a win, a draw, a loss.</summary>
        static readonly string[] Results = { "\"Victory!\"", "\"Draw\"", "\"Defeat\"" };

        /// <summary>A player's PvP counts in the list after one match with this result (an index into Results).</summary>
        static string Counts(int result)
        {
            return string.Format("\"{0} Wins / {1} Draws / {2} Losses\"", result == 0 ? 1 : 0, result == 1 ? 1 : 0, result == 2 ? 1 : 0);
        }

        /// <summary>The lines of the log that start with this text.</summary>
        static string[] Lines(string log, string start)
        {
            return Array.FindAll(log.Split('\n'), l => l.StartsWith(start, StringComparison.Ordinal));
        }

        /// <summary>The first line of the log that starts with this text.</summary>
        static string Line(string log, string start)
        {
            int at = log.IndexOf(start, StringComparison.Ordinal);
            Assert.True(at >= 0, "no \"" + start + "\" in the log");
            return log.Substring(at, log.IndexOf('\n', at) - at);
        }
    }
}
