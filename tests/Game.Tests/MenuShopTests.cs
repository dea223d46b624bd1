/*
 * Drives the game at the console with command scripts (wait, click, show, touch, drag, release)
 * through GameRun.Run against a ServerProcess, then checks the text that each "show" prints and
 * the run's log. Shows cuts a run's output at each show, and Screens trims one show to the part
 * above the card selector's list. PlayerPastTutorial fills a data folder that later runs reuse, so
 * state saved by one run, on the same server, is what the next run sees. Some tests also send raw
 * messages with server.Send: MEND to report finished matches before a run, and SIGNIN afterwards
 * to read what the server kept. Each test starts its own server in a using block, so no state is
 * shared between tests.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>The main menu's shop jobs, played at the console against the server stand-in: packs, tokens, garden, collections, events.</summary>
    public class MenuShopTests
    {
        /// <summary>
        /// Every script begins with this wait of 15, so the first click comes only after it.
        /// </summary>
        const string Menu = "wait 15\n";

        /// <summary>
        /// A player past the tutorial, as its save keeps him: a first run makes the account; then the save's
        /// tutorial step is put past the last step through the game's own PlayerProfile, and the device is
        /// signed out of Google Play so that the cloud copy of the save made during the tutorial is not read back.
        /// </summary>
        static string PlayerPastTutorial(ServerProcess server)
        {
            string data = GameRun.NewDataFolder();
            // The run's result is dropped; only the account and save it leaves in the data folder
            // matter here.
            GameRun.Run(server, data, Menu);
            // The PlayerLogin this returns is ignored; a test that needs the id and passcode calls
            // PastTutorial itself or reads them with GameRun.Login.
            GameRun.PastTutorial(data);
            return data;
        }

        /// <summary>The number of cards of a deck's JSON: the counts of its fire, ice and magic cards.</summary>
        static int Cards(string deck)
        {
            // Sums every count in every matched list, so duplicates and all three elements add
            // together.
            int n = 0;
            // Group 2 is the comma list inside the brackets, e.g.
            // "fire":[5,3],"ice":[2],"magic":[1,1] gives 5+3+2+1+1 = 12; each list must hold at
            // least one number, since an empty list splits to "" and int.Parse fails on it.
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(deck, "\"(fire|ice|magic)\":\\[([0-9,]*)\\]"))
                foreach (string c in m.Groups[2].Value.Split(',')) n += int.Parse(c);
            return n;
        }

        /// <summary>The part of a show's output before the card selector's list (the screens of the UI root).</summary>
        static string Screens(string show)
        {
            // IndexOf gives -1 when the selector is absent, and then the whole show is kept.
            int list = show.IndexOf("[UI Root/ManagerUIMain/m_windowCardSelector");
            return list < 0 ? show : show.Substring(0, list);
        }

        /// <summary>The outputs of the show commands of a run, in order.</summary>
        static string[] Shows(string output)
        {
            // Piece 0 is the output before the first show, so the i-th show is at index i and each
            // piece runs up to the next show.
            return output.Split("[UI Root]\n", System.StringSplitOptions.None);
        }

        /// <summary>
        /// Five shows: the opened cards, after the fire slot is pressed, after each element's card
        /// is put, after confirming and reopening, and after dragging to a card with no copies.
        /// </summary>
        [Fact]
        public void TheDeckTakesACardOfEachElementLosesOneAndACardWithNoCopiesOpensThePacks()
        {
            using (ServerProcess server = new ServerProcess())
            {
                // Taps the first card of the grid for the element put into {0}.
                string put = "wait 1\nclick m_gridCards/00_{0}/ButtonSelf\nwait 1\n";
                string data = PlayerPastTutorial(server);
                // The ice and magic slots are pressed twice before their card is put, and the
                // final magic press before ButtonConfirm leaves the deck as confirmed.
                var run = GameRun.Run(server, data, Menu + "click ButtonOk\nwait 1\nclick ButtonCards\nwait 2\nshow\n"
                    + "click ButtonSlotPressedFire\nwait 1\nshow\n" + put.Replace("{0}", "Fire")
                    + "click ButtonSlotPressedIce\nwait 1\nclick ButtonSlotPressedIce\n" + put.Replace("{0}", "Ice")
                    + "click ButtonSlotPressedMagic\nwait 1\nclick ButtonSlotPressedMagic\n" + put.Replace("{0}", "Magic") + "show\n"
                    + "click ButtonSlotPressedMagic\nwait 1\nclick ButtonConfirm\nwait 2\nclick ButtonCards\nwait 2\nshow\n"
                    + "touch 360 640\nwait 0.1\ndrag 235 640\nwait 0.1\nrelease\nwait 1\nclick m_gridCards/01_Magic/ButtonSelf\nwait 2\nshow");
                string[] shows = Shows(run.Output);
                // Six pieces: the text before the first show plus the five shows.
                Assert.Equal(6, shows.Length);
                foreach (string card in new[] { "Burn Color", "Freeze Color", "Cycle Chain Colors" }) Assert.Contains(card, Screens(shows[1]));
                // With the fire slot pressed, Burn Color drops out of the screens part.
                Assert.DoesNotContain("Burn Color", Screens(shows[2]));
                foreach (string card in new[] { "Burn Color", "Freeze Color", "Cycle Chain Colors" }) Assert.Contains(card, Screens(shows[3]));
                Assert.Contains("Freeze Color", Screens(shows[4]));
                Assert.DoesNotContain("Cycle Chain Colors", Screens(shows[4]));
                // Cycle Chain Colors is now found only after the screens part, in the selector's
                // own list.
                Assert.Contains("Cycle Chain Colors", shows[4].Substring(Screens(shows[4]).Length));
                // Tapping 01_Magic, the card dragged to, opens the pack offers.
                Assert.Contains("\"3 cards and 1 stickers\"", shows[5]);
                Assert.Contains("<ButtonOffer4Click>", shows[5]);
                // A second run on the same folder and server; index 1 is its only show.
                string restart = Screens(Shows(GameRun.Run(server, data, Menu + "click ButtonOk\nwait 1\nclick ButtonCards\nwait 2\nshow").Output)[1]);
                Assert.Contains("Freeze Color", restart); Assert.DoesNotContain("Cycle Chain Colors", restart); // the deck kept by the server
            }
        }

        /// <summary>
        /// Without the tutorial done the chest button is absent; past it, the click gives the key
        /// dialog.
        /// </summary>
        [Fact]
        public void TheChestAsksForItsKeysAndStaysShutWithout()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                var tutorial = GameRun.Run(server, data, Menu + "click m_chestButton/m_button");
                // A fresh folder is still in the tutorial, so the console reports the button as
                // missing.
                Assert.Contains("no such button m_chestButton/m_button", tutorial.Output);
                var run = GameRun.Run(server, PlayerPastTutorial(server), Menu + "click ButtonOk\nwait 1\nclick m_chestButton/m_button\nwait 2\nshow");
                Assert.Contains("clicked UI Root/ManagerUIMain/m_screenBarBottom/m_chestButton/m_button", run.Output);
                // With default game vars the chest asks for 10 keys.
                Assert.Contains("\"You need 10 keys to open the chest.\"", run.Output);
            }
        }

        /// <summary>
        /// A match on a stage with stickers (L006, its five stages before won as MEND reports them), on a server whose game
        /// vars put a key in every bubble and make one key open the chest: shots find keys, the forfeit reports them; the
        /// server's results (the forfeit counted as a loss) lead to the level up (the XP of the won stages), whose confirm comes once both points are spent. The
        /// next start opens the chest for one of its three cards: the card's copies added to the deck, the chest's timer started again.
        /// </summary>
        [Fact]
        public void KeysFoundInAMatchOpenTheChestForACardAndTheResultsLeadToTheLevelUp()
        {
            // The same seed goes to the server and, in the run below, to the game.
            using (ServerProcess server = ServerProcess.WithVars("{\"chanceKey\":1,\"maxKeysPerMatch\":50,\"maxBubblesCount\":50,\"keysToOpenChest\":1}", "--seed 1"))
            {
                string data = PlayerPastTutorial(server);
                PlayerLogin login = GameRun.Login(data);
                // The doubled braces are string.Format's escapes; n fills the stage digit, giving
                // L001 to L005.
                const string won = "{{\"stage\":\"L00{0}\",\"isWinner\":true,\"earnedStars\":3,\"starColors\":[0,1,2]}}";
                // Fields are joined by '|': the request number n, MEND, the player's id and
                // passcode, an empty field, then the stage's JSON.
                for (int n = 1; n <= 5; n++) server.Send(n + "|MEND|" + login.id + "|" + login.passcode + "||" + string.Format(won, n));
                // Each tap touches two board points two seconds apart; each forfeit goes chat,
                // Forfeit, then yes.
                string tap = "touch 300 700\nwait 0.1\nrelease\nwait 2\ntouch 420 700\nwait 0.1\nrelease\nwait 2\n", forfeit = "click ButtonChat\nwait 1\nclick m_grid/Forfeit\nwait 1\nclick ButtonClickYes\nwait 4\n";
                // The six forfeits are sent in case the earlier ones land while the chat cannot
                // open, so the extra clicks find nothing to press.
                var match = GameRun.Run(server, data, Menu + "click ButtonOk\nwait 1\nclick 001_Group_Paco_L006/m_button\nwait 3\nclick ButtonConfirm\nwait 12\n"
                    + string.Concat(System.Linq.Enumerable.Repeat(tap, 24)) + string.Concat(System.Linq.Enumerable.Repeat(forfeit, 6)) // taps, then forfeits until the chat opens (not while the board moves)
                    + "show\nclick m_screenEndGame/ButtonCloseClick\nwait 5\nshow\nclick ButtonPressedConfirm\nclick ButtonPressedPlusRed\nclick ButtonPressedPlusBlue\nwait 1\nshow\nclick ButtonPressedConfirm\nwait 5\nshow", "--seed 1");
                string[] shows = Shows(match.Output)[1..]; // the end screen's show first
                // Pieces after the first: the end screen, the level up, after both pluses, and the
                // menu.
                Assert.Contains("\"Defeat\"\n  \"410\"", shows[0]); // the XP with the forfeit's 10, as the server counts it
                Assert.Contains("\"Level up! You have 2 energy points to spend.\"", shows[1]);
                Assert.DoesNotContain("<ButtonPressedConfirm>", shows[1]);
                // The confirm clicked before any point was spent finds no button, matching its
                // absence from the level up show.
                Assert.Contains("no such button ButtonPressedConfirm", match.Output);
                // After one red and one blue plus, each stat shows 10+1 and offers its minus.
                Assert.Contains("\"10\"\n  \"10+1\"\n  <ButtonPressedMinusBlue>\n  \"10+1\"\n  <ButtonPressedMinusRed>", shows[2]);
                Assert.Contains("<m_uiPlayerPortrait>\n    \"410\"\n    \"2\"", shows[3]); // level 2 kept in the menu
                // Request number 8, a SIGNIN with "1.5", reads the deck before the chest; [^}]*
                // stops at the first closing brace, so the deck object must hold no nested braces.
                string before = server.Send("8|SIGNIN|1.5|" + login.id + "|" + login.passcode), deck = System.Text.RegularExpressions.Regex.Match(before, "\"deck\":\\{[^}]*\\}").Value;
                // Touch 548 640 picks the right-hand option, then the centre touch moves on.
                var chest = GameRun.Run(server, data, Menu + "click ButtonOk\nwait 2\nclick m_chestButton/m_button\nwait 4\nclick ButtonPressedChest\nwait 6\nshow\n"
                    + "touch 548 640\nwait 0.1\nrelease\nwait 3\ntouch 360 640\nwait 0.1\nrelease\nwait 2\nshow");
                // On failure the message carries the run's output and log.
                foreach (string card in new[] { "Burn Color", "Freeze Color", "Cycle Chain Colors" }) Assert.True(Shows(chest.Output)[1].Contains("\"" + card + "\"\n  \"x3\""), chest.Output + chest.Log);
                string signIn = server.Send("9|SIGNIN|1.5|" + login.id + "|" + login.passcode);
                // Only checks that readyOn begins with a 2 and four more digits.
                Assert.Matches("\"chest\":\\{\"readyOn\":2[0-9]{4},", signIn); // the chest's timer started again
                Assert.Equal(Cards(deck) + 3, Cards(System.Text.RegularExpressions.Regex.Match(signIn, "\"deck\":\\{[^}]*\\}").Value)); // the card chosen, cardsPerChest copies
                // The touch on the right-hand card takes it: the chest's third option (e.g. "M0", magic card 0) gets the copies.
                var right = System.Text.RegularExpressions.Regex.Match(before, "\"options\":\\[\"\\w+\",\"\\w+\",\"(\\w)(\\d)\"");
                // The option's letter maps by its place in "FIM" to fire, ice or magic, and its
                // digit skips that many counts; e.g. "I2" builds a pattern that captures the third
                // ice count.
                string count = "\"deck\":\\{[^}]*\"" + new[] { "fire", "ice", "magic" }["FIM".IndexOf(right.Groups[1].Value)] + "\":\\[(?:\\d+,){" + right.Groups[2].Value + "}(\\d+)";
                // That card's count must be exactly three higher after the chest.
                Assert.Equal(int.Parse(System.Text.RegularExpressions.Regex.Match(deck, count).Groups[1].Value) + 3, int.Parse(System.Text.RegularExpressions.Regex.Match(signIn, count).Groups[1].Value));
            }
        }

        /// <summary>
        /// The offer shows two times that differ within the same minute, and is gone after
        /// ButtonOk.
        /// </summary>
        [Fact]
        public void TheFirstPurchaseOfferCountsDownOnTheMenuUntilClosed()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, PlayerPastTutorial(server), Menu + "show\nwait 10\nshow\nclick ButtonOk\nwait 1\nshow"); // the offer counts down the clock's seconds, 10 s of frames are 2 s at GAME_SPEED 5
                string[] shows = Shows(run.Output);
                Assert.Contains("\"Special offer for your first purchase: only $49.99!\"", shows[1]);
                // 71h 59m means less than a minute of the countdown has passed.
                Assert.Matches("\"Ends in 71h 59m [0-5][0-9]s\"", shows[1]);
                Assert.Matches("\"Ends in 71h 59m [0-5][0-9]s\"", shows[2]);
                // The two texts differ, so the countdown moved between shows.
                Assert.NotEqual(System.Text.RegularExpressions.Regex.Match(shows[1], "Ends in [^\"]*").Value, System.Text.RegularExpressions.Regex.Match(shows[2], "Ends in [^\"]*").Value);
                // The third show is taken after ButtonOk, and the offer is gone.
                Assert.DoesNotContain("Special offer", shows[3]);
            }
        }

        /// <summary>
        /// A fresh player buys pack S1, drags it open, and taps through its reveals; a second run
        /// shows the spent counters.
        /// </summary>
        [Fact]
        public void PacksBoughtWithSeedsOpenToTheirCardsAndStickersAndStayBought()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                // Each tap ends with a show, so pieces 3 to 6 are the four taps.
                string tap = "touch 360 640\nwait 0.1\nrelease\nwait 2\nshow\n";
                var run = GameRun.Run(server, data, Menu + "click m_screenStartButtonShop/ButtonPressed\nwait 2\nshow\nclick ButtonOffer1Click\nwait 3\n"
                    + "touch 360 640\nwait 0.1\ndrag 400 640\nwait 0.1\nrelease\nwait 3\nshow\n" + tap + tap + tap + tap);
                string[] shows = Shows(run.Output);
                Assert.Contains("\"3 cards and 1 stickers\"", shows[1]);
                // The log records the price of 30 seeds for item S1.
                Assert.Contains("spend_virtual_currency {currency=seeds, item_id=S1, price=30", run.Log);
                Assert.Contains("\"x3\"", shows[2]);
                Assert.Contains("\"x1\"", shows[2]);
                int revealed = 0;
                // Pieces 2 to 4 are the drag and the first two taps; any one naming a starter card
                // counts.
                for (int i = 2; i <= 4; i++)
                    if (System.Text.RegularExpressions.Regex.IsMatch(shows[i], "\"(Burn Color|Freeze Color|Cycle Chain Colors)\"")) revealed++;
                Assert.True(revealed >= 1, "no card was revealed"); // the pack's three cards, alike ones shown once
                // By the fourth tap no x3 count is shown.
                Assert.DoesNotContain("\"x3\"", shows[6]);
                var again = GameRun.Run(server, data, Menu + "show");
                // The counters read on restart prove the purchase was saved on the server.
                Assert.Contains("\"30\"\n  \"10\"\n  \"10\"\n  \"10\"", again.Output);
            }
        }

        [Fact]
        public void PacksBeyondTheSeedsOrTokensGiveTheNotEnoughDialogAndTheTokensOneLeadsToTheTokenOffers()
        {
            using (ServerProcess server = new ServerProcess())
            {
                // One purchase: shop, offer 1, then closing the packs window.
                string buy = "click m_screenStartButtonShop/ButtonPressed\nwait 2\nclick ButtonOffer1Click\nwait 3\nclick m_windowOpenPacks/ButtonCloseClick\nwait 2\n";
                // Two buys, then a third that fails; after yes, offer 4 also fails, and yes again
                // leads to the token offers.
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + buy + buy + "click m_screenStartButtonShop/ButtonPressed\nwait 2\nclick ButtonOffer1Click\nwait 3\nshow\n"
                    + "click ButtonClickYes\nwait 1\nclick ButtonOffer4Click\nwait 3\nshow\nclick ButtonClickYes\nwait 2\nshow");
                string[] shows = Shows(run.Output);
                Assert.Contains("ERROR BUY OFFER S1: E10", run.Log);
                // After two packs, all three seed counts read 0 while tokens stay 30.
                Assert.Contains("\"30\"\n  \"0\"\n  \"0\"\n  \"0\"", shows[1]);
                Assert.Contains("\"Not enough seeds!\"", shows[1]);
                // The same error code comes back for the token-priced offer XL1.
                Assert.Contains("ERROR BUY OFFER XL1: E10", run.Log);
                Assert.Contains("\"Not enough tokens!\"", shows[2]);
                Assert.Contains("\"$0.99\"", shows[3]);
            }
        }

        /// <summary>
        /// The purchase ends in purchase_error, and the token count stays 30.
        /// </summary>
        [Fact]
        public void TokenOffersShowPricesAndTheFirstPurchaseBonusButAPurchaseIsUnpaidAndCreditsNothing()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "click ButtonGetTokens\nwait 3\nshow\nclick m_windowTokenOffers/ButtonOffer1Click\nwait 5\nshow");
                // The first offer shows 100 tokens at $0.99 next to 200.
                Assert.Contains("\"100\"\n  \"$0.99\"\n  \"200\"", run.Output);
                Assert.Contains("\"$19.99\"", run.Output);
                Assert.Contains("\"The purchase failed. \"", run.Output);
                Assert.Contains("purchase_error {item_id=tokens1", run.Log);
                Assert.DoesNotContain("IAP_Success", run.Output);
                // The second show's first line is the token count, still 30.
                Assert.StartsWith("  \"30\"", Shows(run.Output)[2]);
            }
        }

        /// <summary>
        /// Fire goes in the left vase and ice in the right; the left is then collected early for a
        /// token.
        /// </summary>
        [Fact]
        public void SeedsPlantedInBothVasesGrowAndOneIsCollectedNowForTokens()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                var run = GameRun.Run(server, data, Menu + "click m_screenStartSeedsLeft/ButtonCollect\nwait 2\nshow\nclick ButtonFire\nwait 3\n"
                    + "click m_screenStartSeedsRight/ButtonCollect\nwait 2\nclick ButtonIce\nwait 3\nshow\n"
                    + "click m_screenStartSeedsLeft/ButtonCollect\nwait 2\nshow\nclick ButtonClickYes\nwait 3\nshow");
                string[] shows = Shows(run.Output);
                Assert.Contains("\"Plant a seed and collect 15 to 30 new seeds later.\"", shows[1]);
                // One growing timer per vase.
                Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(shows[2], "\"119m[0-9]+s\"").Count);
                Assert.Contains("\"Collect your seeds now for 1 token?\"", shows[3]);
                Assert.Contains("<m_buttonGetTokens>\n  \"29\"", shows[4]); // the 1 token the dialog names
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(shows[4], "\"119m[0-9]+s\""));
                // The harvest, 15 to 30, shows just before the close button.
                Assert.Matches("\"(1[5-9]|2[0-9]|30)\"\n  <ButtonCloseClick>\n\\[", shows[4]);
                var again = GameRun.Run(server, data, Menu + "show");
                // Fire reads 10 plus the harvest of 15 to 30, hence 25 to 40; ice is still growing
                // at 10.
                Assert.Matches("<m_buttonGetTokens>\n  \"29\"\n  \"20\"\n  \"(2[5-9]|3[0-9]|40)\"\n  \"10\"", again.Output); // tokens, magic, fire, ice
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(again.Output, "\"119m[0-9]+s\""));
            }
        }

        /// <summary>
        /// With seedsTimeToCollect 0, the second press collects at once without the token dialog.
        /// </summary>
        [Fact]
        public void ASeedTheServerGivesNoTimeToGrowIsCollectedAtTheNextPress()
        {
            using (ServerProcess server = ServerProcess.WithVars("{\"seedsTimeToCollect\":0}"))
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "click m_screenStartSeedsLeft/ButtonCollect\nwait 2\nclick ButtonFire\nwait 5\n"
                    + "click m_screenStartSeedsLeft/ButtonCollect\nwait 5\nshow");
                // No planting prompt appears, as the vase already holds a seed.
                Assert.DoesNotContain("Plant a seed", run.Output);
                Assert.Matches("\"(1[5-9]|2[0-9]|30)\"\n  <ButtonCloseClick>\n\\[", run.Output);
            }
        }

        /// <summary>
        /// Two ClickNo presses close the dialog, and the next collect press shows it again.
        /// </summary>
        [Fact]
        public void AConfirmationClosedByTwoPressesOpensAgain()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "click m_screenStartSeedsLeft/ButtonCollect\nwait 2\nclick ButtonFire\nwait 3\n"
                    + "click m_screenStartSeedsLeft/ButtonCollect\nwait 2\nclick ButtonClickNo\nclick ButtonClickNo\nwait 2\nclick m_screenStartSeedsLeft/ButtonCollect\nwait 2\nshow");
                Assert.Contains("\"Collect your seeds now for 1 token?\"", run.Output);
            }
        }

        /// <summary>
        /// A sticker from a pack enables the sticker button; one sticker gives no repeats, so the
        /// exchange is disabled.
        /// </summary>
        [Fact]
        public void AStickerFromAPackIsStuckToItsFigureAndTheTradeWaitsForRepeatedStickers()
        {
            using (ServerProcess server = new ServerProcess())
            {
                // Pieces are: collections before the pack, collections after it, and the figure
                // after sticking.
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "click m_screenStartButtonCollections/ButtonPressed\nwait 3\nshow\nclick m_screenCollections/ButtonCloseClick\nwait 1\n"
                    + "click m_screenStartButtonShop/ButtonPressed\nwait 2\nclick ButtonOffer1Click\nwait 3\nclick m_windowOpenPacks/ButtonCloseClick\nwait 2\n"
                    + "click m_screenStartButtonCollections/ButtonPressed\nwait 3\nshow\nclick 01_item/ButtonSticker\nwait 3\nshow\nclick 000_firstItem/ButtonExchange");
                string[] shows = Shows(run.Output);
                Assert.Contains("\"Paws\"\n  \"0/4\"", shows[1]);
                Assert.DoesNotContain("<ButtonSticker>", shows[1]);
                Assert.Contains("<ButtonSticker>", shows[2]);
                Assert.Contains("\"Paws\"\n  \"1/4\"", shows[3]);
                Assert.Contains("figurine_unlocked {item_id=Paws", run.Log);
                // The console reports the disabled exchange rather than clicking it.
                Assert.Contains("button 000_firstItem/ButtonExchange is disabled", run.Output);
                // Every text of these screens has its localization key.
                Assert.DoesNotContain("Localization key not found", run.Log);
            }
        }

        /// <summary>
        /// Six stickers of Paws (four make the figure): five found in three matches, reported as the game reports a finished
        /// match (MEND, at most two each), and one from a pack opened in the running game: two are repeats, which the
        /// collections' first button offers at once and trades for two keys.
        /// </summary>
        [Fact]
        public void RepeatedStickersAreTradedForKeys()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                GameRun.Run(server, data, Menu);
                // PastTutorial is called directly here to keep the login for the MEND messages.
                PlayerLogin login = GameRun.PastTutorial(data);
                for (int rid = 1; rid <= 3; rid++)
                    server.Send(rid + "|MEND|" + login.id + "|" + login.passcode + "||{\"stage\":\"L001\",\"stickers\":[0" + (rid < 3 ? ",0" : "") + "]}");
                var run = GameRun.Run(server, data, Menu + "click ButtonOk\nwait 1\nclick m_screenStartButtonShop/ButtonPressed\nwait 2\nclick ButtonOffer1Click\nwait 3\nclick m_windowOpenPacks/ButtonCloseClick\nwait 2\nclick m_screenStartButtonCollections/ButtonPressed\nwait 3\nshow\nclick 000_firstItem/ButtonExchange\nwait 3\nshow");
                string[] shows = Shows(run.Output);
                Assert.Contains("<m_button>\n  \"0\"\n  <m_button>\n  <ButtonCards>", shows[1]); // the keys of the chest button
                // Three counts of 2 precede the exchange button.
                Assert.Contains("\"2\"\n  \"2\"\n  \"2\"\n  <ButtonExchange>", shows[1]);
                Assert.Contains("<m_button>\n  \"2\"\n  <m_button>\n  <ButtonCards>", shows[2]);
                // After the trade, the caps' counters read 0 and 0.
                Assert.Contains("m_scrollviewCaps]\n  <m_button>\n  \"0\"\n  \"0\"\n  <m_button>", shows[2]);
                Assert.DoesNotContain("<ButtonExchange>", shows[2]);
                string signIn = server.Send("9|SIGNIN|1.5|" + login.id + "|" + login.passcode);
                // The server's pocket holds the 2 keys traded for.
                Assert.Matches("\"pocket\":\\{[^}]*\"keys\":2[,}]", signIn);
                Assert.Contains("\"repeatedStickers\":0,", signIn);
            }
        }

        /// <summary>
        /// The event list opens from the menu, shows no locked entry, and closes.
        /// </summary>
        [Fact]
        public void TheEventListOpensWithTheServersEventStagesAndListsNoneLockedForANewPlayer()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "click ButtonEventList\nwait 3\nshow\nclick m_screenEvents/ButtonCloseClick");
                Assert.Contains("clicked UI Root/ManagerUIMain/m_screenStartEventSelector/ButtonEventList", run.Output);
                Assert.DoesNotContain("EVENT LIST IS EMPTY!", run.Log);
                // No Event_0000 entry is listed for this player.
                Assert.DoesNotContain("Event_0000", run.Output);
                Assert.Contains("clicked UI Root/ManagerUIMain/m_screenEvents/ButtonCloseClick", run.Output);
            }
        }
    }
}
