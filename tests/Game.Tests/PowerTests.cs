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

        [Fact]
        public void OnHisTurnThePlayerArmsAnEquippedCardAndCancelsItBackToTheCards()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), QuickMatch + "click ButtonCards\nwait 1\nshow\nclick 00_Fire/ButtonSelf\nwait 1\nshow\nclick ButtonClose\nwait 1\nshow", "--debug");
                string[] shows = run.Output.Split("clicked ");
                // The selector lists the new player's equipped cards (F0, I0, M0), each with its copies.
                Assert.Contains("\"Burn Color\"\n  \"x5\"", shows[5]);
                Assert.Contains("\"Freeze Color\"", shows[5]);
                Assert.Contains("\"Cycle Chain Colors\"", shows[5]);
                // Armed: the cards are put away and the bar offers to cancel the power.
                Assert.DoesNotContain("Burn Color", shows[6]);
                Assert.Contains("<ButtonClose>", shows[6]);
                // Cancelled: the card selector is back with the cards, the cancel button gone.
                Assert.Contains("\"Burn Color\"", shows[7]);
                Assert.DoesNotContain("<ButtonClose>", shows[7]);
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
                Assert.Contains("\"Group_Training\"", shows[2]);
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
