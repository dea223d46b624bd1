/*
 * Holds the whole client-side state of one player as a single serializable object and applies game
 * events to it: timers, offers, rankings, rewards, unlocks, PvP results and pack purchases. Every
 * sub-object and list is created inline, so a fresh instance has no null members. The instance
 * methods change this object. The static Firebase helpers read the global PlayerProfile.gameData
 * instead, so each analytics snapshot describes that shared instance, not the one a method was
 * called on. PackOfferPurchased deducts each currency first and then logs each spend through those
 * helpers.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;

[System.Serializable]
public class GameData
{
    public GameConfig config = new GameConfig();
    public PlayerLogin login = new PlayerLogin();
    public GameVars gameVars = new GameVars();
    public PlayerInfo info = new PlayerInfo();
    public PlayerProgress progress = new PlayerProgress();
    public Team team = new Team();
    public Prices prices = new Prices();

    /// <summary>
    /// Cards resume (object to array in game)
    /// </summary>
    public Deck deck = new Deck();
    /// <summary>
    /// Packs resume (object to array in game)
    /// </summary>
    public Packs packs = new Packs();
    /// <summary>
    /// Player seeds, tokens, keys
    /// </summary>
    public Pocket pocket = new Pocket();

    /// <summary>
    /// Searched in list order by FindOffer. Several offers may share a code, and the first one with
    /// enough time left is the one used.
    /// </summary>
    public List<GameOffer> offers = new List<GameOffer>();
    public Garden garden = new Garden();
    public Chest chest = new Chest();
    public Collection collection = new Collection();

    public List<ManagerFacebook.User> fbFriends = new List<ManagerFacebook.User>();
    /// <summary>
    /// Entries are matched by token. After AddPlayerToRankings runs, the list is sorted by xp,
    /// highest first, and each place equals its 1-based position.
    /// </summary>
    public List<PlayerInfoRankings> rankings = new List<PlayerInfoRankings>();
    /// <summary>
    /// The local player's place as it was just before the latest AddPlayerToRankings reordering. It
    /// stays 0 until that method finds the local player's token.
    /// </summary>
    public int prevPlace = 0;

    /// <summary>
    /// Passes the refresh on to each offer, then the garden, then the chest. Nothing here depends
    /// on the order.
    /// </summary>
    public void RefreshTimers()
    {
        foreach (GameOffer o in offers)
            o.RefreshTimers();
        garden.RefreshTimers();
        chest.RefreshTimers();
    }

    /// <summary>
    /// Returns the first offer whose code matches and whose remaining seconds are at least
    /// minTimeLeft, or null. With the default 0, any offer with a non-negative remainder qualifies.
    /// </summary>
    public GameOffer FindOffer(string code, int minTimeLeft = 0)
    {
        foreach (GameOffer o in offers)
        {
            if ((o.code == code) && (o.GetRemainingSeconds() >= minTimeLeft))
                return o;
        }
        return null;
    }

    /// <summary>
    /// Doubles the pack's token count while any FIRSTBUY offer is found. For example, a 100-token
    /// pack gives 200 during the offer and 100 otherwise.
    /// </summary>
    public int ApplyGameOffersToTokens(TokensOffer tokensOffer)
    {
        int tokens = tokensOffer.tokens;

        // first buy offer active?
        GameOffer firstBuyOffer = FindOffer("FIRSTBUY");
        if (firstBuyOffer != null)
            tokens *= 2;

        return tokens;
    }

    /// <summary>
    /// Linear search by token. Returns null when the token is not listed.
    /// </summary>
    public PlayerInfoRankings GetPlayerFromRankings(string playerToken)
    {
        foreach (PlayerInfoRankings p in rankings)
        {
            if (p.token == playerToken)
                return p;
        }
        return null;
    }

    /// <summary>
    /// Counts entries whose pvpStatus is 1, leaving out the entry whose token is the local player's
    /// own.
    /// </summary>
    public int GetNumOnlinePlayersPvP()
    {
        int total = 0;
        foreach (PlayerInfoRankings p in rankings)
        {
            if ((p.pvpStatus == 1) && (p.token != info.token))
                total++;
        }
        return total;
    }

    /// <summary>
    /// Inserts or replaces one entry, then re-sorts and renumbers the whole list.
    /// </summary>
    public void AddPlayerToRankings(PlayerInfoRankings newPlayer)
    {
        bool playerFound = false;

        // Runs before the replacement and the sort, so prevPlace keeps the local player's old
        // place for comparison with the new one.
        for (int i = 0; i < rankings.Count; i++)
        {
            if (rankings[i].token == info.token)
            {
                prevPlace = rankings[i].place;
                break;
            }
        }

        // An existing entry with the same token is overwritten in place. Otherwise the player is
        // appended below.
        for (int i = 0; i < rankings.Count; i++)
        {
            if (rankings[i].token == newPlayer.token)
            {
                rankings[i] = newPlayer;
                playerFound = true;
                break;
            }
        }
        if (!playerFound)
            rankings.Add(newPlayer);
        // Comparing p2 to p1 gives descending xp, and the loop after it assigns places from 1. For
        // example, xp 500, 900 and 300 become places 1 (900), 2 (500) and 3 (300). List.Sort is
        // not stable, so players with equal xp may come out in either order.
        rankings.Sort((PlayerInfoRankings p1, PlayerInfoRankings p2) => p2.xp.CompareTo(p1.xp));

        // update places too
        for (int i = 0; i < rankings.Count; i++)
            rankings[i].place = i + 1;
    }

    /// <summary>
    /// Seed slots 0, 1 and 2 receive fire, ice and magic. Only xp changes on info; nothing else is
    /// recalculated here.
    /// </summary>
    public void ApplyRewards(Rewards rewards, int earnedXP)
    {
        pocket.seeds[0] += rewards.fire;
        pocket.seeds[1] += rewards.ice;
        pocket.seeds[2] += rewards.magic;
        info.xp += earnedXP;
    }
    /// <summary>
    /// Marks each listed id as unlocked and rewrites the caller's array. Ids starting with '*' are
    /// items and all others are stages. Entries that were already unlocked are removed, so the
    /// caller gets back only new unlocks, plus any empty or unknown ids.
    /// </summary>
    public void ApplyUnlocks(ref string[] unlocks)
    {
        List<string> stages = new List<string>(unlocks);
        // Walks backwards so that RemoveAt only shifts entries already visited.
        for (int j = stages.Count - 1; j >= 0; --j)
        {
            string id = stages[j];
            if (id.Length > 0)
            {
                if (id[0] != '*')
                {
                    UnlockableStage uStg = null;
                    if (progress.m_stages.TryGetValue(id, out uStg))
                    {
                        if (!uStg.m_unlocked)
                        {
                            uStg.m_unlocked = true;
                        }
                        else
                        {
                            // Already unlocked, so the id is dropped from the result.
                            stages.RemoveAt(j);
                        }
                        // Runs whether or not the stage was just unlocked, so any PvP stage in the
                        // list turns PvP on.
                        if (uStg.m_type == StageType.PvP)
                            info.pvpEnabled = 1;
                    }
                    else
                    {
                        // Unknown stage ids are logged and left in the result.
                        Console.LogError("Could not unlock stage named \"" + id + "\"");
                    }
                }
                else
                {
                    UnlockableItem uItem = null;
                    if (progress.m_items.TryGetValue(id, out uItem))
                    {
                        if (!uItem.m_unlocked)
                        {
                            uItem.m_unlocked = true;
                            // The '*' prefix is only for the item dictionary key. The card is
                            // parsed from the rest, and newCardsBonus copies are added to the
                            // deck.
                            id = id.Substring(1);
                            Elemental elemental;
                            Card card;
                            if (Deck.ParsePowerCode(id, out elemental, out card))
                                deck.AddNumCards(elemental, card, gameVars.newCardsBonus);
                            else
                                Console.LogError("Could not unlock card named \"" + id + "\"");
                        }
                        else
                        {
                            // Item already unlocked, so it is removed from the result just like a
                            // stage.
                            stages.RemoveAt(j);
                        }
                    }
                    else
                    {
                        Console.LogError("Could not unlock card named \"" + id + "\"");
                    }
                }
            }
        }
        // Written back through ref, replacing the array the caller passed in.
        unlocks = stages.ToArray();
    }

    /// <summary>
    /// A positive matchResult is a win, 0 is a draw and a negative value is a loss for the local
    /// player. The opponent's row gets the mirrored counter. If opponentToken is not in rankings,
    /// only the local counters change.
    /// </summary>
    public void ApplyPVPResults(string opToken, int matchResult)
    {
        // update my rankings
        if (matchResult > 0)
            info.pvpV++;
        else if (matchResult == 0)
            info.pvpD++;
        else
            info.pvpL++;

        // update op rankings
        foreach (PlayerInfoRankings player in rankings)
        {
            if (player.token == opToken)
            {
                if (matchResult < 0)
                    player.pvpV++;
                else if (matchResult == 0)
                    player.pvpD++;
                else
                    player.pvpL++;
                break;
            }
        }
    }

    /// <summary>
    /// Uses only the first pack offer whose id matches. An unknown id changes nothing.
    /// </summary>
    public void PackOfferPurchased(string packOfferId)
    {
        foreach (PackOffer pack in prices.packOffers)
        {
            if (pack.id == packOfferId)
            {
                int tokens = pack.tokens;
                if (tokens > 0)
                {
                    pocket.tokens -= tokens;
                    FirebaseLogEventSpentTokens(packOfferId, tokens);
                }

                int seeds = 0;
                // The loop runs once per Elemental value and indexes pack.seeds and pocket.seeds
                // by position. For example, pack seeds {5, 0, 2} subtract those amounts and log
                // one seeds spend of 7.
                for (int i = 0; i < System.Enum.GetValues(typeof(Elemental)).Length; ++i)
                {
                    int qty = pack.seeds[i];
                    seeds += qty;
                    pocket.seeds[i] -= qty;
                }

                if (seeds > 0)
                    FirebaseLogEventSpentSeeds(packOfferId, seeds);

                int keys = pack.keys;
                if (keys > 0)
                {
                    pocket.keys -= keys;
                    FirebaseLogEventSpentKeys(packOfferId, keys);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Builds the analytics parameter array. Caller parameters come first, followed by a fixed
    /// snapshot of platform, version, ids, level, xp, currencies and card counts read from
    /// PlayerProfile.gameData.
    /// </summary>
    public static Firebase.Analytics.Parameter[] GetFirebaseParams(params Firebase.Analytics.Parameter[] customParams)
    {
        Firebase.Analytics.Parameter[] paramsData = new Firebase.Analytics.Parameter[]
        {
            // platform
            new Firebase.Analytics.Parameter("plt", g_Globals.m_gamePlatform),

            // version
            new Firebase.Analytics.Parameter("ver", g_Globals.m_gameVersion),

            // user id
            new Firebase.Analytics.Parameter("uid", PlayerProfile.gameData.login.id),

            // facebook id
            new Firebase.Analytics.Parameter("fid", PlayerProfile.gameData.info.fbId),

            // player level
            new Firebase.Analytics.Parameter("pll", PlayerProfile.gameData.info.level),

            // player current xp
            new Firebase.Analytics.Parameter("plx", PlayerProfile.gameData.info.xp),

            // tokens
            new Firebase.Analytics.Parameter("tok", PlayerProfile.gameData.pocket.tokens),

            // fire seeds
            new Firebase.Analytics.Parameter("gef", PlayerProfile.gameData.pocket.seeds[(int)Elemental.Fire]),

            // ice seeds
            new Firebase.Analytics.Parameter("gei", PlayerProfile.gameData.pocket.seeds[(int)Elemental.Ice]),

            // magic seeds
            new Firebase.Analytics.Parameter("gem", PlayerProfile.gameData.pocket.seeds[(int)Elemental.Magic]),

            // keys
            new Firebase.Analytics.Parameter("key", PlayerProfile.gameData.pocket.keys),

            // total fire cards
            new Firebase.Analytics.Parameter("tcf", PlayerProfile.gameData.deck.GetCardsTotalAsString(Elemental.Fire)),

            // total ice cards
            new Firebase.Analytics.Parameter("tci", PlayerProfile.gameData.deck.GetCardsTotalAsString(Elemental.Ice)),

            // total magic cards
            new Firebase.Analytics.Parameter("tcm", PlayerProfile.gameData.deck.GetCardsTotalAsString(Elemental.Magic)),

            // usable fire cards
            new Firebase.Analytics.Parameter("ucf", PlayerProfile.gameData.deck.GetCardsUseAsString(Elemental.Fire)),

            // usable ice cards
            new Firebase.Analytics.Parameter("uci", PlayerProfile.gameData.deck.GetCardsUseAsString(Elemental.Ice)),

            // usable magic cards
            new Firebase.Analytics.Parameter("ucm", PlayerProfile.gameData.deck.GetCardsUseAsString(Elemental.Magic))
        };

        // An explicit null returns only the snapshot. A call with no arguments passes an empty
        // array and takes the combine path, which gives the same content.
        if (customParams != null)
        {
            // For example, 3 custom parameters go to slots 0 to 2 and the snapshot is copied after
            // them.
            Firebase.Analytics.Parameter[] combinedParams = new Firebase.Analytics.Parameter[customParams.Length + paramsData.Length];
            customParams.CopyTo(combinedParams, 0);
            paramsData.CopyTo(combinedParams, customParams.Length);
            return combinedParams;
        }

        return paramsData;
    }

    /// <summary>
    /// Logs the standard Firebase spend-virtual-currency event with the currency name, item id and
    /// amount. Zero or negative amounts log nothing, so callers need no check of their own.
    /// </summary>
    public static void FirebaseLogEventSpentTokens(string itemId, int tokens)
    {
        if (tokens <= 0)
            return;
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, GetFirebaseParams(new Parameter[]{
                new Parameter(FirebaseAnalytics.ParameterCurrency, "tokens"),
                new Parameter(FirebaseAnalytics.ParameterItemId, itemId),
                new Parameter(FirebaseAnalytics.ParameterPrice, tokens)
        }));
    }

    /// <summary>
    /// Same event as the tokens helper, but for seeds. The amount is the total across all
    /// elementals.
    /// </summary>
    public static void FirebaseLogEventSpentSeeds(string itemId, int seeds)
    {
        if (seeds <= 0)
            return;
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, GetFirebaseParams(new Parameter[]{
                new Parameter(FirebaseAnalytics.ParameterCurrency, "seeds"),
                new Parameter(FirebaseAnalytics.ParameterItemId, itemId),
                new Parameter(FirebaseAnalytics.ParameterPrice, seeds)
        }));
    }

    /// <summary>
    /// Same event for keys, also skipped when the amount is not positive.
    /// </summary>
    public static void FirebaseLogEventSpentKeys(string itemId, int keys)
    {
        if (keys <= 0)
            return;
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, GetFirebaseParams(new Parameter[]{
                new Parameter(FirebaseAnalytics.ParameterCurrency, "keys"),
                new Parameter(FirebaseAnalytics.ParameterItemId, itemId),
                new Parameter(FirebaseAnalytics.ParameterPrice, keys)
        }));
    }
}
