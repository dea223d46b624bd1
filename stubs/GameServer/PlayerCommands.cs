// Stand-in for the game's server: accounts and player data (ClientPlayerProfile's requests), computed from each player's data kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace GameServer
{
    public partial class Server
    {
        private const string m_idChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private readonly Dictionary<string, Player> m_players = new Dictionary<string, Player>();
        private readonly Dictionary<string, Player> m_byToken = new Dictionary<string, Player>();
        private readonly Dictionary<string, Player> m_byPvpId = new Dictionary<string, Player>();
        private readonly HashSet<string> m_usedTransactions = new HashSet<string>();

        // ********************
        // ACCOUNT
        // ********************

        /// <summary>NEWACCOUNT|version|deviceId: a new player with the starting data; answers his PlayerLogin.</summary>
        private string NewAccount(Request r)
        {
            GameVars v = Catalogue.Vars;
            Player p = new Player { m_id = UniqueId("P", 10, m_players), m_passcode = RandomText(m_idChars, 20) };
            p.m_info.token = UniqueId("T", 24, m_byToken);
            p.m_info.pvpId = UniqueId("", 6, m_byPvpId, "ABCDEFGHJKLMNPQRSTUVWXYZ23456789");
            p.m_info.gameName = "Archer" + m_rand.Next(1000, 10000);
            p.m_info.energy = new[] { v.gameMinEnergy, v.gameMinEnergy, v.gameMinEnergy };
            p.m_info.selCardIds = new[] { "F0", "I0", "M0" };
            foreach (string code in p.m_info.selCardIds) p.m_deck.Add(code, 5);
            p.m_pocket.tokens = 30;
            p.m_pocket.seeds = new[] { 20, 20, 20, 0, 0 };
            p.m_offers["FIRSTBUY"] = DateTime.UtcNow.AddSeconds(Catalogue.FirstBuySeconds);
            p.m_chestReady = DateTime.UtcNow;
            p.m_chestOptions = ChestOptions(p);
            p.m_stages.Add(new UnlockedStage { stage = Catalogue.Id(1) });
            m_players[p.m_id] = p;
            m_byToken[p.m_info.token] = p;
            m_byPvpId[p.m_info.pvpId] = p;
            return Json(new { id = p.m_id, passcode = p.m_passcode, info = p.m_info });
        }

        /// <summary>SIGNIN|version|id|pass: the whole player data.</summary>
        private string SignIn(Request r)
        {
            Player p = Auth(r.f[1], r.f[2]);
            return Json(new
            {
                info = p.m_info, gameVars = Catalogue.Vars, prices = Catalogue.Prices, deck = p.m_deck, packs = p.m_packs, pocket = p.m_pocket,
                offers = Offers(p), garden = Garden(p), chest = Chest(p), collection = Collection(p), rankings = Rankings(p, new string[0]), progress = Progress(p),
            });
        }

        /// <summary>RANKINGS|id|pass|fbIds: the player, his PvP friends and the players with these Facebook ids.</summary>
        private string GetRankings(Request r)
        {
            Player p = Auth(r.f[0], r.f[1]);
            return Json(new { items = Rankings(p, List(r.f[2])) });
        }

        /// <summary>SETINFO|id|pass|PlayerInfo: takes name (trimmed, 1..20 characters), picture, colour, Facebook id and cards.</summary>
        private string SetInfo(Request r)
        {
            Player p = Auth(r.f[0], r.f[1]);
            PlayerInfo given = FromJson<PlayerInfo>(r.f[2]);
            string name = (given.gameName ?? "").Trim();
            if (name.Length < 1 || name.Length > 20 || name.Any(char.IsControl) || (given.fbId ?? "").Length > 64) throw new ServerError("E03");
            p.m_info.gameName = name;
            p.m_info.gameImage = Math.Max(0, given.gameImage);
            p.m_info.gameColor = Math.Max(0, given.gameColor);
            p.m_info.fbId = given.fbId ?? "";
            int elem, card;
            if (given.selCardIds != null && given.selCardIds.Length == 3 && given.selCardIds.All(c => c == "0" || Catalogue.ParseCode(c, out elem, out card)))
                p.m_info.selCardIds = given.selCardIds;
            return Json(p.m_info);
        }

        /// <summary>LEVELUP|id|pass|e0,e1,e2: one level up when the XP reaches it, with the energy chosen (each within the limits, at most gameExtraEnergyPerLevel more in all).</summary>
        private string LevelUp(Request r)
        {
            Player p = Auth(r.f[0], r.f[1]);
            GameVars v = Catalogue.Vars;
            int[] energy = List(r.f[2]).Select(Int).ToArray();
            if (energy.Length != 3) throw new ServerError("E01");
            if (Catalogue.XPToLevel(p.m_info.xp) <= p.m_info.level || p.m_info.level >= 9999) throw new ServerError("E06");
            if (energy.Any(e => e < v.gameMinEnergy || e > v.gameMaxEnergy) || energy.Sum() > p.m_info.energy.Sum() + v.gameExtraEnergyPerLevel) throw new ServerError("E03");
            p.m_info.level++;
            p.m_info.energy = energy;
            return Json(p.m_info);
        }

        // ********************
        // GARDEN
        // ********************

        /// <summary>PLANT|id|pass|elemental|slot: plants gameVars.seedsToPlant seeds in an empty slot; they grow into seedsCollectMin..Max seeds.</summary>
        private string Plant(Request r)
        {
            Player p = Auth(r.f[0], r.f[1]);
            int elem = Int(r.f[2]), slot = Int(r.f[3]) - 1;
            GameVars v = Catalogue.Vars;
            if (elem < 0 || elem > 2 || slot < 0 || slot > 1 || p.m_gardenCount[slot] > 0) throw new ServerError("E04");
            if (p.m_pocket.seeds[elem] < v.seedsToPlant) throw new ServerError("E10");
            p.m_pocket.seeds[elem] -= v.seedsToPlant;
            p.m_gardenType[slot] = elem;
            p.m_gardenCount[slot] = m_rand.Next(v.seedsCollectMin, v.seedsCollectMax + 1);
            p.m_gardenReady[slot] = DateTime.UtcNow.AddSeconds(v.seedsTimeToCollect);
            return Json(new { pocket = p.m_pocket, garden = Garden(p) });
        }

        /// <summary>COLLECT|id|pass|slot|payWithTokens: harvests a slot, before its time only for prices.plantTokensGetNow tokens.</summary>
        private string Collect(Request r)
        {
            Player p = Auth(r.f[0], r.f[1]);
            int slot = Int(r.f[2]) - 1;
            if (slot < 0 || slot > 1) throw new ServerError("E04");
            if (p.m_gardenCount[slot] <= 0) throw new ServerError("E06");
            if (SecondsLeft(p.m_gardenReady[slot]) > 0)
            {
                if (r.f[3] != "1") throw new ServerError("E05");
                if (p.m_pocket.tokens < Catalogue.Prices.plantTokensGetNow) throw new ServerError("E10");
                p.m_pocket.tokens -= Catalogue.Prices.plantTokensGetNow;
            }
            int count = p.m_gardenCount[slot], type = p.m_gardenType[slot];
            p.m_pocket.seeds[type] += count;
            p.m_gardenCount[slot] = 0;
            p.m_gardenType[slot] = Catalogue.ElementalNone;
            p.m_gardenReady[slot] = DateTime.UtcNow;
            return Json(new { count, type, pocket = p.m_pocket, garden = Garden(p) });
        }

        // ********************
        // COLLECTION
        // ********************

        /// <summary>STICKERS|id|pass|itemIndex|count: count current stickers of the item become done; 10 XP each, 50 more when the item is complete.</summary>
        private string StickersDone(Request r)
        {
            Player p = Auth(r.f[0], r.f[1]);
            int index = Int(r.f[2]), count = Int(r.f[3]);
            if (index < 0 || index >= Catalogue.CollectionIds.Length || !ItemAvailable(p, index)) throw new ServerError("E04");
            Sticker s = p.m_stickers.Find(x => x.id == Catalogue.CollectionIds[index]);
            if (count <= 0 || s == null || s.cs <= 0) throw new ServerError("E06");
            if (count > s.cs || s.ds + count > Catalogue.ItemStickers(index)) throw new ServerError("E03");
            s.cs -= count;
            s.ds += count;
            int xp = count * 10 + (s.ds == Catalogue.ItemStickers(index) ? 50 : 0);
            p.m_info.xp += xp;
            return Json(new { earnedXP = xp, repeatedStickers = p.m_repeatedStickers, itemId = s.id, s.cs, s.ds });
        }

        /// <summary>EXCHANGE|id|pass: a key for each repeated sticker.</summary>
        private string Exchange(Request r)
        {
            Player p = Auth(r.f[0], r.f[1]);
            if (p.m_repeatedStickers <= 0) throw new ServerError("E06");
            int keys = p.m_repeatedStickers;
            p.m_repeatedStickers = 0;
            p.m_pocket.keys += keys;
            return Json(new { keys });
        }

        /// <summary>Adds a sticker of a collection item; a repeat once the item's current and done stickers reach its total.</summary>
        private static void AddSticker(Player p, int index)
        {
            string id = Catalogue.CollectionIds[index];
            Sticker s = p.m_stickers.Find(x => x.id == id);
            if (s == null) p.m_stickers.Add(new Sticker { id = id, cs = 1 });
            else if (s.cs + s.ds < Catalogue.ItemStickers(index)) s.cs++;
            else p.m_repeatedStickers++;
        }

        // ********************
        // PLAYERS AND FRIENDS
        // ********************

        /// <summary>OPPONENTS|id|pass|tokens: the public info of these players (unknown tokens left out).</summary>
        private string Opponents(Request r)
        {
            Auth(r.f[0], r.f[1]);
            List<RankingEntry> items = new List<RankingEntry>();
            foreach (string token in List(r.f[2]).Distinct())
            {
                Player o;
                if (m_byToken.TryGetValue(token, out o)) items.Add(Entry(o, false));
            }
            return Json(new { items });
        }

        /// <summary>ADDFRIEND|version|id|pass|pvpId(Base64)|isFriend: makes the two players PvP friends ("E04": no such id).</summary>
        private string AddFriend(Request r)
        {
            Player p = Auth(r.f[1], r.f[2]);
            string pvpId = Encoding.UTF8.GetString(Convert.FromBase64String(r.f[3])).Trim().ToUpperInvariant();
            Player o;
            if (!m_byPvpId.TryGetValue(pvpId, out o) || o == p) throw new ServerError("E04");
            bool wasFriend;
            p.m_friends[o.m_info.token] = r.f[4] == "1" || (p.m_friends.TryGetValue(o.m_info.token, out wasFriend) && wasFriend);
            if (!o.m_friends.ContainsKey(p.m_info.token)) o.m_friends[p.m_info.token] = false;
            return Json(new { items = new[] { Entry(o, p.m_friends[o.m_info.token]) } });
        }

        /// <summary>A player as a rankings entry, with his PvP status of the moment (place set by the caller).</summary>
        private RankingEntry Entry(Player o, bool isFriend)
        {
            RankingEntry e = FromJson<RankingEntry>(Json(o.m_info));
            e.pvpStatus = PvpStatus(o.m_info.token);
            e.isFriend = isFriend;
            return e;
        }

        /// <summary>The player, his PvP friends and the players with these Facebook ids, by XP, with their places.</summary>
        private List<RankingEntry> Rankings(Player p, IEnumerable<string> fbIds)
        {
            List<RankingEntry> list = new List<RankingEntry> { Entry(p, false) };
            foreach (KeyValuePair<string, bool> f in p.m_friends) list.Add(Entry(m_byToken[f.Key], f.Value));
            HashSet<string> fb = new HashSet<string>(fbIds.Where(x => x.Length > 0));
            foreach (Player o in m_players.Values)
                if (fb.Contains(o.m_info.fbId) && !list.Exists(e => e.token == o.m_info.token)) list.Add(Entry(o, true));
            list = list.OrderByDescending(e => e.xp).ToList();
            for (int i = 0; i < list.Count; ++i) list[i].place = i + 1;
            return list;
        }

        // ********************
        // SHOP, PACKS, CHEST, PURCHASES
        // ********************

        /// <summary>BUYPACK|id|pass|offerId: the offer's packs for its price in tokens, seeds and keys ("E10" when short).</summary>
        private string BuyPack(Request r)
        {
            Player p = Auth(r.f[0], r.f[1]);
            PackOffer offer = Catalogue.Prices.packOffers.FirstOrDefault(o => o.id == r.f[2]);
            if (offer == null) throw new ServerError("E04");
            Pocket m = p.m_pocket;
            if (m.tokens < offer.tokens || m.keys < offer.keys || Enumerable.Range(0, Catalogue.NumElementals).Any(i => m.seeds[i] < offer.seeds[i])) throw new ServerError("E10");
            m.tokens -= offer.tokens;
            m.keys -= offer.keys;
            for (int i = 0; i < Catalogue.NumElementals; ++i) m.seeds[i] -= offer.seeds[i];
            Packs purchased = new Packs();
            purchased.packs[offer.type] = offer.packs;
            p.m_packs.packs[offer.type] += offer.packs;
            return Json(new { purchased, packs = p.m_packs });
        }

        /// <summary>
        /// OPENPACK|id|pass|packType: opens a pack into random cards the player has unlocked and random stickers of the available
        /// items (newStickers: all the pack's stickers by item, repeats included; also answers repeatedStickers).
        /// </summary>
        private string OpenPack(Request r)
        {
            Player p = Auth(r.f[0], r.f[1]);
            int type = Int(r.f[2]);
            PackOffer content = type >= 0 && type < 4 ? Catalogue.Prices.packOffers.FirstOrDefault(o => o.type == type) : null;
            if (content == null) throw new ServerError("E04");
            if (p.m_packs.packs[type] <= 0) throw new ServerError("E06");
            p.m_packs.packs[type]--;
            List<string> codes = UnlockedCards(p);
            Deck newCards = new Deck();
            for (int i = 0; i < content.numCards; ++i)
            {
                string code = codes[m_rand.Next(codes.Count)];
                newCards.Add(code, 1);
                p.m_deck.Add(code, 1);
            }
            List<int> items = Enumerable.Range(0, Catalogue.CollectionIds.Length).Where(i => ItemAvailable(p, i)).ToList();
            List<Sticker> newStickers = new List<Sticker>();
            for (int i = 0; i < content.numStickers && items.Count > 0; ++i)
            {
                int index = items[m_rand.Next(items.Count)];
                AddSticker(p, index); // a repeat counts in repeatedStickers
                Sticker n = newStickers.Find(s => s.id == Catalogue.CollectionIds[index]);
                if (n == null) newStickers.Add(n = new Sticker { id = Catalogue.CollectionIds[index] });
                n.cs++;
            }
            return Json(new { newCards, deck = p.m_deck, packs = p.m_packs, newStickers, stickers = p.m_stickers, repeatedStickers = p.m_repeatedStickers });
        }

        /// <summary>OPENCHEST|id|pass|option|usedTokens: gameVars.keysToOpenChest keys (and tokens when the timer still runs) for cardsPerChest cards of the option.</summary>
        private string OpenChest(Request r)
        {
            Player p = Auth(r.f[0], r.f[1]);
            int option = Int(r.f[2]);
            if (option < 0 || option >= p.m_chestOptions.Count) throw new ServerError("E04");
            if (p.m_pocket.keys < Catalogue.Vars.keysToOpenChest) throw new ServerError("E10");
            if (SecondsLeft(p.m_chestReady) > 0)
            {
                if (r.f[3] != "1") throw new ServerError("E05");
                if (p.m_pocket.tokens < Catalogue.Prices.chestTokensOpenNow) throw new ServerError("E10");
                p.m_pocket.tokens -= Catalogue.Prices.chestTokensOpenNow;
            }
            p.m_pocket.keys -= Catalogue.Vars.keysToOpenChest;
            p.m_deck.Add(p.m_chestOptions[option], Catalogue.Vars.cardsPerChest);
            p.m_chestReady = DateTime.UtcNow.AddSeconds(Catalogue.ChestSeconds);
            p.m_chestOptions = ChestOptions(p);
            return Json(new { pocket = p.m_pocket, deck = p.m_deck, chest = Chest(p) });
        }

        /// <summary>
        /// PURCHASE|id|pass|receipt|transactionId|product (receipt and id in Base64): credits the token offer, doubled while
        /// FIRSTBUY runs (then removed), when the receipt is one the billing stand-in made for this product and not used before.
        /// </summary>
        private string Purchase(Request r)
        {
            Player p = Auth(r.f[0], r.f[1]);
            TokensOffer offer = Catalogue.Prices.tokenOffers.FirstOrDefault(o => o.id == r.f[4]);
            if (offer == null) throw new ServerError("E04");
            string transaction = ValidReceipt(r.f[2], r.f[3], offer.id);
            if (transaction == null) throw new ServerError("E07");
            m_usedTransactions.Add(transaction);
            DateTime until;
            int tokens = offer.tokens * (p.m_offers.TryGetValue("FIRSTBUY", out until) && SecondsLeft(until) > 0 ? 2 : 1);
            p.m_offers.Remove("FIRSTBUY");
            p.m_pocket.tokens += tokens;
            return Json(new { purchased = new Pocket { tokens = tokens }, pocket = p.m_pocket, offers = Offers(p) });
        }

        /// <summary>
        /// The transaction id when the receipt is the store stand-in's (Unity IAP receipt Payload = {"json": Google Play purchase,
        /// "signature"}): orderId = the transaction id, productId = "....product", purchaseState 0, not credited before; else null.
        /// </summary>
        private string ValidReceipt(string receiptB64, string transactionB64, string product)
        {
            try
            {
                string transaction = Encoding.UTF8.GetString(Convert.FromBase64String(transactionB64));
                using (JsonDocument payload = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(receiptB64))))
                using (JsonDocument purchase = JsonDocument.Parse(payload.RootElement.GetProperty("json").GetString()))
                {
                    JsonElement e = purchase.RootElement;
                    bool ok = transaction.StartsWith("GPA.", StringComparison.Ordinal) && e.GetProperty("orderId").GetString() == transaction
                        && e.GetProperty("productId").GetString().EndsWith("." + product, StringComparison.Ordinal)
                        && e.GetProperty("purchaseState").GetInt32() == 0 && !m_usedTransactions.Contains(transaction);
                    return ok ? transaction : null;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is JsonException || ex is KeyNotFoundException || ex is InvalidOperationException || ex is ArgumentException)
            {
                return null;
            }
        }

        // ********************
        // HELPERS
        // ********************

        /// <summary>The player of this login ("E02" unknown id or wrong passcode).</summary>
        private Player Auth(string id, string passcode)
        {
            Player p;
            if (!m_players.TryGetValue(id, out p) || p.m_passcode != passcode) throw new ServerError("E02");
            return p;
        }

        /// <summary>The items of a list field "a,b,c" (empty field: none).</summary>
        private static string[] List(string field)
        {
            return field.Length == 0 ? new string[0] : field.Split(',');
        }

        private string RandomText(string chars, int length)
        {
            char[] c = new char[length];
            for (int i = 0; i < length; ++i) c[i] = chars[m_rand.Next(chars.Length)];
            return new string(c);
        }

        private string UniqueId(string prefix, int length, Dictionary<string, Player> taken, string chars = m_idChars)
        {
            string id;
            do { id = prefix + RandomText(chars, length); } while (taken.ContainsKey(id));
            return id;
        }

        /// <summary>The power codes the player can get from packs and the chest: F0, I0, M0 and the card items unlocked.</summary>
        private static List<string> UnlockedCards(Player p)
        {
            List<string> codes = new List<string> { "F0", "I0", "M0" };
            foreach (string item in p.m_items) if (item.StartsWith("*") && !codes.Contains(item.Substring(1))) codes.Add(item.Substring(1));
            return codes;
        }

        /// <summary>Three different cards among the unlocked ones.</summary>
        private List<string> ChestOptions(Player p)
        {
            return UnlockedCards(p).OrderBy(c => m_rand.Next()).Take(3).ToList();
        }

        /// <summary>An item is available once a stage of its boss is unlocked.</summary>
        private static bool ItemAvailable(Player p, int index)
        {
            return p.m_stages.Exists(s => Catalogue.BossItem(s.stage) == index);
        }

        private static List<object> Offers(Player p)
        {
            return p.m_offers.Where(o => SecondsLeft(o.Value) > 0).Select(o => (object)new { code = o.Key, timer = SecondsLeft(o.Value) }).ToList();
        }

        private static object Garden(Player p)
        {
            return new { readyOn = p.m_gardenReady.Select(SecondsLeft).ToArray(), seedType = p.m_gardenType, seedsCount = p.m_gardenCount };
        }

        private static object Chest(Player p)
        {
            return new { readyOn = SecondsLeft(p.m_chestReady), options = p.m_chestOptions };
        }

        private static object Collection(Player p)
        {
            CollectionItem[] items = Catalogue.CollectionIds.Select((id, i) => new CollectionItem { id = id, ts = Catalogue.ItemStickers(i), av = ItemAvailable(p, i) ? 1 : 0 }).ToArray();
            return new { repeatedStickers = p.m_repeatedStickers, items, stickers = p.m_stickers };
        }

        private static object Progress(Player p)
        {
            return new
            {
                tutorialStep = p.m_tutorialStep, progression = Catalogue.Stages, unlockedStages = p.m_stages,
                unlockedItems = p.m_items.Select(i => new UnlockedItem { item = i }).ToList(), bonuses = Catalogue.Bonuses,
            };
        }
    }
}
