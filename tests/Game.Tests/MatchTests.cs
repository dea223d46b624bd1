using System.Text;
using System.Text.RegularExpressions;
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

        /// <summary>
        /// The fourth training match (L004, once L001-L003 are won) teaches the Rainbow Feather: the cards button, the card
        /// centred a cell to the right and armed, a tap on the bottom target of the middle column puts the rainbow on it (a
        /// power takes the turn's arrow); on his next turn the straight shot takes it, and its rainbow gives the full combo at once.
        /// </summary>
        [Fact]
        public void TheFourthTrainingMatchTeachesTheRainbowFeatherWhoseTargetTakenGivesTheFullCombo()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.PlayerWithStages(server, 3, false), "wait 20\nclick 000_Group_Training_L004/m_button\nwait 8\n"
                    + "click ButtonCards\nwait 1\ntouch 360 640\ndrag 235 640\nrelease\nwait 1\nshow\nclick 04_Magic/ButtonSelf\nwait 1\ntouch 360 450\nwait 0.1\nrelease\nwait 25\n"
                    + "touch 360 700\nwait 0.1\nrelease\nwait 5\nshow\n");
                Assert.Contains("ManagerTutorial: step 6 (Match4)", run.Log);
                string[] shows = run.Output.Split("[UI Root]\n");
                Assert.Contains("\"Pick the Rainbow Feather card and shoot.\"", shows[1]);
                Assert.Contains("\"Rainbow\"\n  \"x1\"", shows[1]);
                Assert.Matches("used M4 on board \\S+\\n(?:.*\\n)*?ManagerGame: the power leaves board BRBBY/RRRBBRYBY/RBRRYYRRY/YRYB\\*YYRY\\n", run.Log);
                Assert.Matches("turn 3 over, Archer\\d+ 1, Enemy04_SnowMango 0, board \\S+/YRYB\\.YYrY\\n", run.Log);
                // The opponent's yellow bar loses the point, the player's combo is 3x where a first take gives 2x.
                Assert.Contains("\"3\"\n  \"7\"\n  \"2\"\n  \"3x\"\n  \"1x\"", shows[2]);
            }
        }

        /// <summary>The debug selector's route to the level against the computer, then the script.</summary>
        static string Level(string level, string script) => "wait 20\nclick m_screenStartTemp/ButtonCup\nwait 1\nclick " + level
            + "\nclick ButtonWindowDialog_Start\nwait 1\nclick ButtonWindowDialog_OfflineMPConfirm\nwait 9\n" + script;

        /// <summary>The part of the log from the first line starting with from to the next with to.</summary>
        static string Between(string log, string from, string to)
        {
            string part = log.Substring(log.IndexOf(from));
            return part.Substring(0, part.IndexOf(to));
        }

        /// <summary>
        /// Items on the board from the start (the debug selector's levels, boards of ControlTarget's fixed seed, the computer's powers
        /// of the seed 1 where it plays; a drag turns the aim from straight up, the tap then shoots). W02_L09 (bomb, heart, jelly): the
        /// shot at 135 degrees hits the red jelly (Bounce) in the bottom-left corner, taken for 1 point while the arrow bounces off; the
        /// computer's shot up the middle takes the red chain carrying the heart (Health), which heals the computer's red energy by the
        /// point the player had scored. W02_L03: the shot at 44.5 degrees takes the yellow bomb in the bottom-right corner, whose blast
        /// takes the bottom row and right column (16 points). W01_L08: the shot at 75 degrees hits the cycle, red on the board at the
        /// turn's start, yellow at the hit: it takes the yellow column above it (4 yellow points). W03_L10 (all six items): the
        /// player's shot at 102 degrees takes an hourglass, and a tap shoots the arrow more in the same turn; the computer takes
        /// hourglasses, each an arrow more in its turn, and its AI (Swap's, Volcano Shuffle's) weighs the cycles and colourless targets without failing.
        /// </summary>
        [Fact]
        public void TheItemsOfTheTargetsTakenWorkAJellyAHeartABombACycleAndHourglasses()
        {
            using (ServerProcess server = new ServerProcess())
            {
                const string shoot = "wait 0.5\nrelease\nwait 1\ntouch 360 700\nwait 0.1\nrelease\n";
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Level("W02_L09", "touch 360 498\nwait 0.2\ndrag 125 401\n" + shoot + "wait 40\n"), "--debug --seed 1");
                Assert.Matches("turn 1 over, Archer\\d+ 1, BoAndKikki 0, board BYBRRYRYYoY/BBRRRBoRYRY/YYBRBBBRRRB/YRBBRBRBBRB/YBoBYRRYRBY/oBoYRRYRYYB/\\.YYRBRBYBRR", run.Log);
                Assert.Matches("turn 2 over, Archer\\d+ 0, BoAndKikki 6, board YYBRRYRYYoY/YBRRRBoRYRY/BYBRBBBRRRB/BRBBRB\\.BBRB/YBoBY\\.\\.YRBY/YBoY\\.\\.YRYYB/YYYRB\\.BYBRR", run.Log);

                run = GameRun.Run(server, GameRun.NewDataFolder(), Level("W02_L03", "touch 360 498\nwait 0.2\ndrag 597 399\n" + shoot + "wait 10\n"), "--debug");
                Assert.Matches("turn 1 over, Archer\\d+ 16, BoAndKikki 0, board BYBRR\\./RYYoYBBRRR\\./oRYRYYYBRB\\./BRRRBYRBBR\\./RBRBYBoBYR\\./\\.{11}\\n", run.Log);

                run = GameRun.Run(server, GameRun.NewDataFolder(), Level("W01_L08", "touch 360 498\nwait 0.2\ndrag 446 486\n" + shoot + "wait 10\n"), "--debug");
                Assert.Matches("turn 1 over, Archer\\d+ 4, Boss01_Paco 0, board BRYYBRY/YoRRB\\.RBB/BRBR\\.YR/RBRRR\\.RBB/RBBYR\\.BYR\\n", run.Log);

                run = GameRun.Run(server, GameRun.NewDataFolder(), Level("W03_L10", "touch 360 498\nwait 0.2\ndrag 291 491\n" + shoot + "wait 4\ntouch 360 700\nwait 0.1\nrelease\nwait 10\n"), "--debug");
                string turn1 = Between(run.Log, "ManagerGame: match begins", "ManagerGame: turn 1 over");
                Assert.Single(Regex.Matches(turn1, "Player Entering On State: WaitForNextShoot"));
                Assert.Equal(2, Regex.Matches(turn1, "Player Entering On State: Shooting").Count);

                run = GameRun.Run(server, GameRun.NewDataFolder(), Level("W03_L10", "touch 360 700\nwait 0.1\nrelease\nwait 30\n"), "--debug --seed 1");
                string turn2 = Between(run.Log, "ManagerGame: turn 1 over", "ManagerGame: turn 2 over");
                Assert.Equal(2, Regex.Matches(turn2, "Player Entering On State: WaitForNextShoot").Count);
                Assert.Equal(3, Regex.Matches(turn2, "Player Entering On State: Shooting").Count);
                Assert.DoesNotContain("PlayerScore.EndCombo", run.Log);
                Assert.DoesNotContain("GetTargetAmount", run.Log);
            }
        }
    }
}
