using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UDP client of the game server for the player's account and data (wire format: README, "Game server
/// protocol"). Each call sends one request with the login id and passcode and calls back once: Ok with the
/// answer, or the error callback with the server's code ("E00" = no connection, after the last try timed out).
/// The trailing (retries, extra) arguments are the number of tries and a note logged with a failure.
/// </summary>
public class ClientPlayerProfile : ClientUdpBase
{
    /// <summary>
    /// A player of the rankings as the server sends it (PlayerInfoRankings has no parameterless
    /// constructor, so the JSON is read into this and converted).
    /// </summary>
    [Serializable]
    public class RankingEntry : PlayerInfo
    {
        public int place;
        public bool isFriend;

        /// <summary>The same player as the game's rankings class.</summary>
        public PlayerInfoRankings ToRankings()
        {
            PlayerInfoRankings p = new PlayerInfoRankings(token, fbId, gameName, gameImage, gameColor, xp, level, isFriend, pvpId, pvpV, pvpD, pvpL, place);
            p.powers = powers; p.energy = energy; p.selCardIds = selCardIds;
            p.pvpEnabled = pvpEnabled; p.pvpAddr = pvpAddr; p.pvpStatus = pvpStatus;
            return p;
        }

        /// <summary>Converts a received array (null gives an empty list).</summary>
        public static List<PlayerInfoRankings> ToList(RankingEntry[] entries)
        {
            List<PlayerInfoRankings> list = new List<PlayerInfoRankings>();
            if (entries != null)
                foreach (RankingEntry e in entries) list.Add(e.ToRankings());
            return list;
        }
    }

    /// <summary>The whole player data, answer of SIGNIN.</summary>
    [Serializable]
    public class PlayerData
    {
        public PlayerInfo info;
        public GameVars gameVars;
        public Prices prices;
        public Deck deck;
        public Packs packs;
        public Pocket pocket;
        public List<GameOffer> offers;
        public Garden garden;
        public Chest chest;
        public Collection collection;
        public RankingEntry[] rankings;
        public Progress progress;
    }

    [Serializable] private class PocketGarden { public Pocket pocket; public Garden garden; }
    [Serializable] private class CollectAnswer { public int count; public int type; public Pocket pocket; public Garden garden; }
    [Serializable] private class StickersAnswer { public int earnedXP; public int repeatedStickers; public string itemId; public int cs; public int ds; }
    [Serializable] private class KeysAnswer { public int keys; }
    [Serializable] private class PlayersAnswer { public RankingEntry[] items; }
    [Serializable] private class PacksAnswer { public Packs purchased; public Packs packs; }
    [Serializable] private class OpenPackAnswer { public Deck newCards; public Deck deck; public Packs packs; public Sticker[] newStickers; public Sticker[] stickers; public int repeatedStickers; }
    [Serializable] private class ChestAnswer { public Pocket pocket; public Deck deck; public Chest chest; }
    [Serializable] private class PurchaseAnswer { public Pocket purchased; public Pocket pocket; public List<GameOffer> offers; }

    private ManagerNetwork.UdpRequests m_requests;

    private ManagerNetwork.UdpRequests Requests
    {
        get { return m_requests ?? (m_requests = new ManagerNetwork.UdpRequests(this)); }
    }

    void Update()
    {
        Requests.Update(m_client, Time.unscaledDeltaTime);
    }

    /// <summary>Sends the request and reads the answer's JSON as T; a failure is logged with the command and extra.</summary>
    private void Call<T>(string request, int retries, string extra, Action<T> onOk, Action<string> onError) where T : class
    {
        string command = request.Substring(0, request.IndexOf('|'));
        Action<string> fail = (string code) =>
        {
            Console.LogWarning("Server " + command + " failed: " + code + (string.IsNullOrEmpty(extra) ? string.Empty : " (" + extra + ")"));
            if (onError != null) onError(code);
        };
        Requests.Send(request, retries, (string json) =>
        {
            T answer = ManagerNetwork.FromWireJson<T>(json);
            if (answer == null) { g_Misc.SetLastErrorMsg("E01"); fail("E01"); }
            else if (onOk != null) onOk(answer);
        }, fail);
    }

    private static Action<string> Err(PlayerProfileError onError)
    {
        return onError == null ? null : new Action<string>((string code) => onError(code));
    }

