/*
 * Drives the menu's settings, profile and sign-in screens through scripted game runs against a
 * ServerProcess, then checks the shown UI text and the log. Many tests run a second time on the
 * same data folder to prove a choice was saved. Scripts are built from the Menu and Settings
 * prefixes, and output is cut into shows by splitting on the "[UI Root]" marker; SettingsLabels
 * and PlayerId pick parts of the last show. SavedLogin reads the stored login so a test can send
 * raw MEND, NEWACCOUNT and SETINFO requests to the server. One test instead builds a ScreenLevelUp
 * in process, under the lock on typeof(PlayerProfile) that guards the static game data.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The settings menu's jobs, played at the console against the server stand-in: settings, language, credits,
    /// how to play, help, player profile, Google Play and Facebook sign-in.</summary>
    public class MenuSettingsTests
    {
        /// <summary>
        /// Waits for the menu to load before the first click; most scripts here start with it.
        /// </summary>
        const string Menu = "wait 15\n";
        /// <summary>
        /// Opens the settings window from the menu and gives it a second to appear.
        /// </summary>
        const string Settings = Menu + "click ButtonSettings\nwait 1\n";

        /// <summary>The labels of the settings window (music, sound, chat, language, Facebook, Google Play, player id), from the last show.</summary>
        static string SettingsLabels(string output)
        {
            // Finds the last player-id label, then searches backward from it for the window's
            // close button. The slice therefore spans only the settings labels of the final show,
            // ending at the end of the PID line.
            int at = output.LastIndexOf("\"PID:");
            int from = output.LastIndexOf("<ButtonCloseClick>\n", at);
            return output.Substring(from, output.IndexOf('\n', at) - from);
        }

        [Fact]
        public void SettingsTogglesAreKeptAcrossARestartAndShowThePlayerIdAndVersion()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                // The first show has all three toggles On; the three clicks turn them Off before
                // the second show.
                var run = GameRun.Run(server, data, Settings + "show\nclick ButtonMusicClick\nclick ButtonSoundClick\nclick ButtonChatClick\nwait 1\nshow");
                Assert.Contains("\"On\"\n  <m_button>\n  \"On\"\n  <m_button>\n  \"On\"", run.Output);
                Assert.Contains("\"Off\"\n  <m_button>\n  \"Off\"\n  <m_button>\n  \"Off\"", SettingsLabels(run.Output));
                Assert.Matches("\"PID:P\\w+ / VER:1.5 \\(Android\\)\"", run.Output);
                // A second run on the same data folder reads the toggles back from the save.
                var again = GameRun.Run(server, data, Settings + "show");
                Assert.Contains("\"Off\"\n  <m_button>\n  \"Off\"\n  <m_button>\n  \"Off\"", SettingsLabels(again.Output));
                // Identical labels also mean the player id stayed the same across the restart.
                Assert.Equal(SettingsLabels(run.Output), SettingsLabels(again.Output));
            }
        }

        [Fact]
        public void APickedLanguageRelabelsTheMenuAndIsKept()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                // Opens the language list, shows it, then picks Portuguese.
                var run = GameRun.Run(server, data, Settings + "click ButtonLanguageClick\nwait 1\nshow\nclick x_Portuguese/m_button\nwait 1\nshow");
                Assert.Contains("[UI Root/ManagerUIMain/m_windowSettings/m_windowLanguages/Panel]\n  \"English\"\n  \"Portuguese\"\n  <m_button>", run.Output);
                Assert.Contains("\"Japanese\"", run.Output);
                // Right after the pick, the toggles read "Ligado" and the language button shows
                // its Portuguese name, so the open window is relabelled without a restart.
                Assert.Contains("\"Ligado\"\n  <m_button>\n  \"Ligado\"\n  <m_button>\n  \"Ligado\"\n  <m_button>\n  \"Português\"", SettingsLabels(run.Output));
                var again = GameRun.Run(server, data, Settings + "show");
                // The restart keeps Portuguese, including on the sign-in button's label.
                Assert.Contains("\"Português\"\n  <m_button>\n  \"Conectar\"", SettingsLabels(again.Output));
            }
        }

        [Fact]
        public void CreditsListTheirTextFileLines()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Settings + "click ButtonCreditsClick\nwait 2\nshow");
                // The credits panel lists the text file's lines in order, with the heading first.
                Assert.Contains("[UI Root/ManagerUIMain/m_screenCredits/Panel]\n  \"Credits\"\n  \" | \"\n  \"Game design and programming | \"\n  \"The development team\"", run.Output);
                Assert.Contains("\"Thank you for playing!\"", run.Output);
            }
        }

        [Fact]
        public void HowToPlayShowsTheRules()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Settings + "click ButtonHowToPlayClick\nwait 2\nshow\nclick m_windowHowToPlay/ButtonCloseClick\nwait 1\nshow");
                Assert.Contains("[UI Root/ManagerUIMain/m_windowHowToPlay/Panel]\n  \"Drag on the board to aim your bow", run.Output);
                // The last show again holds the PID label, so closing the rules returns to the
                // settings window.
                Assert.Contains("\"PID:", run.Output.Substring(run.Output.LastIndexOf("[UI Root]")));
            }
        }

        [Fact]
        public void HelpEntriesOpenOneAtATime()
        {
            using (ServerProcess server = new ServerProcess())
            {
                // Shows the list once, then opens entry 0000 and then entry 0001 before the last
                // show.
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Settings + "click ButtonHelpAndSupportClick\nwait 2\nshow\n"
                    + "click 0000_help/m_button\nwait 2\nclick 0001_help/m_button\nwait 2\nshow");
                // The output before the first click log line is the first show, taken while every
                // entry is closed.
                string first = run.Output.Substring(0, run.Output.IndexOf("clicked UI Root/ManagerUIMain/m_windowHelpAndSupport"));
                Assert.Contains("\"How do I play?\"\n  \"+\"\n  <m_button>\n  \"How do I get new cards?\"\n  \"+\"", first);
                Assert.DoesNotContain("Open the key chest", first);
                // In the last show, the second entry has its "-" marker and its answer lines, and
                // the first entry's answer text is gone.
                string last = run.Output.Substring(run.Output.LastIndexOf("[UI Root/ManagerUIMain/m_windowHelpAndSupport/Panel]"));
                Assert.Contains("\"How do I play?\"\n  \"+\"\n  \"Buy card packs in the shop with seeds or tokens.\"\n  \"Open the key chest to pick a card.\"\n  <m_button>\n  \"How do I get new cards?\"\n  \"-\"", last);
                Assert.DoesNotContain("Hit targets of your colour", last);
            }
        }

        [Fact]
        public void AProfileNameIsRefusedWhenEmptyAndTheNameAndColourAreKeptWhenTheServerTakesThem()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                // The first OK is pressed with an empty name. After the error dialog's Yes, a name
                // is typed and the carousel is dragged to pick a colour.
                var run = GameRun.Run(server, data, Menu + "click ButtonLevelUp\nwait 2\ntype m_playerName \nclick ButtonOkPressed\nwait 2\nshow\n"
                    + "click ButtonClickYes\nwait 1\ntype m_playerName Robin Hood\n"
                    // the colour carousel dragged a cell (125 screen pixels) right, which shows the last of the 6 colours, then three cells left: colour 2
                    + "touch 360 640\ndrag 485 640\nwait 0.2\ndrag 360 640\nwait 0.2\ndrag 235 640\nwait 0.2\ndrag 110 640\nwait 0.2\nrelease\n"
                    + "click ButtonOkPressed\nwait 2");
                // The refusal shows error E03 in the dialog and in the log, and the second OK is
                // accepted.
                Assert.Contains("\"That name is not valid.  |  | (E:E03/", run.Output);
                Assert.Contains("SetPlayerInfo: Error = E03", run.Log);
                Assert.Contains("SetPlayerInfo: OK.", run.Log);
                Assert.DoesNotContain("InvalidCastException", run.Log); // the menu archer (Bo & Kikki) takes the colour
                // A fresh run on the same data loads and shows the typed name, and the saved login
                // holds colour index 2.
                var again = GameRun.Run(server, data, Menu + "click ButtonLevelUp\nwait 2\nshow");
                Assert.Contains("Player data loaded: Robin Hood (", again.Log);
                Assert.Contains("\"Robin Hood\"", again.Output);
                Assert.Equal(2, SavedLogin(data).info.gameColor);
                // At the tutorial's Menu5, before a stage is picked, the profile's OK returns to the menu.
                var menu5 = GameRun.Run(server, GameRun.PlayerWithStages(server, 5, false), "wait 20\nclick m_screenStartPlayer/ButtonLevelUp\nwait 2\nclick ButtonOkPressed\nwait 3\nshow");
                // Uses a player at tutorial step Menu5; after ButtonOkPressed, no "Loading..."
                // label may appear in the output.
                Assert.Contains("ManagerTutorial: step 8 (Menu5)", menu5.Log);
                Assert.DoesNotContain("\"Loading...\"", menu5.Output.Substring(menu5.Output.IndexOf("ButtonOkPressed")));
            }
        }

        [Fact]
        public void GooglePlaySignsOutAndInAndItsCloudSaveRestoresThePlayerOnAnotherDevice()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                // The Google Play button toggles sign-in. shows[1] is from before any click,
                // shows[2] is after signing out, and shows[3] is after signing in again, which
                // saves a cloud snapshot.
                var run = GameRun.Run(server, data, Settings + "show\nclick ButtonGooglePlayClick\nwait 1\nshow\nclick ButtonGooglePlayClick\nwait 2\nshow");
                string[] shows = run.Output.Split("[UI Root]\n");
                Assert.Contains("\"Connect\"\n  <m_button>\n  <m_button>\n  <m_button>\n  <m_button>\n  \"Disconnect\"", shows[1]);
                Assert.Contains("\"Connect\"\n  <m_button>\n  <m_button>\n  <m_button>\n  <m_button>\n  \"Connect\"", shows[2]);
                Assert.Contains("\"Connect\"\n  <m_button>\n  <m_button>\n  <m_button>\n  <m_button>\n  \"Disconnect\"", shows[3]);
                Assert.Contains("GPS_saveSnapshotSucceededEvent", run.Log);
                // A fresh device folder, given the first folder's GooglePlayGames folder as its
                // cloud, loads that snapshot and shows the same player id.
                string device = GameRun.NewDataFolder(), cloud = Path.Combine(data, "GooglePlayGames"), third = GameRun.NewDataFolder();
                var other = GameRun.Run(server, device, Settings + "show", cloud: cloud);
                Assert.Contains("GPS_loadSnapshotSucceededEvent", other.Log);
                Assert.Equal(PlayerId(run.Output), PlayerId(other.Output));
                // The third folder first runs once with Google Play signed out. It then signs in
                // with the cloud and takes over the first player's data, as the matching "Player
                // data loaded" line and player id show.
                GameRun.Run(server, third, Settings + "click ButtonGooglePlayClick");
                var own = GameRun.Run(server, third, Settings + "click ButtonGooglePlayClick\nwait 2\nshow", cloud: cloud);
                Assert.Contains(System.Text.RegularExpressions.Regex.Match(run.Log, "Player data loaded: .+").Value, own.Log);
                Assert.Equal(PlayerId(run.Output), PlayerId(own.Output));
            }
        }

        [Fact]
        public void FacebookLogsInAndOutFromTheProfile()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                // Opens the profile, presses Facebook, cancels the profile and shows settings. Run
                // twice, the first pass logs in and the second logs out.
                string profileFacebook = "click ButtonLevelUp\nwait 2\nclick ButtonFacebookPressed\nwait 3\nclick ButtonCancelPressed\nwait 1\nclick ButtonSettings\nwait 1\nshow\n";
                var run = GameRun.Run(server, data, Menu + profileFacebook + "click m_windowSettings/ButtonCloseClick\nwait 1\n" + profileFacebook);
                // The login reaches the Connected state and loads two friends.
                Assert.Contains("Facebook EnterState: Connected", run.Log);
                Assert.Contains("ManagerFacebook.Init: On friends info, 2 friend(s)", run.Log);
                string[] shows = run.Output.Split("[UI Root]\n");
                Assert.Contains("\"English\"\n  <m_button>\n  \"Disconnect\"", shows[1]);
                Assert.Contains("\"English\"\n  <m_button>\n  \"Connect\"", shows[2]);
                // The signed-out state is kept across a restart.
                var again = GameRun.Run(server, data, Settings + "show");
                Assert.Contains("\"English\"\n  <m_button>\n  \"Connect\"", again.Output);
            }
        }

        [Fact]
        public void WonStagesGiveTheXPOfALevelUpThatThePortraitShows()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                var run = GameRun.Run(server, data, Menu + "show");
                // A new player's portrait shows 0 XP at level 1.
                Assert.Contains("<m_uiPlayerPortrait>\n    \"0\"\n    \"1\"", run.Output);
                PlayerLogin login = SavedLogin(data);
                // A won L001 with three stars, as a finished match reports it.
                const string won = "{\"stage\":\"L001\",\"isWinner\":true,\"earnedStars\":3,\"starColors\":[0,1,2]}";
                // Request ids 1 and 2 are echoed in the replies. Two equal wins take the portrait
                // from 0 to 160 XP, so each adds 80.
                Assert.StartsWith("1|OK|", server.Send("1|MEND|" + login.id + "|" + login.passcode + "||" + won));
                Assert.StartsWith("2|OK|", server.Send("2|MEND|" + login.id + "|" + login.passcode + "||" + won));
                var again = GameRun.Run(server, data, Menu + "show");
                Assert.Contains("<m_uiPlayerPortrait>\n    \"160\"\n    \"1\"", again.Output);
                // 160 XP is enough for exactly one level-up.
                Assert.Equal(1, new PlayerInfo { xp = 160 }.LevelUpsAvail());
            }
        }

        [Fact]
        public void TheRankedCoatShowsThePlayersPlaceOnceRankedIsUnlocked()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string data = GameRun.NewDataFolder();
                // Names the player first, so the ranked row has a name to show.
                GameRun.Run(server, data, Menu + "click ButtonLevelUp\nwait 2\ntype m_playerName Robin\nclick ButtonOkPressed\nwait 2");
                PlayerLogin login = SavedLogin(data);
                // The doubled braces come out of string.Format as literal braces, and {0:D2} turns
                // stage 1 into "L001" and stage 14 into "L014".
                const string won = "{{\"stage\":\"L0{0:D2}\",\"isWinner\":true,\"earnedStars\":3,\"starColors\":[0,1,2]}}";
                // stages L001-L014 won, reported as the game reports a finished match (MEND): Ranked unlocks with L014
                for (int n = 1, rid = 1; n <= 14; n++)
                    for (int win = 0; win < 3; win++, rid++)
                        server.Send(rid + "|MEND|" + login.id + "|" + login.passcode + "||" + string.Format(won, n));
                // a player of more XP whose Facebook id is a friend's of the stand-in account the profile signs in with
                PlayerLogin ada = JsonUtility.FromJson<PlayerLogin>(server.Send("90|NEWACCOUNT|1.5|" + new string('a', 32)).Substring(6));
                // Gives the second account a name and a Facebook id.
                server.Send("91|SETINFO|" + ada.id + "|" + ada.passcode + "|{\"gameName\":\"Ada\",\"fbId\":\"100000000000003\"}");
                // Request ids 100 to 149 stay clear of the ids 1 to 42 that the first loop used
                // (14 stages × 3 wins).
                for (int rid = 100; rid < 150; rid++) server.Send(rid + "|MEND|" + ada.id + "|" + ada.passcode + "||" + string.Format(won, 1));
                // The first show is the menu with the ranked coat. Signing in to Facebook through
                // the profile then reloads the rankings before the second show.
                var run = GameRun.Run(server, data, Menu + "show\nclick ButtonLevelUp\nwait 2\nclick ButtonFacebookPressed\nwait 3\nclick ButtonCancelPressed\nwait 3\nshow");
                // the ranked coat's row of the player: place, name, level, places moved since the last time
                Assert.Contains("<m_button>\n  \"1\"\n  \"Robin\"\n  \"1\"\n  \"1\"\n", run.Output);
                // Index 2 is the second show, taken after the Facebook sign-in.
                Assert.Contains("\"2\"\n  \"Sam Archer\"", run.Output.Split("[UI Root]\n")[2]); // the rankings reloaded in the menu
            }
        }

        [Fact]
        public void LevelUpPointsGoToTheColoursWithinTheLimitsAndConfirmWaitsUntilAllAreSpent()
        {
            lock (typeof(PlayerProfile))
            {
                // A fresh GameData with 160 XP, energy limits of 5 to 10, and 3 points per
                // level-up.
                PlayerProfile.gameData = new GameData();
                PlayerProfile.gameData.info.xp = 160;
                PlayerProfile.gameData.info.energy = new[] { 9, 5, 5 };
                PlayerProfile.gameData.gameVars.gameMinEnergy = 5;
                PlayerProfile.gameData.gameVars.gameMaxEnergy = 10;
                PlayerProfile.gameData.gameVars.gameExtraEnergyPerLevel = 3;
                new GameObject("ManagerTutorial").AddComponent<ManagerTutorial>();
                // Each field the screen uses is given a bare component, so its methods run without
                // a scene.
                ScreenLevelUp screen = new GameObject("ScreenLevelUp").AddComponent<ScreenLevelUp>();
                screen.m_ringAnimation = screen.gameObject.AddComponent<Animation>();
                // One label serves as the level, message, counter and confirm label, so reading
                // its text gives whatever was written to any of them last.
                screen.m_level = screen.m_message = screen.m_maxLevelCounter = screen.m_confirmButtonLabel = screen.gameObject.AddComponent<UILabel>();
                screen.m_barContainer = new GameObject("Bars").transform;
                screen.m_confirmButton = new GameObject("Confirm").AddComponent<UIButton>();
                screen.m_bars = new UIIngameHUDBar[3];
                screen.m_plusButtons = new UIButton[3];
                screen.m_minusButtons = new UIButton[3];
                for (int i = 0; i < 3; i++)
                {
                    screen.m_bars[i] = new GameObject("Bar").AddComponent<UIIngameHUDBar>();
                    screen.m_plusButtons[i] = new GameObject("Plus").AddComponent<UIButton>();
                    screen.m_minusButtons[i] = new GameObject("Minus").AddComponent<UIButton>();
                }
                // 160 XP is one level-up, so there are 3 points to spend, and the confirm button
                // starts hidden.
                screen.SetupLevelUp();
                Assert.Equal("Confirm", screen.m_confirmButtonLabel.text);
                Assert.False(screen.m_confirmButton.gameObject.activeSelf);
                // Yellow (index 0) goes from 9 to 10, and the second plus stops at the cap of 10.
                // Red (index 2) goes from 5 to 6, and blue's two minuses leave it at the minimum
                // of 5. That gives {10,5,6} with 1 point left.
                screen.ButtonPressedPlusYellow();
                screen.ButtonPressedPlusYellow();
                screen.ButtonPressedPlusRed();
                screen.ButtonPressedMinusBlue();
                screen.ButtonPressedMinusBlue();
                Assert.Equal(new[] { 10, 5, 6 }, PlayerProfile.gameData.info.energy);
                // Confirming with a point still unspent leaves the energy as it is.
                screen.ButtonPressedConfirm();
                Assert.Equal(new[] { 10, 5, 6 }, PlayerProfile.gameData.info.energy);
                // The last point takes blue from 5 to 6.
                screen.ButtonPressedPlusBlue();
                Assert.Equal(new[] { 10, 6, 6 }, PlayerProfile.gameData.info.energy);
                Assert.Throws<System.NullReferenceException>(() => screen.ButtonPressedConfirm()); // all spent: it goes to the server (none here)
            }
        }

        /// <summary>
        /// On a server that asks from the first level on (gameVars.askForReviewLevel 0), the full menu asks a player past
        /// the tutorial for a review once the first-purchase offer is closed; "later" closes it and is kept: a restart
        /// the same day does not ask again.
        /// </summary>
        [Fact]
        public void TheMenuAsksForAReviewFromTheServersLevelAndRemindsLater()
        {
            // The server is started with askForReviewLevel set to "0".
            using (ServerProcess server = ServerProcess.WithVars("{\"askForReviewLevel\":\"0\"}"))
            {
                string data = GameRun.NewDataFolder();
                // The first run is still in the tutorial and must not show the review window.
                var tutorial = GameRun.Run(server, data, Menu + "show");
                // Marks the saved player as past the tutorial, so the next run gets the full menu.
                GameRun.PastTutorial(data);
                var run = GameRun.Run(server, data, Menu + "click ButtonOk\nwait 1\nshow\nclick ButtonLater\nwait 1\nshow");
                var again = GameRun.Run(server, data, Menu + "click ButtonOk\nwait 1\nshow");
                Assert.DoesNotContain("<ButtonLater>", tutorial.Output);
                string[] shows = run.Output.Split("[UI Root]\n");
                // shows[1] holds the three review buttons; shows[2], taken after Later, holds
                // none.
                Assert.Contains("<ButtonYes>\n  <ButtonLater>\n  <ButtonNo>", shows[1]);
                Assert.Contains("clicked UI Root/ManagerUIMain/m_windowAskForReview/ButtonLater", run.Output);
                Assert.DoesNotContain("<ButtonLater>", shows[2]);
                Assert.DoesNotContain("<ButtonLater>", again.Output);
            }
        }

        /// <summary>The player's login as the game keeps it in its save (PlayerProfile reads it).</summary>
        static PlayerLogin SavedLogin(string data)
        {
            lock (typeof(PlayerProfile))
            {
                // Points the persistent data path at the given folder so the save is read from
                // there. The lock keeps another test from changing that path or PlayerProfile in
                // the meantime.
                UnityEngine.Application.SetPersistentDataPath(data);
                // "PL" is the key the login is stored under.
                return PlayerProfile.LoadFromPlayerPrefs<PlayerLogin>("PL", true);
            }
        }

        static string PlayerId(string output)
        {
            // Cuts from the last PID label up to the next space, which keeps the id and drops the
            // version text after it.
            int at = output.LastIndexOf("\"PID:");
            return output.Substring(at, output.IndexOf(' ', at) - at);
        }
    }
}
