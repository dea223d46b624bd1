/*
 * Checks PlayerProfile's saves in-process and across runs. A PlayerLogin round-trips through
 * PlayerPrefs, and StringToObject refuses a first output paired with another login's second
 * output, or read with another salt. On one data folder, an intact save keeps the player id across
 * runs, while a flipped character in the PL_M entry, with no GooglePlayGames folder, gives a new
 * id.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The save's rules (PlayerProfile): the login round-trips through PlayerPrefs, and a save whose
    /// data and hash don't match is refused, in-process and at the start.</summary>
    public class SaveTests
    {
        [Fact]
        public void TheLoginRoundTripsAndAnEditedSaveIsRefused()
        {
            // xUnit may run test classes in parallel, and other tests lock this same type while
            // setting PlayerProfile's static state, so the lock keeps them from interleaving.
            lock (typeof(PlayerProfile))
            {
                Application.SetPersistentDataPath(GameRun.NewDataFolder());
                PlayerInfo info = new PlayerInfo();
                info.gameName = "Robin";
                info.gameColor = 3;
                PlayerProfile.SaveToPlayerPrefs(new PlayerLogin("P123456", "secret", info), "PL", true);
                PlayerLogin loaded = PlayerProfile.LoadFromPlayerPrefs<PlayerLogin>("PL", true);
                Assert.Equal(new[] { "P123456", "secret", "Robin" }, new[] { loaded.id, loaded.passcode, loaded.info.gameName });
                Assert.Equal(3, loaded.info.gameColor);

                string v, m, edited, unused;
                // v and m are the pair for the untouched login; below, the edited login's first
                // output is paired with this m, and its own second output is discarded.
                PlayerProfile.ObjectToString(new PlayerLogin("P123456", "secret", info), out v, out m, "key", "salt", true);
                info.gameName = "Cheater";
                PlayerProfile.ObjectToString(new PlayerLogin("P123456", "secret", info), out edited, out unused, "key", "salt", true);
                Assert.NotNull(PlayerProfile.StringToObject<PlayerLogin>(v, m, "key", "salt", true));
                Assert.Null(PlayerProfile.StringToObject<PlayerLogin>(edited, m, "key", "salt", true));
                Assert.Null(PlayerProfile.StringToObject<PlayerLogin>(v, m, "key", "other salt", true));
            }
        }

        [Fact]
        public void AStartWithATamperedSaveAndNoCloudSaveBeginsANewPlayer()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                const string script = "wait 15\nclick ButtonSettings\nwait 1\nshow";
                var run = GameRun.Run(server, data, script);
                var same = GameRun.Run(server, data, script);
                // Two runs on one folder report the same id, so the second run loaded the first
                // run's save.
                Assert.Equal(PlayerId(run.Output), PlayerId(same.Output));
                string prefs = Path.Combine(data, "PlayerPrefs.json");
                string text = File.ReadAllText(prefs);
                int at = text.IndexOf("\"PL_M\"");
                // 11 is the length of "string": " so at lands on the value's first character,
                // which becomes 1 if it was 0 and 0 otherwise.
                at = text.IndexOf("\"string\": \"", at) + 11;
                File.WriteAllText(prefs, text.Substring(0, at) + (text[at] == '0' ? '1' : '0') + text.Substring(at + 1));
                // With no cloud save to fall back on, the refused save leads to a new player.
                Directory.Delete(Path.Combine(data, "GooglePlayGames"), true);
                var tampered = GameRun.Run(server, data, script);
                Assert.NotEqual(PlayerId(run.Output), PlayerId(tampered.Output));
            }
        }

        static string PlayerId(string output)
        {
            // The last match gives the id from the latest show; the result runs from the quote up
            // to the next space, so "PID:P1 x gives "PID:P1.
            int at = output.LastIndexOf("\"PID:");
            return output.Substring(at, output.IndexOf(' ', at) - at);
        }
    }
}