    private static string Login(string id, string passcode)
    {
        return "|" + id + "|" + passcode;
    }

    /// <summary>Creates a new account; Ok gets its login (id, passcode, info).</summary>
    public void CreateAccount(string gameVersion, string deviceId, Action<PlayerLogin> onOk, PlayerProfileError onError, int retries = 3, string extra = null)
    {
        Call("NEWACCOUNT|" + gameVersion + "|" + deviceId, retries, extra, onOk, Err(onError));
    }

    /// <summary>Signs in and loads the whole player data ("E02": unknown login).</summary>
    public void SignIn(string gameVersion, string id, string passcode, Action<PlayerData> onOk, PlayerProfileError onError, int retries = 3, string extra = null)
    {
        Call("SIGNIN|" + gameVersion + Login(id, passcode), retries, extra, onOk, Err(onError));
    }

    /// <summary>Loads the player's rankings: himself, his PvP friends and the players with these Facebook ids.</summary>
    public void GetRankings(string id, string passcode, string[] fbIds, GetOpponentsInfoOk onOk, PlayerProfileError onError, int retries = 3, string extra = null)
    {
        Call("RANKINGS" + Login(id, passcode) + "|" + string.Join(",", fbIds ?? new string[0]), retries, extra,
            (PlayersAnswer a) => { if (onOk != null) onOk(RankingEntry.ToList(a.items)); }, Err(onError));
    }

    /// <summary>Stores name, picture, colour, Facebook id and cards; the server sanitizes the name ("E03": rejected).</summary>
    public void SetPlayerInfo(string id, string passcode, PlayerInfo info, Action onOk, PlayerProfileError onError, int retries = 3, string extra = null)
    {
        Call("SETINFO" + Login(id, passcode) + "|" + ManagerNetwork.ToWireJson(info), retries, extra,
            (PlayerInfo stored) =>
            {
                // The name as the server keeps it is shown from now on.
                if (info != null) info.gameName = stored.gameName;
                if (onOk != null) onOk();
            }, Err(onError));
    }

    /// <summary>Levels the player up with the energy per gem chosen; Ok gets the new info.</summary>
    public void PlayerLevelUp(string id, string passcode, int[] energy, Action<PlayerInfo> onOk, PlayerProfileError onError, int retries = 3, string extra = null)
    {
        Call("LEVELUP" + Login(id, passcode) + "|" + string.Join(",", energy), retries, extra, onOk, Err(onError));
    }

    /// <summary>Plants seeds of that element in the garden slot (1-based); Ok gets the new pocket and garden.</summary>
    public void PlayerPlantSeeds(string id, string passcode, Elemental elem, int slot, Action<Pocket, Garden> onOk, PlayerProfileError onError, int retries = 3, string extra = null)
    {
        Call("PLANT" + Login(id, passcode) + "|" + (int)elem + "|" + slot, retries, extra,
            (PocketGarden a) => { if (a.garden != null) a.garden.RefreshTimers(); if (onOk != null) onOk(a.pocket, a.garden); }, Err(onError));
    }

    /// <summary>Collects the seeds of a garden slot (1-based), paying tokens when not ready yet if asked.</summary>
    public void PlayerCollectSeeds(string id, string passcode, int slot, bool payWithTokens, PlayerCollectSeedsOk onOk, PlayerProfileError onError, int retries = 3, string extra = null)
    {
        Call("COLLECT" + Login(id, passcode) + "|" + slot + "|" + (payWithTokens ? 1 : 0), retries, extra,
            (CollectAnswer a) => { if (a.garden != null) a.garden.RefreshTimers(); if (onOk != null) onOk(a.count, (Elemental)a.type, a.pocket, a.garden); }, Err(onError));
    }

    /// <summary>Moves count stickers of collection item itemIndex to done; Ok gets (earnedXP, repeatedStickers, itemId, cs, ds).</summary>
    public void SetStickersDone(string id, string passcode, int itemIndex, int count, Action<int, int, string, int, int> onOk, Action<string> onError, int retries = 3, string extra = null)
    {
        Call("STICKERS" + Login(id, passcode) + "|" + itemIndex + "|" + count, retries, extra,
            (StickersAnswer a) => { if (onOk != null) onOk(a.earnedXP, a.repeatedStickers, a.itemId, a.cs, a.ds); }, onError);
    }

