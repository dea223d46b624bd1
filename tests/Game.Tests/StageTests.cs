using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The stages' jobs: boss stages against the computer, tournament and ranked stages against the server's opponent,
    /// event stages, and the debug level selector's three modes; and the rules of the computer's choices.
    /// </summary>
    public class StageTests
    {
        const string Menu = "wait 15\n";
        const string Selector = "click m_screenStartTemp/ButtonCup\nwait 1\nclick W01_L01\nclick ButtonWindowDialog_Start\nwait 1\n";

        /// <summary>A run of the start: the menu, the first-purchase offer closed, then the script.</summary>
        static (string Output, string Log) Play(ServerProcess server, string data, string script, string args = "")
        {
            return GameRun.Run(server, data, Menu + "click ButtonOk\nwait 1\n" + script, args);
        }

        [Fact]
        public void ARegularStageIsPlayedAgainstItsBoss()
        {
            using (ServerProcess server = new ServerProcess())
            {
                // L001-L005 won: the carousel centres on Paco's Regular stage L006, played against Paco (Burn Color, 25 energy).
                var run = Play(server, GameRun.PlayerWithStages(server, 5), "show\nclick 001_Group_Paco_L006/m_button\nwait 3\nclick ButtonConfirm\nwait 12\nshow");
                Assert.Contains("[UI Root/ManagerUIMain/m_windowLevelSelector/Panel/m_scrollview]\n  <m_button>\n  <m_button>\n  \"0/3\"", run.Output); // the coats' win counts
                Assert.Contains("ManagerGame: OnlineMultiplayer match on stage L006", run.Log);
                Assert.DoesNotContain("Localization key not found", run.Log);
                Assert.Contains("ManagerGame: match begins", run.Log);
                Assert.Contains("[UI Root/ManagerInGameHUD/m_ingameHUDBar/Panel]\n  \"10\"\n  \"10\"\n  \"10\"\n  \"25\"\n  \"25\"\n  \"25\"", run.Output);
                // A drag of a coat's width to the left centres the next coat, L007, whose tap is refused: it is locked.
                var locked = Play(server, GameRun.PlayerWithStages(server, 5), "touch 360 640\ndrag 300 640\nwait 0.1\ndrag 235 640\nwait 0.1\nrelease\nwait 2\ntouch 360 640\nwait 0.1\nrelease\nwait 2");
                Assert.Contains("STAGE L007 IS LOCKED", locked.Log);
            }
        }

        [Fact]
        public void AQualifierIsPlayedAgainstTheOpponentTheServerGives()
        {
            // The vars give the server's opponent 1 energy a colour and the player 30, so the player's taps win; L007 has two wins.
            using (ServerProcess server = ServerProcess.WithVars("{\"gameMaxEnergy\":1,\"gameMinEnergy\":30}"))
            {
                string data = GameRun.PlayerWithStages(server, 6);
                PlayerLogin login = GameRun.Login(data);
                for (int rid = 1; rid <= 2; rid++) server.Send(rid + "|MEND|" + login.id + "|" + login.passcode + "||{\"stage\":\"L007\",\"isWinner\":true}");
                string taps = string.Concat(Enumerable.Range(0, 30).Select(i => "touch " + (250 + i * 37 % 220) + " 700\nwait 0.1\nrelease\nwait 10\n"));
                var run = Play(server, data, "click 002_Group_Paco_L007/m_button\nwait 3\nclick ButtonConfirm\nwait 12\nshow\n" + taps
                    + "click m_screenEndGame/ButtonCloseClick\nwait 5\nshow\nclick m_screenUnlockGeneral/ButtonCloseClick\nwait 5\nshow\nclick m_screenGameOver/ButtonCloseClick\nwait 5\nshow");
                Assert.Contains("ManagerGame: OnlineMultiplayer match on stage L007", run.Log);
                Assert.Contains("ManagerGame: match begins", run.Log);
                // the opponent's energy is the server's (1 by the vars), not a boss's
                Assert.Contains("[UI Root/ManagerInGameHUD/m_ingameHUDBar/Panel]\n  \"30\"\n  \"30\"\n  \"30\"\n  \"1", run.Output);
                Assert.DoesNotContain("\"25\"\n  \"25\"\n  \"25\"", run.Output);
                // the third win: its results, the unlock of L008 (L009 is not shown), the Qualifier's result, then the level up
                Assert.Matches("\"Paco\"\n(.|\n)*clicked .*m_screenUnlockGeneral(.|\n)*\"You won Paco! Qualifiers\"(.|\n)*clicked .*m_screenGameOver(.|\n)*\"Level up!", run.Output);
            }
        }

        [Fact]
        public void ACupIsPlayedAgainstTheOpponentTheServerGivesToItsResult()
        {
            using (ServerProcess server = new ServerProcess())
            {
                // Baba's Cup L014 (a boss without an AI of his own) is played against the server's opponent; lost by a forfeit, the Cup's result shows.
                // The chat opens only outside the turns' changes, so its button is pressed until it opens.
                using (LiveGame game = new LiveGame(server, GameRun.PlayerWithStages(server, 13), "--seed 1"))
                {
                    game.Do(Menu + "click ButtonOk\nwait 1\nclick 007_Group_Baba_L014/m_button\nwait 3\nclick ButtonConfirm\nwait 12\n"
                        + string.Concat(Enumerable.Repeat("touch 360 700\nwait 0.1\nrelease\nwait 10\n", 3)));
                    for (int i = 0; i < 20 && !game.Do("click ButtonChat\nwait 1\nshow").Contains("<Forfeit>"); i++) { }
                    string output = game.Do("click m_grid/Forfeit\nwait 1\nclick ButtonClickYes\nwait 8\nclick m_screenEndGame/ButtonCloseClick\nwait 5\nshow");
                    Assert.Contains("ManagerGame: turn 2 over", game.Log);
                    Assert.Contains("\"You lost in Baba.\"", output);
                }
            }
        }

        /// <summary>
        /// The chat with the server's opponent (J7): the seed 6 makes the computer a Chatter (ChatAI: it always speaks at the
        /// start and answers a message 7 times in 10), so its greeting shows; each "Well played!" then gets its answer (Thanks,
        /// Good game or Sorry) or none, and eight of them get at least one. With the chat off in the settings nothing it says shows.
        /// </summary>
        [Fact]
        public void TheServersOpponentChatsAndAnswersUnlessTheChatIsOff()
        {
            using (ServerProcess server = new ServerProcess())
            {
                const string match = "click 002_Group_Paco_L007/m_button\nwait 3\nclick ButtonConfirm\nwait 12\nshow\n";
                string data = GameRun.PlayerWithStages(server, 6);
                var run = Play(server, data, match + string.Concat(Enumerable.Repeat("click ButtonChat\nwait 0.2\nclick m_grid/WellPlayed\nwait 4.5\nshow\n", 8)), "--seed 6");
                Assert.Contains("Computer Chat Persona: Chatter", run.Log);
                string[] shows = run.Output.Split("clicked ");
                Assert.Contains("<ButtonDismiss>", shows[3]);
                Assert.Contains(shows.Skip(4), s => s.Contains("\"Thanks!\"\n  <ButtonDismiss>") || s.Contains("\"Good game!\"\n  <ButtonDismiss>") || s.Contains("\"Sorry!\"\n  <ButtonDismiss>"));

                run = Play(server, data, "click ButtonSettings\nwait 1\nclick ButtonChatClick\nwait 1\nclick m_windowSettings/ButtonCloseClick\nwait 1\n" + match + "wait 5\nshow", "--seed 6");
                Assert.Contains("Computer Chat Persona: Chatter", run.Log);
                Assert.DoesNotContain("<ButtonDismiss>", run.Output);
            }
        }

        [Fact]
        public void TheEventChallengeOfTheListIsFoughtAgainstItsBoss()
        {
            using (ServerProcess server = new ServerProcess())
            {
                // L007 done unlocks the challenge L008 (Paco's boss stage): the list's go button plays it against Paco.
                var run = Play(server, GameRun.PlayerWithStages(server, 7), "click ButtonEventList\nwait 3\nshow\nclick m_buttonGo\nwait 2\nshow\nwait 10\nshow");
                Assert.Contains("<m_buttonGo>\n  \"Paco\"\n  \"Paco Event\"", run.Output);
                Assert.DoesNotContain("Localization key not found", run.Log);
                // the versus: the server's opponent is the boss, then the HUD: Paco's energy
                Assert.Contains("\"Paco\"", run.Output);
                Assert.Contains("ManagerGame: OnlineMultiplayer match on stage L008", run.Log);
                Assert.Contains("\"25\"\n  \"25\"\n  \"25\"", run.Output);
                // The menu carousel's event opens the card picker, whose confirm counts each card down (x5 to x4) and plays it.
                var carousel = Play(server, GameRun.PlayerWithStages(server, 7), "click EventStartElement_0000\nwait 2\nclick ButtonConfirm\nwait 2\nshow\nwait 10");
                Assert.Contains("\"x4\"\n", carousel.Output);
                Assert.True(carousel.Log.Contains("ManagerGame: OnlineMultiplayer match on stage L008") && !carousel.Log.Contains("PlayPlumeCounter"), carousel.Log);
            }
        }

        [Fact]
        public void TheDebugLevelSelectorPlaysTheLevelInEachOfItsThreeModes()
        {
            using (ServerProcess server = new ServerProcess())
            {
                // The online mode plays the Ranked stage, which L014 unlocks.
                string data = GameRun.PlayerWithStages(server, 14);
                string[] modes = { "OfflineSPConfirm", "OfflineMPConfirm", "OnlineConfirm" };
                string[] expected = { "Singleplayer match on stage none", "Multiplayer match on stage L001", "OnlineMultiplayer match on stage L031" };
                for (int i = 0; i < modes.Length; i++)
                {
                    var run = Play(server, data, Selector + "click ButtonWindowDialog_" + modes[i] + "\nwait " + (i < 2 ? 15 : 30) + "\nshow", "--debug");
                    Assert.Contains("ManagerGame: " + expected[i], run.Log);
                    Assert.DoesNotContain("online match not started", run.Log);
                    Assert.Contains("ManagerGame: match begins", run.Log);
                    Assert.Contains("[UI Root/ManagerInGameHUD/m_ingameHUDBar/Panel]", run.Output);
                }
            }
        }

        [Fact]
        public void TheProgressLeavesOutAStageOfATypeItDoesNotKnowAndKeepsTheOthers()
        {
            Progression Stage(string id, string type, params string[] unlocks)
            {
                return new Progression { stage = id, group = "Group_Paco", type = type, modes = new System.Collections.Generic.List<string> { "Items" },
                    level = "W1 L1", bonuses = new System.Collections.Generic.List<string>(), unlocks = unlocks.ToList(), wins = 1 };
            }
            Progress progress = new Progress { progression = new[] { Stage("L001", "Regular", "L002"), Stage("L002", "Festival", "L003"), Stage("L003", "Cup") } };
            PlayerProgress read = new PlayerProgress(progress);
            Assert.Equal(new[] { "L001", "L003" }, read.m_stages.Keys.OrderBy(k => k).ToArray());
        }

        /// <summary>
        /// The server's stages played against their boss on the device (training, Regular, the boss stages of the events)
        /// have a boss that ControlPlayerComputer.SetEnemyType gives an AI and an archer of his own: ComputerAI for
        /// Paws ... Paco, MuuAI for Muu; no Regular stage has a boss without one (Baba ... Nuru).
        /// </summary>
        [Fact]
        public void EveryStageTheGamePlaysAgainstItsBossHasABossWithAnAI()
        {
            lock (typeof(PlayerProfile))
            {
                PlayerProfile.gameData = new GameData();
                new GameObject("ManagerTutorial").AddComponent<ManagerTutorial>();
                ManagerGame.instance = new GameObject("ManagerGame").AddComponent<ManagerGame>();
                ControlPlayerComputer computer = ManagerGame.instance.m_playerComputer;
                int bossStages = 0;
                foreach (GameServer.Progression p in GameServer.Catalogue.Stages)
                {
                    UnlockableStage stage = new UnlockableStage(p.stage) { m_type = (StageType)System.Enum.Parse(typeof(StageType), p.type) };
                    Assert.False(stage.m_type == StageType.Regular && stage.GetStageBossType() > ComputerEnemyType.Muu, p.stage);
                    if (!stage.IsTrainingStage() && stage.m_type != StageType.Regular && !(stage.IsBossStage() && stage.m_type == StageType.Event)) continue;
                    bossStages++;
                    ComputerEnemyType boss = stage.GetStageBossType();
                    computer.m_ai = null;
                    computer.m_archerModel = ArcherModel.BoAndKikki;
                    computer.SetEnemyType(boss);
                    Assert.Equal(boss, computer.m_ai.m_enemyType);
                    Assert.Equal(boss == ComputerEnemyType.Muu, computer.m_ai is MuuAI);
                    Assert.EndsWith(boss.ToString(), computer.m_archerModel.ToString());
                }
                Assert.Equal(9, bossStages);
            }
        }

        /// <summary>
        /// The bosses' settings (ComputerAI.Init): the training bosses aim loosely (difficulty 0.25) with few energy and at
        /// most one power, Paco plays at full skill with Burn Color, Muu at full skill with no card (his move is his arrows).
        /// </summary>
        [Fact]
        public void EachBossPlaysWithItsOwnSkillPowersAndEnergy()
        {
            lock (typeof(PlayerProfile))
            {
                PlayerProfile.gameData = new GameData();
                GameObject go = new GameObject("AI");
                ComputerAI ai = go.AddComponent<ComputerAI>();
                var expected = new (ComputerEnemyType Boss, float Difficulty, PowerType[] Powers, int[] Energy)[]
                {
                    (ComputerEnemyType.Paws, 0.25f, new PowerType[0], new[] { 3, 3, 3 }),
                    (ComputerEnemyType.SnowMango, 0.25f, new[] { PowerType.FreezeChain }, new[] { 3, 7, 3 }),
                    (ComputerEnemyType.GhostMango, 0.25f, new[] { PowerType.Swap }, new[] { 7, 3, 3 }),
                    (ComputerEnemyType.Paco, 1f, new[] { PowerType.BurnColor }, new[] { 25, 25, 25 }),
                };
                foreach (var e in expected)
                {
                    ai.m_enemyType = e.Boss;
                    ai.Init();
                    Assert.Equal(e.Difficulty, ai.m_difficultyLevel);
                    Assert.Equal(1f - 0.6f * (1f - e.Difficulty), ai.m_aimLevel, 3);
                    Assert.Equal(e.Powers, ai.m_availablePowers);
                    Assert.Equal(e.Energy, ai.m_maxEnergy);
                }
                ai.m_enemyType = ComputerEnemyType.Player;
                ai.Init();
                Assert.Null(ai.m_availablePowers);
                MuuAI muu = go.AddComponent<MuuAI>();
                muu.Init();
                Assert.Equal(1f, muu.m_difficultyLevel);
                Assert.Empty(muu.m_availablePowers);
                Assert.Equal(new[] { 25, 25, 25 }, muu.m_maxEnergy);
            }
        }

        /// <summary>
        /// Muu's move of two arrows: the first from the right (100..180 degrees, powers allowed: a power ends the move,
        /// a shot doesn't), the second from the left (0..80, powers blocked), which ends it; then a new move.
        /// </summary>
        [Fact]
        public void MuuOpensFromTheRightWithPowersThenShootsASecondArrowFromTheLeft()
        {
            lock (typeof(PlayerProfile))
            {
                PlayerProfile.gameData = new GameData();
                MuuAI muu = new GameObject("Muu").AddComponent<MuuAI>();
                muu.Init();
                muu.GetBestAction(null, null, delegate { });
                Assert.Equal((100f, 180f, 100f), (muu.GetMinAngle(), muu.GetMaxAngle(), muu.GetRestingAimAngle()));
                Assert.True(muu.IsMoveDone("F0"));
                muu.UpdateMove("F0");
                muu.UpdateMove("0");
                Assert.False(muu.IsMoveDone("0"));
                muu.GetBestAction(null, null, delegate { });
                Assert.Equal((0f, 80f, 80f), (muu.GetMinAngle(), muu.GetMaxAngle(), muu.GetRestingAimAngle()));
                muu.UpdateMove("0");
                Assert.True(muu.IsMoveDone("0"));
                muu.ResetMove();
                Assert.Equal(100f, muu.GetRestingAimAngle());
            }
        }
    }
}
