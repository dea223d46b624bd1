using Xunit;

namespace Game.Tests
{
    /// <summary>The boot job: from the splash to the main menu, signed in to the server stand-in.</summary>
    public class BootTests
    {
        [Fact]
        public void StartReachesTheMainMenuWithThePlayersDataFromTheServer()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), "wait 20\nshow");
                Assert.Contains("Player data loaded", run.Log);
                Assert.Contains("<ButtonSettings>", run.Output);
                Assert.Contains("\"30\"", run.Output);
                Assert.DoesNotContain("Exception", run.Log);
                Assert.DoesNotContain("Localization key not found", run.Log);
                Assert.DoesNotContain("A new version of the game", run.Output);
            }
            // A server whose game vars name a newer version (latestGameVersion): the player is asked to download it.
            using (ServerProcess newer = ServerProcess.WithVars("{\"latestGameVersion\":\"1.6\"}"))
                Assert.Contains("\"A new version of the game is available.", GameRun.Run(newer, GameRun.NewDataFolder(), "wait 20\nshow").Output);
        }
    }
}