    /// <summary>Exchanges the repeated stickers; Ok gets the keys earned.</summary>
    public void ExchangeRepeatedStickers(string id, string passcode, Action<int> onOk, Action<string> onError, int retries = 3, string extra = null)
    {
        Call("EXCHANGE" + Login(id, passcode), retries, extra, (KeysAnswer a) => { if (onOk != null) onOk(a.keys); }, onError);
    }

    /// <summary>Gets the public info of these players (unknown tokens are left out).</summary>
    public void GetOpponentsInfo(string id, string passcode, string[] opponentTokens, GetOpponentsInfoOk onOk, PlayerProfileError onError, int retries = 3, string extra = null)
    {
        Call("OPPONENTS" + Login(id, passcode) + "|" + string.Join(",", opponentTokens ?? new string[0]), retries, extra,
            (PlayersAnswer a) => { if (onOk != null) onOk(RankingEntry.ToList(a.items)); }, Err(onError));
    }

    /// <summary>Adds the player with this PvP id to the PvP friends ("E04": no such id); Ok gets him.</summary>
    public void AddPVPFriend(string gameVersion, string id, string passcode, string pvpId, bool isFriend, AddPVPFriendOk onOk, PlayerProfileError onError, int retries = 3, string extra = null)
    {
        Call("ADDFRIEND|" + gameVersion + Login(id, passcode) + "|" + ManagerNetwork.ToBase64(pvpId) + "|" + (isFriend ? 1 : 0), retries, extra,
            (PlayersAnswer a) => { if (onOk != null) onOk(RankingEntry.ToList(a.items)); }, Err(onError));
    }

    /// <summary>Buys a pack offer ("E10": not enough currency); Ok gets the packs bought and the player's packs.</summary>
    public void BuyPackOffer(string id, string passcode, string offerId, Action<Packs, Packs> onOk, PlayerProfileError onError, int retries = 3, string extra = null)
    {
        Call("BUYPACK" + Login(id, passcode) + "|" + offerId, retries, extra,
            (PacksAnswer a) => { if (onOk != null) onOk(a.purchased, a.packs); }, Err(onError));
    }

    /// <summary>Opens a pack of that type; Ok gets (new cards, deck, packs, new stickers, all stickers, repeated stickers).</summary>
    public void OpenPlayerPack(string id, string passcode, string packType, Action<Deck, Deck, Packs, Sticker[], Sticker[], int> onOk, PlayerProfileError onError, int retries = 3, string extra = null)
    {
        Call("OPENPACK" + Login(id, passcode) + "|" + packType, retries, extra,
            (OpenPackAnswer a) => { if (onOk != null) onOk(a.newCards, a.deck, a.packs, a.newStickers, a.stickers, a.repeatedStickers); }, Err(onError));
    }

    /// <summary>Opens the chest taking option index; Ok gets the new pocket, deck and chest.</summary>
    public void OpenChest(string id, string passcode, int index, bool usedTokens, Action<Pocket, Deck, Chest> onOk, PlayerProfileError onError, int retries = 3, string extra = null)
    {
        Call("OPENCHEST" + Login(id, passcode) + "|" + index + "|" + (usedTokens ? 1 : 0), retries, extra,
            (ChestAnswer a) => { if (a.chest != null) a.chest.RefreshTimers(); if (onOk != null) onOk(a.pocket, a.deck, a.chest); }, Err(onError));
    }

    /// <summary>Has a store purchase validated and credited ("E07": rejected); Ok gets (items bought, pocket, offers).</summary>
    public void ValidatePlayerPurchase(string id, string passcode, string receipt, string transactionId, string productName, Action<Pocket, Pocket, List<GameOffer>> onOk, PlayerProfileError onError, int retries = 3, string extra = null)
    {
        Call("PURCHASE" + Login(id, passcode) + "|" + receipt + "|" + transactionId + "|" + productName, retries, extra,
            (PurchaseAnswer a) =>
            {
                List<GameOffer> offers = a.offers ?? new List<GameOffer>();
                foreach (GameOffer o in offers) o.RefreshTimers();
                if (onOk != null) onOk(a.purchased, a.pocket, offers);
            }, Err(onError));
    }
}
