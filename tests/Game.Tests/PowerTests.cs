using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The match's powers, chat, forfeit and leaving (jobs J6, J7, J8): through the start from the
    /// debug route's quick match against the computer, and the rules of the powers in-process.</summary>
    public class PowerTests
    {
        /// <summary>The debug route to a local match against the computer, on the player's first turn.</summary>
        const string QuickMatch = "wait 20\nclick m_screenStartTemp/ButtonCup\nwait 2\nclick W01_L01\nwait 2\nclick ButtonWindowDialog_Start\nwait 2\nclick ButtonWindowDialog_OfflineMPConfirm\nwait 5\n";

        /// <summary>
        /// A turn's power: the cards opened, the selector dragged by cells (a cell a step to the right, the selector
        /// opens on the card last centred), the centred card armed and used by the taps ("X Y", several split by
        /// ';'), then the opponent's turn.
        /// </summary>
        static string Use(string card, int cells, string taps = "360 640")
        {
            string script = "click ButtonCards\nwait 1\n" + (cells != 0 ? "touch 360 640\ndrag " + (360 - 125 * cells) + " 640\nrelease\nwait 1\n" : "")
                + "show\nclick " + card + "/ButtonSelf\nwait 1\n";
            foreach (string tap in taps.Split(';')) script += "touch " + tap + "\nwait 0.1\nrelease\nwait 0.5\n";
            return script + "wait 22\n";
        }

        /// <summary>The board the log gives when the power (code) is used and when it is put away.</summary>
        static (string Used, string Left) Boards(string log, string code)
        {
            Match m = Regex.Match(log, ": Archer\\d+ used " + code + " on board (\\S+)\\n(?:.*\\n)*?ManagerGame: the power leaves board (\\S+)");
            Assert.True(m.Success, code + " was not used");
            return (m.Groups[1].Value, m.Groups[2].Value);
        }

        [Fact]
        public void OnHisTurnsThePlayerArmsCancelsAndUsesTheEquippedCardsOnTheBoard()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), QuickMatch + "click ButtonCards\nwait 1\nshow\nclick 00_Fire/ButtonSelf\nwait 1\nshow\nclick ButtonClose\nwait 1\nshow\n"
                    + "click 00_Fire/ButtonSelf\nwait 1\ntouch 360 640\nwait 0.1\nrelease\nwait 22\n" + Use("00_Ice", 1) + Use("00_Magic", 1) + "show", "--debug");
                string[] shows = run.Output.Split("clicked ");
                // The selector lists the new player's equipped cards (F0, I0, M0), each with its copies.
                Assert.Contains("\"Burn Color\"\n  \"x5\"", shows[5]);
                Assert.Contains("\"Freeze Color\"", shows[5]);
                Assert.Contains("\"Cycle Chain Colors\"", shows[5]);
                // Armed: the cards are put away, the HUD shows the card and what to do, the bar offers to cancel.
                Assert.DoesNotContain("Freeze Color", shows[6]);
                Assert.Contains("\"Tap the board to use Burn Color.\"", shows[6]);
                Assert.Contains("<ButtonClose>", shows[6]);
                // Cancelled: the card selector is back with the cards, the cancel button gone.
                Assert.Contains("\"Burn Color\"", shows[7]);
                Assert.DoesNotContain("<ButtonClose>", shows[7]);
                // Used on the middle target: every blue target burns; the card's one turn of cooldown is over next round.
                Assert.Equal(("YBRYBRYBR/YBRYBRYBR/YBRYBRYBR/YBRYBRYBR", "Y.RY.RY.R/Y.RY.RY.R/Y.RY.RY.R/Y.RY.RY.R"), Boards(run.Log, "F0"));
                Assert.Contains("\"Burn Color\"", shows[9]);
                Assert.DoesNotContain("Wait 1 turn", shows[9]);
                // Freeze Color freezes a colour (lower case), Cycle Chain Colors turns the touched chain's colour.
                Assert.Matches("[ybr]", Boards(run.Log, "I0").Used);
                var cycle = Boards(run.Log, "M0");
                Assert.NotEqual(cycle.Used, cycle.Left);
                Assert.Contains("<ButtonCards>", shows[shows.Length - 1]);
            }
        }

        [Fact]
        public void TheCardsTheStagesUnlockArePutInTheDeckAndEachIsUsedOnTheBoard()
        {
            using (ServerProcess server = new ServerProcess())
            {
                // A player who has won every stage up to L029, as the game reports a finished match: each stage done
                // unlocks its card (*F1 ... *M4) with its copies.
                string data = GameRun.PlayerWithStages(server, 29);
                string log = "";
                for (int k = 1; k <= 4; k++)
                {
                    // The deck's k-th card of each element is put in its slot (the selector stays on the k-th card
                    // when another element's slot is picked), then a quick match; the selector opens on the magic
                    // card (the middle one for k = 1), and each card is used on a turn of its own. The matches are seeded, so that the
                    // computer's cards repeat (at random one may hide what a card did, e.g. Blizzard's snow a recolouring); in
                    // the third it carries Freeze Chain too, which its AI weighs, choosing a chain, on the turn before the player's use.
                    string equip = "click ButtonCards\nwait 1\ntouch 360 640\ndrag " + (360 - 125 * k) + " 640\nrelease\nwait 1\nclick 0" + k + "_Fire/ButtonSelf\nwait 3\n"
                        + "click ButtonSlotPressedIce\nwait 1\nclick 0" + k + "_Ice/ButtonSelf\nwait 3\nclick ButtonSlotPressedMagic\nwait 1\nclick 0" + k + "_Magic/ButtonSelf\nwait 2\nclick ButtonConfirm\nwait 2\n";
                    string uses = k == 1 ? Use("01_Ice", 0) + Use("01_Fire", -1) + Use("01_Magic", 2)
                        : Use("0" + k + "_Magic", 0, k == 2 ? "360 640;500 640" : k == 3 ? "360 400" : "360 640") + Use("0" + k + "_Ice", -1) + Use("0" + k + "_Fire", -1);
                    var run = GameRun.Run(server, data, "wait 15\nclick ButtonOk\nwait 1\n" + equip + QuickMatch.Substring(8) + uses, "--debug --seed 10");
                    log += run.Log;
                    if (k == 1)
                    {
                        // Flip Board's two turns of cooldown: a turn later the card waits one more.
                        Assert.Contains("\"Flip Board\"\n  \"x3\"\n  \"Flips the board upside down.\"\n  \"Wait 1 turn\"", run.Output);
                    }
                }
                // Fire: Earthquake breaks every target, Burn Chain a chain, Volcano Shuffle moves them, Smoke Color smokes one colour.
                Assert.Contains("ManagerGame: earthquake by", log);
                Assert.Equal("........./........./........./.........", Boards(log, "F1").Left);
                Assert.Contains(".", Boards(log, "F2").Left);
                var shuffle = Boards(log, "F3");
                Assert.NotEqual(shuffle.Used, shuffle.Left);
                Assert.Contains("~", Boards(log, "F4").Used);
                // Ice: Flip Board turns the board upside down, Winds Healing blesses a chain, Freeze Chain freezes one, Blizzard snows all.
                var flip = Boards(log, "I1");
                Assert.Equal(new string(flip.Used.Reverse().ToArray()), flip.Left);
                Assert.Contains("+", Boards(log, "I2").Used);
                Assert.Matches("[ybr]", Boards(log, "I3").Used);
                Assert.Matches("^[#/]+$", Boards(log, "I4").Used);
                // Magic: Cycle Board Colors recolours the board, Swap exchanges the two tapped targets, Warp Hole opens on the
                // empty cell tapped, Rainbow puts its item on the target.
                var colours = Boards(log, "M1");
                Assert.NotEqual(colours.Used, colours.Left);
                Assert.Contains("Target 2 0 - Gem: 01Y x Target 0 0 - Gem: 01B", log);
                Assert.Equal("YBRYBRYBR/YBRYYRBBR/YBRYBRYBR/YBRYBRYBR", Boards(log, "M2").Left);
                Boards(log, "M3");
                Assert.Contains("ManagerGame: a warp hole opens at (0.0, -10.0, 0.0)", log);
                Assert.Contains("*", Boards(log, "M4").Left);
            }
        }

        [Fact]
        public void AChatMessageShowsInThePlayersBalloonAndTheChatSettingTurnsTheMessagesOff()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                var run = GameRun.Run(server, data, QuickMatch + "click ButtonChat\nwait 1\nshow\nclick m_grid/WellPlayed\nwait 1\nshow", "--debug");
                string[] shows = run.Output.Split("clicked ");
                Assert.Contains("<Hello>\n    \"Hello!\"", shows[5]);
                Assert.Contains("<Forfeit>\n    \"I give up!\"", shows[5]);
                Assert.Contains("\"Well played!\"\n  <ButtonDismiss>", shows[6]);
                Assert.DoesNotContain("<Hello>", shows[6]);

                // With the chat off in the settings, the menu still lists the messages but none can be sent.
                run = GameRun.Run(server, data, "wait 20\nclick ButtonSettings\nwait 1\nclick ButtonChatClick\nwait 1\nclick m_windowSettings/ButtonCloseClick\nwait 1\n" + QuickMatch.Substring(8) + "click ButtonChat\nwait 1\nshow", "--debug");
                shows = run.Output.Split("clicked ");
                Assert.Contains("m_dialogChat", run.Output);
                Assert.DoesNotContain("<Hello>", shows[shows.Length - 1]);
                Assert.Contains("\"Hello!\"", shows[shows.Length - 1]);
            }
        }

        [Fact]
        public void ForfeitFromTheChatEndsTheMatchAsADefeatAndTheVersusScreensCloseLeavesTheMatch()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), QuickMatch + "click ButtonChat\nwait 1\nclick m_grid/Forfeit\nwait 1\nshow\nclick ButtonClickYes\nwait 2\nshow", "--debug");
                string[] shows = run.Output.Split("clicked ");
                Assert.Contains("\"Do you really want to give up this match?\"", shows[6]);
                Assert.Contains("\"Defeat\"", shows[7]);
                Assert.Contains("ManagerGame: the player left the match", run.Log);

                // The training coat opens the versus screen; its close leaves before the match starts.
                run = GameRun.Run(server, GameRun.NewDataFolder(), "wait 20\nclick 000_Group_Training_L001/m_button\nwait 1\nshow\nclick m_screenVersus/ButtonCloseClick\nwait 3\nshow");
                shows = run.Output.Split("clicked ");
                Assert.Contains("\"You\"\n  \"Paws\"", shows[1]);
                Assert.Contains("ManagerGame: left the match", run.Log);
                Assert.Contains("\"Training\"", shows[2]);
            }
            // A Qualifier's versus waits for the server's opponent under its overlay (here the server is gone); the overlay's close leaves the match.
            ServerProcess gone = new ServerProcess();
            using (LiveGame game = new LiveGame(gone, GameRun.PlayerWithStages(gone, 6)))
            {
                game.Do("wait 15\nclick ButtonOk\nwait 1\nclick 002_Group_Paco_L007/m_button\nwait 3");
                gone.Dispose();
                Assert.Contains("\"Waiting for the other player...\"", game.Do("click ButtonConfirm\nwait 4\nshow\nclick m_versusOverlay/Panel/m_closeButton\nwait 3"));
                Assert.Contains("ManagerGame: left the match", game.Log);
            }
        }

        [Fact]
        public void EachPowerIsFoundByItsCodeAndItsCooldownStartsWhenUsedAndTicksOncePerTurn()
        {
            lock (typeof(PlayerProfile))
            {
                PlayerProfile.gameData = new GameData();
                PlayerProfile.gameData.gameVars.cardsCooldown.fire[0] = 3;
                PlayerProfile.gameData.gameVars.cardsCooldown.magic[0] = 2;
                PlayerProfile.gameData.gameVars.cardsCooldown.fire[1] = 4;
                ManagerGame game = new GameObject("ManagerGame").AddComponent<ManagerGame>();
                string[] codes = { "F0", "F1", "F2", "F3", "F4", "I0", "I1", "I2", "I3", "I4", "M0", "M1", "M2", "M3", "M4" };
                foreach (string code in codes)
                {
                    ActionPower power = game.GetPower(code);
                    Assert.Equal(code, power.GetCode());
                    Assert.Same(power, game.GetPower(power.GetPowerType()));
                    Assert.Same(power, game.GetPower(power.GetElement(), power.GetCard()));
                }
                // One power of each path: colour focus, chain focus, direct.
                ActionPower colour = game.GetPower("F0"), chain = game.GetPower("M0"), direct = game.GetPower("F1");
                Assert.IsAssignableFrom<ActionPowerColorFocus>(colour);
                Assert.IsAssignableFrom<ActionPowerChainFocus>(chain);
                Assert.False(direct is ActionPowerColorFocus || direct is ActionPowerChainFocus);
                ControlPlayer player = game.m_singlePlayer;
                game.m_currRound = 1;
                foreach (ActionPower power in new[] { colour, chain, direct })
                {
                    power.InitCooldown();
                    power.ResetCooldown(0);
                    Assert.True(power.IsCooldownDone(0));
                }
                colour.DoAction(player, "(100.0, 100.0, 0.0)");
                Assert.Equal(3, colour.GetCurCooldown(0));
                Assert.True(colour.IsCooldownDone(1));
                colour.UpdateCooldown(0, 1);
                Assert.Equal(3, colour.GetCurCooldown(0));
                colour.UpdateCooldown(0, 2);
                colour.UpdateCooldown(0, 2);
                Assert.Equal(2, colour.GetCurCooldown(0));
                colour.UpdateCooldown(0, 3);
                colour.UpdateCooldown(0, 4);
                Assert.True(colour.IsCooldownDone(0));
                // The chain path's cooldown is the card's own; the direct power's stays untouched.
                chain.DoAction(player, "(100.0, 100.0, 0.0)");
                Assert.Equal(2, chain.GetCurCooldown(0));
                Assert.Equal(4, direct.GetCooldown());
                Assert.True(direct.IsCooldownDone(0));
                ManagerGame.instance = null;
            }
        }
    }
}
