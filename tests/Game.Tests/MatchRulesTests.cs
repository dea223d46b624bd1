/*
 * Checks scoring and the match outcome directly on PlayerScore and ManagerGame, and checks a turn
 * timeout through a full game run. NewScores resets the static PlayerProfile data to 10 energy per
 * colour and links two scores both ways. Shoot feeds a shot's gems through BeginCombo and AddGem,
 * then calls EndCombo once. The in-process tests share that static data, so each one holds a lock
 * on typeof(PlayerProfile) while it runs, which is the same lock the other test class takes.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules a match rests on: scoring and combos (PlayerScore), a round's end, the turn timer and the end-of-match decision.</summary>
    public class MatchRulesTests
    {
        /// <summary>Two linked scores of players with 10 energy per colour, as ManagerGame links the players of a match.</summary>
        static (PlayerScore Mine, PlayerScore Theirs) NewScores()
        {
            // Replaced on every call so that no energy or score from an earlier test carries over.
            PlayerProfile.gameData = new GameData();
            PlayerProfile.gameData.info.energy = new[] { 10, 10, 10 };
            // Created only when no instance exists, so repeated calls reuse the first one.
            if (ManagerTutorial.instance == null) new GameObject("ManagerTutorial").AddComponent<ManagerTutorial>();
            PlayerScore mine = new PlayerScore();
            PlayerScore theirs = new PlayerScore();
            // Linked both ways: the points one score takes come off the other's energy, as the
            // round test's GetVisualScore assertion shows.
            mine.LinkOpponentScore(theirs);
            theirs.LinkOpponentScore(mine);
            return (mine, theirs);
        }

        /// <summary>A shot: the gems its arrow takes, as ControlPlayer scores them.</summary>
        static int Shoot(PlayerScore score, params Gem[] gems)
        {
            int points = 0;
            foreach (Gem gem in gems)
            {
                // Each gem opens its combo step before it is added, and EndCombo closes the shot
                // once, after every gem is in.
                score.BeginCombo(gem);
                points += score.AddGem(gem);
            }
            score.EndCombo();
            return points;
        }

        [Fact]
        public void ShotsOfOneColourRaiseTheComboToThreeAndAnotherColourBreaksIt()
        {
            // xUnit may run test classes in parallel, so this lock stops two tests from resetting
            // PlayerProfile.gameData at once.
            lock (typeof(PlayerProfile))
            {
                var (mine, _) = NewScores();
                // The first red take scores its plain 2 and sets the multiplier to 2. The next red
                // shot scores 2×2=4 and raises it to 3, and a third scores 1×3=3 and leaves it at
                // 3, so 3 is the top.
                Assert.Equal(2, Shoot(mine, new Gem(2, GameColor.Red, Item.None)));
                Assert.Equal(2, mine.GetCurrComboMul());
                Assert.Equal(2 * 2, Shoot(mine, new Gem(2, GameColor.Red, Item.None)));
                Assert.Equal(3, mine.GetCurrComboMul());
                Assert.Equal(1 * 3, Shoot(mine, new Gem(1, GameColor.Red, Item.None)));
                Assert.Equal(3, mine.GetCurrComboMul());
                // A blue gem breaks the red combo: it scores its plain value and the combo starts over.
                Assert.Equal(1, Shoot(mine, new Gem(1, GameColor.Blue, Item.None)));
                Assert.Equal(2, mine.GetCurrComboMul());
                Assert.Equal(GameColor.Blue, mine.GetComboColor());
                // Pending score per colour: index 2 holds red's 2+4+3=9, index 1 the blue 1, and
                // index 0 (yellow) nothing.
                Assert.Equal(new[] { 0, 1, 9 }, mine.GetColorsScoreNext());
            }
        }

        [Fact]
        public void ARoundsEndCommitsThePointsAndAnEmptiedColourGivesAStarAndDropsItsCombo()
        {
            lock (typeof(PlayerProfile))
            {
                var (mine, theirs) = NewScores();
                Shoot(mine, new Gem(6, GameColor.Yellow, Item.None));
                Shoot(mine, new Gem(4, GameColor.Yellow, Item.None), new Gem(4, GameColor.Yellow, Item.None));
                // The opponent's energy is capped: 6, then 4 of the 8 the second shot was worth.
                Assert.Equal(new[] { 10, 0, 0 }, mine.GetColorsScoreNext());
                // Shots change only the pending scores; the committed score stays at zero until
                // EndRound.
                Assert.Equal(new[] { 0, 0, 0 }, mine.GetColorsScore());
                Assert.Equal(new[] { 0, 10, 10 }, theirs.GetVisualScore());
                // Commits the pending 10 yellow. Because that emptied the opponent's yellow, it
                // yields one yellow star and 10 XP and drops the combo to 0, while the opponent
                // lives on with blue and red.
                mine.EndRound();
                Assert.Equal(new[] { 10, 0, 0 }, mine.GetColorsScore());
                Assert.Equal(0, mine.GetCurrComboMul());
                Assert.Equal(1, mine.GetEarnedStarsCount());
                Assert.Equal(new[] { GameColor.Yellow }, mine.GetEarnedStarColors());
                Assert.Equal(10, mine.GetEarnedXP());
                Assert.True(theirs.IsAlive());
            }
        }

        [Fact]
        public void MoreStarsWinThenMoreEnergyLeftAndTheSameIsADrawUnlessTheOpponentQuit()
        {
            lock (typeof(PlayerProfile))
            {
                var (mine, theirs) = NewScores();
                bool isWinner, isDraw;
                // With nothing scored the match is a draw; passing true as the third argument
                // turns it into a win.
                ManagerGame.GetOutcome(mine, theirs, false, out isWinner, out isDraw);
                Assert.True(isDraw);
                Assert.False(isWinner);
                ManagerGame.GetOutcome(mine, theirs, true, out isWinner, out isDraw);
                Assert.True(isWinner);
                Assert.False(isDraw);

                // The opponent takes 3 blue and neither side has a star, so the energy left
                // decides it: a loss, not a draw.
                Shoot(theirs, new Gem(3, GameColor.Blue, Item.None));
                ManagerGame.GetOutcome(mine, theirs, false, out isWinner, out isDraw);
                Assert.False(isWinner);
                Assert.False(isDraw);

                // A star outweighs energy: the opponent took more points, the player emptied a colour.
                Shoot(theirs, new Gem(4, GameColor.Red, Item.None), new Gem(4, GameColor.Red, Item.None));
                // A 10-point yellow shot empties the opponent's yellow for a star, which outweighs
                // the opponent's larger point total.
                Shoot(mine, new Gem(10, GameColor.Yellow, Item.None));
                ManagerGame.GetOutcome(mine, theirs, false, out isWinner, out isDraw);
                Assert.True(isWinner);

                // The blue shot breaks the yellow combo, but each plain 10-point shot still
                // empties a colour. With all three emptied the opponent is no longer alive and the
                // player holds 3 stars.
                Shoot(mine, new Gem(10, GameColor.Blue, Item.None));
                Shoot(mine, new Gem(10, GameColor.Red, Item.None));
                Assert.False(theirs.IsAlive());
                Assert.Equal(3, mine.GetEarnedStarsCount());
            }
        }

        [Fact]
        public void ATurnThatRunsOutOfTimeIsLostAndTheComputerPlays()
        {
            // The script opens the first training stage and then waits without touching the board.
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), "wait 20\nclick 000_Group_Training_L001/m_button\nwait 50\n");
                // The shooting state must appear after the timeout line, which shows the computer
                // took the turn.
                int timedOut = run.Log.IndexOf("ManagerGame: turn 1 timed out");
                Assert.True(timedOut > 0, run.Log);
                Assert.Contains("Player Entering On State: Shooting", run.Log.Substring(timedOut));
            }
        }
    }
}
