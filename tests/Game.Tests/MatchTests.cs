using System.Text;
using Xunit;

namespace Game.Tests
{
    /// <summary>A match played at the console against the server stand-in, from the menu's coat to the results and back.</summary>
    public class MatchTests
    {
        [Fact]
        public void ANewPlayerWinsTheFirstTrainingMatchAndKeepsItsSeedsAndXP()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                // The coat; the tutorial's first lesson: drag to aim (a release after a drag doesn't shoot), then a tap shoots.
                StringBuilder script = new StringBuilder("wait 20\nclick 000_Group_Training_L001/m_button\nwait 8\n"
                    + "touch 360 700\nwait 0.2\ndrag 250 700\nwait 0.5\nrelease\nwait 1\ntouch 250 700\nwait 0.1\nrelease\nwait 25\n");
                // Each turn: the lesson's dialog when there is one, then a tap across the board.
                foreach (int x in new[] { 300, 420, 200, 500, 360, 260, 460, 330, 390, 240, 480, 350 })
                {
                    script.Append("click ButtonClickYes\nwait 2\ntouch " + x + " 700\nwait 0.1\nrelease\nwait 25\n");
                }
                script.Append("wait 10\nshow\nclick m_screenEndGame/ButtonCloseClick\nwait 5\nshow\n"
                    + "click m_screenEndBossEvent/ButtonCloseClick\nwait 5\nclick m_screenUnlockGeneral/ButtonCloseClick\nwait 10\nshow\n");
                var run = GameRun.Run(server, data, script.ToString());
                Assert.Contains("ManagerGame: match over", run.Log);
                string[] shows = run.Output.Split("[UI Root]\n");
                string results = shows[shows.Length - 3];
                Assert.Contains("\"Victory!\"", results);
                Assert.Contains("[UI Root/ManagerUIMain/m_screenEndGame/Panel]\n  \"+5\"\n  \"+5\"\n  \"+5\"", results);
                Assert.Contains("\"You defeated Paws!\"", shows[shows.Length - 2]);
                Assert.Contains("ManagerTutorial: step 1 (Menu1)", run.Log);

                // The seeds and XP are kept: the next start shows them in the menu (20 seeds of each + 5, 80 XP).
                var again = GameRun.Run(server, data, "wait 20\nshow\n");
                Assert.Contains("\"30\"\n  \"25\"\n  \"25\"\n  \"25\"", again.Output);
                Assert.Contains("<m_uiPlayerPortrait>\n    \"80\"", again.Output);
            }
        }
    }
}
