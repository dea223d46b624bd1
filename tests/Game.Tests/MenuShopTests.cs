using Xunit;

namespace Game.Tests
{
    /// <summary>The main menu's shop jobs, played at the console against the server stand-in: packs, tokens, garden, collections, events.</summary>
    public class MenuShopTests
    {
        const string Menu = "wait 15\n";

        /// <summary>
        /// A player past the tutorial, as its save keeps him: a first run makes the account; then the save's
        /// tutorial step is put past the last step through the game's own PlayerProfile, and the device is
        /// signed out of Google Play so that the cloud copy of the save made during the tutorial is not read back.
        /// </summary>
        static string PlayerPastTutorial(ServerProcess server)
        {
            string data = GameRun.NewDataFolder();
            GameRun.Run(server, data, Menu);
            lock (typeof(PlayerProfile))
            {
                UnityEngine.Application.SetPersistentDataPath(data);
                PlayerLogin login = PlayerProfile.LoadFromPlayerPrefs<PlayerLogin>("PL", true);
                login.tutorialStep = (int)TutorialStep.PVP + 1;
                PlayerProfile.SaveToPlayerPrefs(login, "PL", true);
                Prime31.PlayGameServices.signOut();
            }
            return data;
        }

        [Fact]
        public void Explore()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, PlayerPastTutorial(server), System.IO.File.ReadAllText("/tmp/menuB-script.txt"));
                System.IO.File.WriteAllText("/tmp/menuB-explore-out.txt", run.Output);
                System.IO.File.WriteAllText("/tmp/menuB-explore-log.txt", run.Log);
            }
        }

        [Fact]
        public void PacksBoughtWithSeedsOpenToTheirCardsAndStickersAndStayBought()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                var run = GameRun.Run(server, data, Menu + "click m_screenStartButtonShop/ButtonPressed\nwait 2\nshow\nclick ButtonOffer1Click\nwait 3\n"
                    + "touch 400 300\nwait 0.1\ndrag 440 300\nwait 0.1\nrelease\nwait 2\nshow");
                Assert.Contains("\"3 cards and 1 stickers\"", run.Output);
                Assert.Contains("spend_virtual_currency {currency=seeds, item_id=S1, price=30", run.Log);
                Assert.Contains("\"x3\"", run.Output);
                Assert.Contains("\"x1\"", run.Output);
                Assert.Contains("<m_closeButton>", run.Output);
                var again = GameRun.Run(server, data, Menu + "show");
                Assert.Contains("\"30\"\n  \"10\"\n  \"10\"\n  \"10\"", again.Output);
            }
        }

        [Fact]
        public void APackBeyondTheTokensGivesTheNotEnoughDialog()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "click m_screenStartButtonShop/ButtonPressed\nwait 2\nclick ButtonOffer4Click\nwait 3\nshow");
                Assert.Contains("ERROR BUY OFFER XL1: E10", run.Log);
                Assert.Contains("\"Not enough tokens!\"", run.Output);
            }
        }

        [Fact]
        public void TokenOffersShowPricesAndTheFirstPurchaseBonusButAPurchaseIsUnpaidAndCreditsNothing()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "click ButtonGetTokens\nwait 3\nshow\nclick m_windowTokenOffers/ButtonOffer1Click\nwait 5\nshow");
                Assert.Contains("\"100\"\n  \"$0.99\"\n  \"200\"", run.Output);
                Assert.Contains("\"$19.99\"", run.Output);
                Assert.Contains("\"The purchase failed. \"", run.Output);
                Assert.Contains("purchase_error {item_id=tokens1", run.Log);
                Assert.DoesNotContain("IAP_Success", run.Output);
                Assert.StartsWith("[UI Root]\n  \"30\"", run.Output.Substring(run.Output.LastIndexOf("[UI Root]")).Replace("  <m_buttonGetTokens>\n", ""));
            }
        }

        [Fact]
        public void ASeedPlantedInTheGardenIsCollectedNowForTokens()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "click m_screenStartSeedsLeft/ButtonCollect\nwait 2\nshow\nclick ButtonFire\nwait 3\nshow\n"
                    + "click m_screenStartSeedsLeft/ButtonCollect\nwait 2\nshow\nclick ButtonClickYes\nwait 3\nshow");
                Assert.Contains("\"Plant a seed and collect 15 to 30 new seeds later.\"", run.Output);
                Assert.Contains("\"119m5", run.Output);
                Assert.Contains("\"Collect your seeds now for 1 token?\"", run.Output);
                string last = run.Output.Substring(run.Output.LastIndexOf("[UI Root]"));
                Assert.Contains("\"20\"\n  \"20\"\n  \"10\"\n  \"20\"", last);
                Assert.Matches("\"(1[5-9]|2[0-9]|30)\"\n  <ButtonCloseClick>\n\\[ManagerTutorial\\]", last);
            }
        }

        [Fact]
        public void CollectionsShowTheFiguresWithTheirStickers()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "click m_screenStartButtonCollections/ButtonPressed\nwait 3\nshow");
                Assert.Contains("\"Paws\"\n  \"0/4\"", run.Output);
                Assert.Contains("<m_buttonCloseCollections>", run.Output);
            }
        }

        [Fact]
        public void TheEventListOpensFromTheEventSelector()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "click ButtonEventList\nwait 3\nshow");
                Assert.Contains("clicked UI Root/ManagerUIMain/m_screenStartEventSelector/ButtonEventList", run.Output);
                Assert.Contains("<m_buttonGo>", run.Output);
            }
        }
    }
}
