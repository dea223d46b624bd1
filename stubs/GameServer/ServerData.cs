// Stand-in for the game's server: the data it keeps, in the shapes and JsonUtility field names of src/ManagerData.*.cs, and its catalogue.
using System;
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>PlayerInfo (ManagerData.PlayerInfo.cs).</summary>
    public class PlayerInfo
    {
        public string token = "", fbId = "", gameName = "";
        public int gameImage, gameColor, xp, level;
        public int[] powers = new int[Catalogue.NumElementals];
        public int[] energy = new int[3];
        public string[] selCardIds = { "0", "0", "0" };
        public int pvpEnabled, pvpV, pvpD, pvpL;
        public string pvpAddr = "", pvpId = "";
        public int pvpStatus = -1;
    }

    /// <summary>PlayerInfoRankings: the player's info with his place and whether he is a friend.</summary>
    public class RankingEntry : PlayerInfo
    {
        public int place;
        public bool isFriend;
    }

    /// <summary>Deck: card counts and uses per element, indexed by Card.</summary>
    public class Deck
    {
        public int[] fire = new int[Catalogue.NumCards], ice = new int[Catalogue.NumCards], magic = new int[Catalogue.NumCards];
        public int[] fireUse = new int[Catalogue.NumCards], iceUse = new int[Catalogue.NumCards], magicUse = new int[Catalogue.NumCards];

        /// <summary>The counts of element 0 (fire), 1 (ice) or 2 (magic).</summary>
        public int[] Counts(int elem) { return elem == 0 ? fire : elem == 1 ? ice : magic; }

        /// <summary>Adds n cards of a power code ("F2"); false for a bad code.</summary>
        public bool Add(string code, int n)
        {
            int elem, card;
            if (!Catalogue.ParseCode(code, out elem, out card)) return false;
            Counts(elem)[card] = Math.Max(0, Counts(elem)[card]) + n;
            return true;
        }
    }

    /// <summary>Packs: count per PackType (S, M, L, XL, None).</summary>
    public class Packs { public int[] packs = new int[Catalogue.NumPackTypes]; }

    /// <summary>Pocket: tokens, seeds per Elemental, keys.</summary>
    public class Pocket
    {
        public int tokens;
        public int[] seeds = new int[Catalogue.NumElementals];
        public int keys;
    }

    /// <summary>Sticker: current (cs) and done (ds) stickers of a collection item.</summary>
    public class Sticker { public string id = ""; public int cs, ds; }

    public class CollectionItem { public string id = ""; public int ts, av; }

    public class CardsCooldown { public int[] fire = { 1, 2, 2, 3, 3 }, ice = { 1, 2, 2, 3, 3 }, magic = { 1, 2, 2, 3, 3 }; }

    /// <summary>GameVars (ManagerData.Vars.cs), with this server's values.</summary>
    public class GameVars
    {
        public string latestGameVersion = "1.5";
        public int newCardsBonus = 3, seedsToPlant = 10, seedsCollectMin = 15, seedsCollectMax = 30, seedsTimeToCollect = 7200, powerExtraSeconds = 5;
        public int maxStickersPerMatch = 2, maxKeysPerMatch = 2, keysToOpenChest = 10, cardsPerChest = 3;
        public int gameMinEnergy = 10, gameMaxEnergy = 30, gameExtraEnergyPerLevel = 2;
        public CardsCooldown cardsCooldown = new CardsCooldown();
        public string askForReviewLevel = "5";
        public int maxHourglassCount = 2, maxFlowersCount = 2, maxStonesCount = 3, maxBubblesCount = 3;
        public float chanceStone = 0.0625f, chanceFlower = 0.05f, chanceSticker = 0.0125f, chanceKey = 0.0125f, aimThreshold = 0.6f;
        public float missComboChance = 0.5f, missColorChance = 0.6f, missAimingChance = 0.5f, missAngleAmount = 5f;
        public float minThresholdEasy = 0.2f, minThresholdHard = 0.4f, maxThresholdEasy = 0.5f, maxThresholdHard = 1f;
        public int boardNumPiecesSmall = 35, boardNumPiecesBig = 70;
        public float powerScaleBoardSmall = 8f, powerScaleBoardBig = 20f, ignorePowersChance = 0.5f, waitActionAckSeconds = 2f;
        public int maxBoardSamples = 10;
    }

    public class PackOffer
    {
        public string id = "";
        public int packs = 1, type;
        public int[] seeds = new int[Catalogue.NumElementals];
        public int keys, tokens, numCards, numStickers;
    }

    public class TokensOffer { public string id = "", price = ""; public int tokens; }

    public class Prices
    {
        public int plantTokensGetNow = 1, chestTokensOpenNow = 20; // the collect-now dialog names 1 token (General_Qt_Token_single)
        public PackOffer[] packOffers = new PackOffer[0];
        public TokensOffer[] tokenOffers = new TokensOffer[0];
    }

    /// <summary>A stage of the progression (ManagerData.Progress.cs Progression).</summary>
    public class Progression
    {
        public string stage = "", group = "", name = "", type = "";
        public List<string> modes = new List<string>();
        public string level = "";
        public List<string> bonuses = new List<string>();
        public List<string> unlocks = new List<string>();
        public int wins;
    }

    public class UnlockedStage { public string stage = ""; public int wins; }
    public class UnlockedItem { public string item = ""; }
    public class Bonus { public string id = ""; public int seeds; }

    /// <summary>What the server keeps of a player; timers as UTC deadlines.</summary>
    public class Player
    {
        public string m_id, m_passcode;
        public PlayerInfo m_info = new PlayerInfo();
        public Deck m_deck = new Deck();
        public Packs m_packs = new Packs();
        public Pocket m_pocket = new Pocket();
        /// <summary>Offer code and its end.</summary>
        public Dictionary<string, DateTime> m_offers = new Dictionary<string, DateTime>();
        /// <summary>Garden slots: Elemental planted (NONE = empty), seeds to harvest, ready time.</summary>
        public int[] m_gardenType = { Catalogue.ElementalNone, Catalogue.ElementalNone };
        public int[] m_gardenCount = new int[2];
        public DateTime[] m_gardenReady = new DateTime[2];
        public List<string> m_chestOptions = new List<string>();
        public DateTime m_chestReady;
        public List<Sticker> m_stickers = new List<Sticker>();
        public int m_repeatedStickers;
        public int m_tutorialStep;
        public List<UnlockedStage> m_stages = new List<UnlockedStage>();
        public List<string> m_items = new List<string>();
        /// <summary>PvP friends by token, with the isFriend flag they were added with.</summary>
        public Dictionary<string, bool> m_friends = new Dictionary<string, bool>();

        /// <summary>The player's record of a stage, or null when it is locked.</summary>
        public UnlockedStage Stage(string id) { return m_stages.Find(s => s.stage == id); }
    }

    /// <summary>The game's constants and this server's stages, collection, offers and prices.</summary>
    public static class Catalogue
    {
        public const int NumElementals = 5, NumCards = 5, NumPackTypes = 5, ElementalNone = 4;
        public const string Letters = "FIM";
        /// <summary>Seconds until the chest can be opened again without tokens.</summary>
        public const int ChestSeconds = 8 * 3600;
        /// <summary>Lifetime of the first-purchase offer of a new player.</summary>
        public const int FirstBuySeconds = 72 * 3600;

        public static readonly GameVars Vars = new GameVars();
        public static readonly Prices Prices = new Prices
        {
            packOffers = new[]
            {
                new PackOffer { id = "S1", type = 0, seeds = new[] { 10, 10, 10, 0, 0 }, numCards = 3, numStickers = 1 },
                new PackOffer { id = "M1", type = 1, tokens = 25, numCards = 6, numStickers = 2 },
                new PackOffer { id = "L1", type = 2, tokens = 45, numCards = 12, numStickers = 4 },
                new PackOffer { id = "XL1", type = 3, tokens = 80, numCards = 24, numStickers = 8 },
                new PackOffer { id = "CHEST", type = 0, keys = 5, numCards = 3, numStickers = 1 },
            },
            tokenOffers = new[]
            {
                new TokensOffer { id = "tokens1", price = "$0.99", tokens = 100 }, new TokensOffer { id = "tokens2", price = "$4.99", tokens = 550 },
                new TokensOffer { id = "tokens3", price = "$9.99", tokens = 1200 }, new TokensOffer { id = "tokens4", price = "$19.99", tokens = 2600 },
                new TokensOffer { id = "tokens5", price = "$49.99", tokens = 7000 },
            },
        };

        /// <summary>Collection items: the boss tags of GetStageBossLocalizeTag (item ids and Collection_Item_ keys), in a fixed order.</summary>
        public static readonly string[] CollectionIds = { "Paws", "Mango", "FirMango", "SnoMango", "GhoMango", "Paco", "Muu", "Baba", "PeoPeo", "DoDo", "Buna", "Pikke", "Nuru" };
        public static readonly Bonus[] Bonuses = { new Bonus { id = "B1", seeds = 5 }, new Bonus { id = "B2", seeds = 10 }, new Bonus { id = "B3", seeds = 15 }, new Bonus { id = "B4", seeds = 20 } };
        public static readonly List<Progression> Stages = BuildStages();
        private static readonly string[] m_names = { "Ash", "Briar", "Cedar", "Dune", "Ember", "Fern", "Gale", "Hazel", "Iris", "Juniper", "Kestrel", "Linden" };

        /// <summary>
        /// L001-L005 training (world 1 levels 1-5, one win each); then a group of three per boss (Paco ... Nuru):
        /// Regular (one win: the game's coat counts none and its unlock screen follows the first win), Qualifiers, Cup,
        /// three wins each, the event challenges L008 and L011 (one win, outside the chain).
        /// The game plays a Regular stage against its boss, and has an AI (ControlPlayerComputer.SetEnemyType)
        /// only for the bosses up to Muu: from Baba's group on, the first stage is a NormalTournament against the
        /// server's opponent. L030 is the PvP stage (unlocked with L005), L031 the Ranked stage (unlocked with L014). Stage n plays
        /// board W((n-1)/10+1) L((n-1)%10+1) of src/Resources/Levels.json (30 levels), L031 W2 L10. Done stages unlock
        /// the next ones and the cards *F1 ... *M4.
        /// </summary>
        private static List<Progression> BuildStages()
        {
            string[] bosses = { "Paco", "Muu", "Baba", "PeoPeo", "DoDo", "Buna", "Pikke", "Nuru" };
            Dictionary<int, string[]> cards = new Dictionary<int, string[]>
            {
                { 3, new[] { "*F1" } }, { 4, new[] { "*I1" } }, { 5, new[] { "*M1" } }, { 8, new[] { "*F2" } }, { 11, new[] { "*I2" } }, { 14, new[] { "*M2" } },
                { 17, new[] { "*F3" } }, { 20, new[] { "*I3" } }, { 23, new[] { "*M3" } }, { 26, new[] { "*F4", "*I4" } }, { 29, new[] { "*M4" } },
            };
            List<Progression> list = new List<Progression>();
            for (int n = 1; n <= 31; ++n)
            {
                Progression p = new Progression { stage = Id(n), name = "Stage_" + Id(n), level = n <= 30 ? "W" + ((n - 1) / 10 + 1) + " L" + ((n - 1) % 10 + 1) : "W2 L10" };
                p.bonuses.Add(n <= 5 ? "B1" : n <= 10 ? "B2" : n <= 20 ? "B3" : "B4");
                if (n <= 5)
                {
                    p.group = "Group_Training"; p.type = "Regular"; p.wins = 1;
                    if (n >= 3) p.modes.Add("Items");
                    p.unlocks.Add(Id(n + 1));
                    if (n == 5) p.unlocks.Add(Id(30));
                }
                else if (n <= 29)
                {
                    int kind = (n - 6) % 3;
                    p.group = "Group_" + bosses[(n - 6) / 3];
                    p.type = n == 8 || n == 11 ? "Event" : kind == 0 ? (n < 12 ? "Regular" : "NormalTournament") : kind == 1 ? "Qualifiers" : "Cup";
                    p.wins = p.type == "Event" || p.type == "Regular" ? 1 : 3;
                    p.modes.AddRange(new[] { "Items", "Stickers" });
                    if (kind >= 1) p.modes.Add("Stones");
                    if (kind == 2) p.modes.Add("Flowers");
                    if (p.type != "Event" && n < 29) p.unlocks.Add(Id(n + 1));
                    if (n == 7 || n == 10) p.unlocks.Add(Id(n + 2));
                    if (n == 14) p.unlocks.Add(Id(31));
                }
                else
                {
                    p.group = n == 30 ? "Group_PvP" : "Group_Ranked"; p.type = n == 30 ? "PvP" : "Ranked"; p.wins = 1000;
                    p.modes.AddRange(new[] { "Items", "Stickers" });
                }
                string[] c;
                if (cards.TryGetValue(n, out c)) p.unlocks.AddRange(c);
                list.Add(p);
            }
            return list;
        }

        public static string Id(int n) { return "L" + n.ToString("D3"); }

        /// <summary>The number of a stage id ("L014" gives 14), 0 if it is not one.</summary>
        public static int Number(string id)
        {
            int n;
            return id != null && id.Length > 1 && int.TryParse(id.Substring(1), out n) ? n : 0;
        }

        public static Progression Stage(string id) { return Stages.Find(s => s.stage == id); }

        /// <summary>The seeds per star of a stage (its first bonus).</summary>
        public static int StageSeeds(Progression stage)
        {
            foreach (string b in stage.bonuses) foreach (Bonus bo in Bonuses) if (bo.id == b) return bo.seeds;
            return 0;
        }

        /// <summary>The collection item of a stage's boss, or -1 (GetStageBossLocalizeTag's grouping).</summary>
        public static int BossItem(string stageId)
        {
            int n = Number(stageId);
            return n >= 1 && n <= 5 ? n - 1 : n >= 6 && n <= 29 ? 5 + (n - 6) / 3 : -1;
        }

        /// <summary>Total stickers of a collection item: 4 for the training bosses, 6 for the others.</summary>
        public static int ItemStickers(int index) { return index < 5 ? 4 : 6; }

        /// <summary>Splits a power code ("M3") into element and card as Deck.ParsePowerCode does.</summary>
        public static bool ParseCode(string code, out int elem, out int card)
        {
            elem = card = 0;
            if (code == null || code.Length != 2) return false;
            elem = Letters.IndexOf(char.ToUpperInvariant(code[0]));
            card = code[1] - '0';
            return elem >= 0 && card >= 0 && card < NumCards;
        }

        public static string Code(int elem, int card) { return Letters[elem] + card.ToString(); }

        public static string RandomName(Random rand) { return m_names[rand.Next(m_names.Length)]; }

        /// <summary>The player level that an XP total reaches (PlayerInfo's curve: 150 XP, x1.044 per level, at most 1000, cap 9999).</summary>
        public static int XPToLevel(int xp)
        {
            double left = xp, next = 150;
            int level = 0;
            while (left > next && level < 9999)
            {
                left -= next;
                next = Math.Min(next * 1.044, 1000);
                level++;
            }
            return level;
        }
    }
}
