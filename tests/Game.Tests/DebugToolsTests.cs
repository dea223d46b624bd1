/*
 * Tests for the debug build's screens and the editor's tools. Most tests run the game as its own
 * process through GameRun.Run, with a console script and --debug or --editor DIR, then search the
 * printed UI tree (Output) and the log. The rest build components in-process and call the tools
 * directly. The PNG tests share Frame, which writes frames, and Load, which reads them back. The
 * in-process calls touch static state, which is why the assembly runs its tests one at a time.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The developer's jobs: the debug screens of a development build (--debug), played at the console, and
    /// the editor's tools (--editor DIR) run by the console's `menu` as the inspector runs them.</summary>
    public class DebugToolsTests
    {
        /// <summary>
        /// The script waits before its first click so that the start has reached the main menu.
        /// </summary>
        const string Menu = "wait 15\n";

        [Fact]
        public void ADebugBuildShowsTheTemporaryMenuButtons()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "show\nclick m_screenStartTemp/ButtonVase1\nclick m_screenStartTemp/ButtonSettings\nwait 1\nshow", "--debug");
                Assert.Contains("  <ButtonCup>\n  <ButtonCardTypeFire>\n  <ButtonCardTypeIce>\n  <ButtonCardTypeMagic>\n  <ButtonBuyCards>\n  <ButtonOpenPacks>\n", run.Output);
                Assert.Contains("ButtonVase1();", run.Log);
                // The output before the Settings click must not show any "PID:" label, but the
                // whole output must, so the label appears only once Settings is opened. If the
                // click line is missing, IndexOf gives -1 and Substring throws, which fails the
                // test.
                Assert.DoesNotContain("\"PID:", run.Output.Substring(0, run.Output.IndexOf("clicked UI Root/ManagerUIMain/m_screenStartTemp/ButtonSettings")));
                Assert.Contains("\"PID:", run.Output);
            }
        }

        [Fact]
        public void TheLevelSelectorListsEveryLevelOfEveryWorld()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "click m_screenStartTemp/ButtonCup\nwait 1\nshow\nclick W02_L03\nclick ButtonWindowDialog_Start\nwait 1\nshow\nclick ButtonWindowDialog_OfflineSPConfirm\nwait 9", "--debug");
                Assert.Contains("[UI Root/ManagerUIMain/m_windowDialogLevelSelect/Panel]\n  <ButtonWindowDialog_Start>\n  <ButtonWindowDialog_Cancel>\n  \"W: 01 - L: 01\"\n  <W01_L01>\n", run.Output);
                // The last world and its level count come from the game's own MapLoader, so the
                // expected last label follows the level data. For example, 3 worlds whose last has
                // 10 levels give "W: 03 - L: 10".
                MapLoader.LoadLevels(false);
                int worlds = MapLoader.GetNumWorlds(), levels = MapLoader.GetNumLevels(worlds - 1);
                Assert.Contains("\"W: " + worlds.ToString("00") + " - L: " + levels.ToString("00") + "\"", run.Output);
                Assert.Contains("W02_L03 (UILabel)(TempLevelSelector) was pressed.", run.Log);
                Assert.Contains("[UI Root/ManagerUIMain/m_windowDialogOnline/Panel]\n  <ButtonWindowDialog_OnlineConfirm>\n  <ButtonWindowDialog_OfflineSPConfirm>\n  <ButtonWindowDialog_OfflineMPConfirm>", run.Output);
                Assert.Contains("MapLoader: built W2 L3 ", run.Log);
            }
        }

        [Fact]
        public void TheDebugPackWindowShowsThePackCountsAndAsksTheServerToOpen()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "click m_screenStartTemp/ButtonOpenPacks\nwait 1\nshow\nclick ButtonOpenS\nwait 3", "--debug");
                Assert.Contains("  <ButtonOpenS>\n    \"Open Small Packs ( x0 )\"\n  <ButtonOpenM>\n    \"Open Medium Packs ( x0 )\"\n  <ButtonOpenL>\n    \"Open Large Packs ( x0 )\"\n  <ButtonOpenXL>\n    \"Open Extra Large Packs ( x0 )\"", run.Output);
                // A new player owns no packs, so every count reads x0. The test expects the server
                // to refuse the small-pack open and the game to log its E06 code.
                Assert.Contains("Server OPENPACK failed: E06 (pack 0)", run.Log);
            }
        }

        [Fact]
        public void TestUIsDialogLeadsBackToTheMainMenu()
        {
            using (ServerProcess server = new ServerProcess())
            {
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "click ButtonWindowBackground\nwait 1\nshow\nclick ButtonWindowEsc\nwait 1\nshow", "--debug");
                // Output before the Esc click must show TestUI's dialog panel. After it, no
                // "m_windowDialog/Panel]" header may appear, and the background button must be
                // listed again.
                int esc = run.Output.IndexOf("clicked UI Root/TestUI/m_windowDialog/Panel/ButtonWindowEsc");
                Assert.Contains("[UI Root/TestUI/m_windowDialog/Panel]\n  <ButtonWindowEsc>", run.Output.Substring(0, esc));
                Assert.DoesNotContain("m_windowDialog/Panel]", run.Output.Substring(esc + 10));
                Assert.Contains("<ButtonWindowBackground>", run.Output.Substring(esc));
            }
        }

        [Fact]
        public void TheEditorsFileToolsFuseCaptureAndRenumberFramesInTheProjectFolder()
        {
            // Each source folder gets three frames. source00 is opaque blue and source01 is
            // half-transparent red, with green 0.2·k in both. The asserts below expect source01
            // laid over source00 at its 0.5 alpha: r = 0.5·1 + 0.5·0 = 0.5, b = 0.5, g = 0.2·k, a
            // = 1.
            string project = GameRun.NewDataFolder(), shots = Path.Combine(project, "screenshots");
            for (int k = 3; k >= 1; k--)
            {
                Frame(Path.Combine(shots, "source00"), k, new Color(0f, 0.2f * k, 1f, 1f));
                Frame(Path.Combine(shots, "source01"), k, new Color(1f, 0.2f * k, 0f, 0.5f));
            }
            using (ServerProcess server = new ServerProcess())
            {
                // No Menu prefix is used here. The absence of ButtonCup shows that --editor starts
                // the tools rather than the debug menu. The menu commands run in order: fuse,
                // renumber, capture.
                var run = GameRun.Run(server, GameRun.NewDataFolder(), "wait 10\nshow\nmenu EditorTools Fuse Maps\nmenu EditorTools Shift Folder\nmenu EditorTools Capture!\nenable EditorTools RenderViewport\nwait 8", "--editor \"" + project + "\"");
                Assert.DoesNotContain("<ButtonCup>", run.Output);
                Assert.Contains("ran FuseMaps.Fuse on EditorTools\nran ShiftFramesFromFolder.ShiftFolder on EditorTools\nran RenderViewport.Capture on EditorTools", run.Output);
            }
            // Directory.GetFiles looks only at the top folder. The ordinal sort makes the
            // comparison independent of directory order and culture.
            string[] names = System.Array.ConvertAll(Directory.GetFiles(shots, "*.png"), f => Path.GetFileName(f));
            System.Array.Sort(names, System.StringComparer.Ordinal);
            Assert.Equal(new[] { "_screenshot_0001.png", "_screenshot_0002.png", "_screenshot_0003.png" }, names);
            for (int k = 1; k <= 3; k++)
            {
                Color c = Load(Path.Combine(shots, "_screenshot_000" + k + ".png")).GetPixels()[0];
                Assert.Equal(0.5f, c.r, 0.01f);
                Assert.Equal(0.2f * k, c.g, 0.01f);
                Assert.Equal(0.5f, c.b, 0.01f);
                Assert.Equal(1f, c.a, 0.01f);
            }
            // The capture lands in source00 as screenshot0000.png beside the frame000k files. It
            // is 1024 pixels wide with a transparent first pixel, and screenshot0002.png must also
            // exist.
            Texture2D capture = Load(Path.Combine(shots, "source00", "screenshot0000.png"));
            Assert.Equal(1024, capture.width);
            Assert.Equal(0f, capture.GetPixels()[0].a);
            Assert.True(File.Exists(Path.Combine(shots, "source00", "screenshot0002.png")));
        }

        [Fact]
        public void TheEditorsLabelToolsCollectAndSetTheScreensLabels()
        {
            using (ServerProcess server = new ServerProcess())
            {
                // The project folder is new and empty. The test expects the Capture! that ends the
                // script to report a missing path after the two UIAppleFixer commands.
                var run = GameRun.Run(server, GameRun.NewDataFolder(), Menu + "menu ManagerUIMain Collect Labels\nmenu ManagerUIMain Set: Symbol Style\nmenu ManagerUIMain Collect Objects\nmenu ManagerUIMain Collect by Sizes\nmenu \"UI Root\" Set iPhone X config\nmenu \"UI Root\" Reset config\nmenu EditorTools Capture!", "--editor \"" + GameRun.NewDataFolder() + "\"");
                Assert.Contains("ran CollectLabels.CollectSprites on UI Root/ManagerUIMain\nran CollectLabels.SetSymbolStyle on UI Root/ManagerUIMain\nran CollectObjectsByType.CollectObjects on UI Root/ManagerUIMain\nran LabelFixer.CollectBySizes on UI Root/ManagerUIMain", run.Output);
                Assert.Contains("CollectLabels: \nm_labelTokens\n", run.Log);
                // [1-9][0-9]+ requires a count of 10 or more, so an empty scene would fail.
                Assert.Matches("CollectLabels::SetSymbolStyle: [1-9][0-9]+ labels set;", run.Log);
                Assert.Matches("CollectObjectsByType:: [1-9][0-9]+\n", run.Log);
                Assert.Contains("    m_labelTokens\t: allow\tTrue,\tactive\tTrue,\t;", run.Log);
                Assert.Contains("ran UIAppleFixer.Config_iPhoneX on UI Root\nran UIAppleFixer.Config_Reset on UI Root\nerror: Could not find a part of the path", run.Output);
            }
        }

        [Fact]
        public void LabelFixerGroupsTheCollectedLabelsBySizeInTheChosenOrder()
        {
            // Built in-process, with no game running. The sizes 16, 32, 24, 32, 16, 32 give groups
            // 32 (3), 16 (2) and 24 (1).
            GameObject root = new GameObject("Labels");
            CollectObjectsByType collector = root.AddComponent<CollectObjectsByType>();
            collector.m_list = new List<Object>();
            foreach (int size in new[] { 16, 32, 24, 32, 16, 32 })
            {
                UILabel label = new GameObject("Label").AddComponent<UILabel>();
                label.fontSize = size;
                collector.m_list.Add(label);
            }
            LabelFixer fixer = root.AddComponent<LabelFixer>();
            fixer.m_collector = collector;
            fixer.CollectBySizes();
            // In the default sort mode the groups come most-labels first. Names pad the size to
            // three digits and use "label" for a single one.
            Assert.Equal(new[] { "032 (3 labels)", "016 (2 labels)", "024 (1 label)" }, fixer.m_bySizes.ConvertAll(s => s.name));
            // SizeLesser orders the same groups by size ascending: 016, 024, 032.
            fixer.m_sortMode = LabelFixer.SortLF.SizeLesser;
            fixer.CollectBySizes();
            Assert.Equal(new[] { "016 (2 labels)", "024 (1 label)", "032 (3 labels)" }, fixer.m_bySizes.ConvertAll(s => s.name));
        }

        [Fact]
        public void ShiftingFramesAlreadyNamedByTheSchemeMovesEachOnByTheShift()
        {
            string shots = GameRun.NewDataFolder();
            for (int k = 1; k <= 3; k++)
                File.WriteAllText(Path.Combine(shots, "_screenshot_000" + k + ".png"), "frame " + k);
            ShiftFramesFromFolder shift = new GameObject("EditorTools").AddComponent<ShiftFramesFromFolder>();
            shift.path = shots;
            shift.shift = 1;
            // ShiftFolder is not public, so it is reached through reflection.
            typeof(ShiftFramesFromFolder).GetMethod("ShiftFolder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(shift, null);
            for (int k = 1; k <= 3; k++)
                Assert.Equal("frame " + k, File.ReadAllText(Path.Combine(shots, "_screenshot_000" + (k % 3 + 1) + ".png")));
            // The count stays at 3, so renumbering neither drops nor duplicates a file.
            Assert.Equal(3, Directory.GetFiles(shots).Length);
        }

        /// <summary>Writes frame k of a folder of frames: a 2×2 PNG of one colour.</summary>
        static void Frame(string folder, int k, Color color)
        {
            Directory.CreateDirectory(folder);
            // The frames are 2×2 of one colour, so pixel 0 is representative of the whole frame.
            // The name frame000k stays four digits only for k from 1 to 9.
            Texture2D t = new Texture2D(2, 2);
            t.SetPixels(new[] { color, color, color, color });
            File.WriteAllBytes(Path.Combine(folder, "frame000" + k + ".png"), t.EncodeToPNG());
        }

        /// <summary>
        /// The texture is created at 1×1 and LoadImage resizes it to the decoded PNG. The assert
        /// fails the test if decoding fails.
        /// </summary>
        static Texture2D Load(string path)
        {
            Texture2D t = new Texture2D(1, 1);
            Assert.True(t.LoadImage(File.ReadAllBytes(path)));
            return t;
        }
    }
}
