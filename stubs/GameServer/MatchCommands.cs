// Stand-in for the game's server: PvP polling (ManagerPVP), the relay of PvP matches and the server's part in stage matches (ClientMatchmaking's requests).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Seconds a player stays available without polling, and a challenge without its challenger naming it.</summary>
        private const double m_pollTimeoutSeconds = 15;
        /// <summary>Seconds a PvP match start waits for the friend's start.</summary>
        private const double m_startTimeoutSeconds = 35;
        private const double m_matchLifeSeconds = 4 * 3600;

        private enum ChallengeState { Pending, Accepted, Refused, Over }

        /// <summary>A challenge from a player (the key of m_challenges) to a target, with its request code.</summary>
        private class Challenge
        {
            public string m_target;
            public int m_code;
            public ChallengeState m_state;
            public DateTime m_seen;
        }

        /// <summary>A player's side of a match: who, from which endpoint, with which cards, how it ended.</summary>
        private class Side
        {
            public Player m_player;
            public string m_endpoint;
            public string[] m_cards;
            public bool m_joined, m_quit, m_ended;
            /// <summary>While the start waits: when it came and the friend it names.</summary>
            public DateTime m_at;
            public string m_target;
        }

        private class MatchEvent { public int seq; public string type = "", code = "", data = ""; [System.Text.Json.Serialization.JsonIgnore] public int m_side; }

        /// <summary>The opponent as the match start describes him (ManagerNetwork's MatchOpponent).</summary>
        private class MatchOpponent
        {
            public string token = "", fbId = "", gameName = "";
            public int gameColor, level;
            public int[] energy = new int[3];
            public string[] selCardIds = { "0", "0", "0" };
            public bool isComputer;
            public float difficulty;
        }

        private class Match
        {
            public string m_id;
            public Progression m_stage;
            /// <summary>Side 1 is the friend in a PvP match, else the computer opponent run by side 0's device.</summary>
            public Side[] m_sides = new Side[2];
            public MatchOpponent m_computer;
            public int m_seed;
            public string m_firstToken;
            public List<MatchEvent> m_events = new List<MatchEvent>();
            public DateTime m_created = DateTime.UtcNow;
            /// <summary>A PvP match counted in both players' wins/draws/losses (at its first MEND).</summary>
            public bool m_counted;

            public bool IsPvp { get { return m_computer == null; } }
            public bool IsOver { get { return m_sides.Any(s => s != null && s.m_quit) || m_sides.All(s => s == null || s.m_ended); } }
        }

        /// <summary>The match report of MEND (ManagerNetwork's MatchReport), plus the stickers (item indices) and keys found, when sent.</summary>
        private class MatchReport
        {
            public string stage = "";
            public bool isWinner, isDraw, playerLeft;
            public int earnedStars;
            public int[] starColors = new int[0];
            public int[] stickers = new int[0];
            public int keys;
        }

        private readonly Dictionary<string, KeyValuePair<int, DateTime>> m_available = new Dictionary<string, KeyValuePair<int, DateTime>>();
        private readonly Dictionary<string, Challenge> m_challenges = new Dictionary<string, Challenge>();
        private readonly Dictionary<string, Side> m_starts = new Dictionary<string, Side>();
        private readonly Dictionary<string, Match> m_matches = new Dictionary<string, Match>();

        // ********************
        // PVP POLLING
        // ********************

        /// <summary>
        /// PVP|token|status|tokens|opponentToken|requestCode|accept: records the player's availability, his challenge (while
        /// he names it) and his answer to a challenge; answers the listed friends' status and the challenge news. The
        /// challenger sees requestingPlayer = the target and challengeResponse 1 once accepted, 0 once refused; the
        /// challenged player sees the challenger and code (challengeResponse stays -1: ManagerPVP's challenged side
        /// would take a 1 as its own challenge being accepted). A challenge ends when its challenger stops naming it or
        /// the challenged player refuses or goes back to plain polling after accepting.
        /// </summary>
        private string Pvp(Request r)
        {
            string token = r.f[0], opponent = r.f[3], code = r.f[4], accept = r.f[5];
            if (!m_byToken.ContainsKey(token)) throw new ServerError("E04");
            DateTime now = DateTime.UtcNow;
            m_available[token] = new KeyValuePair<int, DateTime>(r.f[1] == "1" ? 1 : 0, now);
            foreach (string old in m_challenges.Where(c => (now - c.Value.m_seen).TotalSeconds > m_pollTimeoutSeconds).Select(c => c.Key).ToList())
                m_challenges.Remove(old);

            Challenge own = null;
            if (opponent.Length > 0 && code.Length > 0)
            {
                int requestCode = Int(code);
                if (!m_byToken.ContainsKey(opponent) || opponent == token) throw new ServerError("E04");
                if (!m_challenges.TryGetValue(token, out own) || own.m_target != opponent || own.m_code != requestCode)
                    m_challenges[token] = own = new Challenge { m_target = opponent, m_code = requestCode };
                own.m_seen = now;
            }
            else m_challenges.Remove(token);

            KeyValuePair<string, Challenge> incoming = m_challenges.Where(c => c.Value.m_target == token && c.Value.m_state <= ChallengeState.Accepted)
                .OrderByDescending(c => c.Value.m_state).FirstOrDefault();
            if (incoming.Value != null && opponent.Length == 0)
            {
                Challenge c = incoming.Value;
                if (accept == "1" && c.m_state == ChallengeState.Pending && (code.Length == 0 || Int(code) == c.m_code)) c.m_state = ChallengeState.Accepted;
                else if (accept == "0") c.m_state = c.m_state == ChallengeState.Pending ? ChallengeState.Refused : ChallengeState.Over;
                else if (accept.Length == 0 && code.Length == 0 && c.m_state == ChallengeState.Accepted) c.m_state = ChallengeState.Over;
            }

            string requestingPlayer = "";
            int requestCodeOut = 0, response = -1;
            if (own != null && own.m_state == ChallengeState.Accepted) { requestingPlayer = own.m_target; requestCodeOut = own.m_code; response = 1; }
            else if (own != null && own.m_state == ChallengeState.Refused) response = 0;
            else if (incoming.Value != null && incoming.Value.m_state <= ChallengeState.Accepted) { requestingPlayer = incoming.Key; requestCodeOut = incoming.Value.m_code; }

            string[] listed = List(r.f[2]);
            return Json(new
            {
                available = listed.Where(t => PvpStatus(t) == 1).ToArray(), unavailable = listed.Where(t => PvpStatus(t) == 0).ToArray(),
                requestingPlayer, hasRequestCode = requestingPlayer.Length > 0, requestCode = requestCodeOut, challengeResponse = response,
            });
        }

        /// <summary>1 available, 0 unavailable (polled within 15 s), -1 not polling.</summary>
        private int PvpStatus(string token)
        {
            KeyValuePair<int, DateTime> a;
            return m_available.TryGetValue(token, out a) && (DateTime.UtcNow - a.Value).TotalSeconds <= m_pollTimeoutSeconds ? a.Key : -1;
        }

        // ********************
        // MATCHES
        // ********************

        /// <summary>
        /// MSTART|id|pass|stage|stageType|cards|opponentToken: without an opponent, a match against a computer opponent the
        /// server describes (ready at once); with a friend's token, ready once both have sent their start naming each
        /// other (then both get the same match, seed and first player). One card of each selected card is spent.
        /// </summary>
        private string MatchStart(Request r)
        {
            Player p = Auth(r.f[0], r.f[1]);
            Progression stage = Catalogue.Stage(r.f[2]);
            if (stage == null || (p.Stage(stage.stage) == null && Catalogue.Number(stage.stage) > 5)) throw new ServerError("E04");
            string[] cards = List(r.f[4]).Take(3).ToArray();
            DateTime now = DateTime.UtcNow;
            foreach (string old in m_matches.Where(m => (now - m.Value.m_created).TotalSeconds > m_matchLifeSeconds).Select(m => m.Key).ToList())
                m_matches.Remove(old);
            Side me = new Side { m_player = p, m_endpoint = r.m_sender, m_cards = cards, m_joined = true, m_at = now };
            Match match;
            if (r.f[5].Length == 0)
            {
                match = NewMatch(stage, me, null);
                match.m_computer = ComputerOpponent(p, stage);
                match.m_firstToken = m_rand.Next(2) == 0 ? p.m_info.token : match.m_computer.token;
                return Json(new { ready = true, matchId = match.m_id, seed = match.m_seed, firstToken = match.m_firstToken, opponent = match.m_computer });
            }

            Player friend;
            if (!m_byToken.TryGetValue(r.f[5], out friend) || friend == p) throw new ServerError("E04");
            match = m_matches.Values.FirstOrDefault(m => m.IsPvp && !m.IsOver && m.m_sides[0].m_player == friend && m.m_sides[1].m_player == p && !m.m_sides[1].m_joined
                && (now - m.m_created).TotalSeconds <= m_startTimeoutSeconds);
            Side waiting;
            if (match != null)
            {
                match.m_sides[1].m_joined = true;
                match.m_sides[1].m_endpoint = r.m_sender;
            }
            else if (m_starts.TryGetValue(friend.m_info.token, out waiting) && waiting.m_target == p.m_info.token && (now - waiting.m_at).TotalSeconds <= m_startTimeoutSeconds)
            {
                // The friend waits for this start: he gets the match with his next start (side 1, not joined yet).
                m_starts.Remove(friend.m_info.token);
                match = NewMatch(stage, me, waiting);
                match.m_firstToken = m_rand.Next(2) == 0 ? p.m_info.token : friend.m_info.token;
            }
            else
            {
                me.m_joined = false;
                me.m_target = friend.m_info.token;
                m_starts[p.m_info.token] = me;
                return Json(new { ready = false });
            }
            Side other = match.m_sides[0].m_player == p ? match.m_sides[1] : match.m_sides[0];
            return Json(new { ready = true, matchId = match.m_id, seed = match.m_seed, firstToken = match.m_firstToken, opponent = Describe(other) });
        }

        /// <summary>A new match of the stage with these sides; the selected cards the players hold are spent, one each.</summary>
        private Match NewMatch(Progression stage, Side a, Side b)
        {
            Match m = new Match { m_id = "M" + RandomText(m_idChars, 12), m_stage = stage, m_seed = m_rand.Next(1, int.MaxValue) };
            m.m_sides[0] = a;
            m.m_sides[1] = b;
            foreach (Side s in m.m_sides.Where(s => s != null))
            {
                for (int i = 0; i < s.m_cards.Length; ++i)
                {
                    int elem, card;
                    if (Catalogue.ParseCode(s.m_cards[i], out elem, out card) && s.m_player.m_deck.Counts(elem)[card] > 0) s.m_player.m_deck.Counts(elem)[card]--;
                    else s.m_cards[i] = "0";
                }
            }
            m_matches[m.m_id] = m;
            return m;
        }

        /// <summary>A friend as his opponent sees him at the match start.</summary>
        private static MatchOpponent Describe(Side s)
        {
            PlayerInfo i = s.m_player.m_info;
            string[] cards = { "0", "0", "0" };
            for (int k = 0; k < Math.Min(3, s.m_cards.Length); ++k) cards[k] = s.m_cards[k];
            return new MatchOpponent { token = i.token, fbId = i.fbId, gameName = i.gameName, gameColor = i.gameColor, level = i.level, energy = (int[])i.energy.Clone(), selCardIds = cards };
        }

        /// <summary>
        /// The computer opponent of a stage: about the player's level, with the energy of that level, one card per element
        /// (stronger cards in later stages), harder in later stages and in qualifiers and cups; an event's is its boss.
        /// </summary>
        private MatchOpponent ComputerOpponent(Player p, Progression stage)
        {
            int n = Catalogue.Number(stage.stage), level = Math.Max(0, p.m_info.level + m_rand.Next(-1, 2));
            float difficulty = stage.type == "Ranked" ? 0.3f + 0.02f * level : 0.15f + 0.025f * n + (stage.type == "Qualifiers" ? 0.1f : stage.type == "Cup" ? 0.2f : 0f);
            MatchOpponent o = new MatchOpponent { token = "CPU", gameName = Catalogue.RandomName(m_rand), gameColor = m_rand.Next(6), level = level, energy = ComputerEnergy(level), isComputer = true, difficulty = Math.Min(1f, difficulty) };
            int maxCard = Math.Min(Catalogue.NumCards - 1, n / 6);
            for (int e = 0; e < 3; ++e) o.selCardIds[e] = Catalogue.Code(e, m_rand.Next(maxCard + 1));
            if (stage.type == "Event")
            {
                // The event challenges are the boss stages of Paco and Muu, fought against the boss himself: his name,
                // his powers (ComputerAI.GetBossPowers: Paco's Burn Color F0) and energy (ComputerAI/MuuAI.Init).
                o.gameName = Catalogue.CollectionIds[Catalogue.BossItem(stage.stage)];
                o.selCardIds = new[] { o.gameName == "Paco" ? "F0" : "0", "0", "0" };
                o.energy = new[] { 25, 25, 25 };
                o.difficulty = 1f;
            }
            return o;
        }

        /// <summary>The energy per gem of a level: gameMinEnergy plus the points of its level ups shared out, at most gameMaxEnergy.</summary>
        private static int[] ComputerEnergy(int level)
        {
            GameVars v = Catalogue.Vars;
            int points = level * v.gameExtraEnergyPerLevel;
            return Enumerable.Range(0, 3).Select(i => Math.Min(v.gameMaxEnergy, v.gameMinEnergy + points / 3 + (i < points % 3 ? 1 : 0))).ToArray();
        }

        /// <summary>The match and the sender's side: by endpoint in a PvP match, by "from" in a computer match ("E04" otherwise).</summary>
        private int SideOf(Request r, out Match match, string from = "0")
        {
            if (!m_matches.TryGetValue(r.f[0], out match)) throw new ServerError("E04");
            if (!match.IsPvp) return from == "1" ? 1 : 0;
            for (int i = 0; i < 2; ++i) if (match.m_sides[i].m_endpoint == r.m_sender && from != "1") return i;
            throw new ServerError("E04");
        }

        /// <summary>Records an event of a side of a running match; answers its number.</summary>
        private string Relay(Request r, string type, string code, string data)
        {
            Match m;
            int side = SideOf(r, out m, r.f[1]);
            if (m.IsOver) throw new ServerError("E04");
            MatchEvent e = new MatchEvent { seq = m.m_events.Count + 1, type = type, code = code, data = data, m_side = side };
            m.m_events.Add(e);
            return Json(new { e.seq });
        }

        /// <summary>MAIM|match|from|angle.</summary>
        private string MatchAim(Request r)
        {
            float.Parse(r.f[2], NumberStyles.Float, CultureInfo.InvariantCulture);
            return Relay(r, "AIM", "", r.f[2]);
        }

        /// <summary>MSEL|match|from|powerCode.</summary>
        private string MatchSelect(Request r)
        {
            int elem, card;
            if (!Catalogue.ParseCode(r.f[2], out elem, out card)) throw new ServerError("E01");
            return Relay(r, "SEL", r.f[2], "");
        }

        /// <summary>MACT|match|from|turn|code|params;clock: a shot ("0", params the angle) or a power (its code, params its message), then the match clock.</summary>
        private string MatchAction(Request r)
        {
            int elem, card;
            Int(r.f[2]);
            if (r.f[3] == "0") foreach (string f in r.f[4].Split(';')) float.Parse(f, NumberStyles.Float, CultureInfo.InvariantCulture);
            else if (!Catalogue.ParseCode(r.f[3], out elem, out card)) throw new ServerError("E01");
            return Relay(r, "ACT", r.f[3], r.f[4]);
        }

        /// <summary>MCHAT|match|from|chatId.</summary>
        private string MatchChat(Request r)
        {
            return Relay(r, "CHAT", "", Int(r.f[2]).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>MQUIT|match: the sender forfeits (his opponent gets a QUIT event); ignored after his MEND.</summary>
        private string MatchQuit(Request r)
        {
            Match m;
            int side = SideOf(r, out m);
            if (m.m_sides[side].m_quit || m.m_sides[side].m_ended) return Json(new { seq = m.m_events.Count }); // after his end: ignored
            MatchEvent e = new MatchEvent { seq = m.m_events.Count + 1, type = "QUIT", m_side = side };
            m.m_events.Add(e);
            m.m_sides[side].m_quit = true;
            return Json(new { e.seq });
        }

        /// <summary>MPOLL|match|afterSeq: the other side's events after that number, and whether the match is over.</summary>
        private string MatchPoll(Request r)
        {
            Match m;
            int side = SideOf(r, out m), after = Int(r.f[1]);
            return Json(new { events = m.m_events.Where(e => e.m_side != side && e.seq > after).ToList(), over = m.IsOver });
        }

        /// <summary>
        /// MEND|id|pass|match|report: the results of the player's match of a stage. A win adds one to the stage's wins (a
        /// cup loss starts the cup again); the stage done for the first time unlocks its stages and cards; each star taken
        /// gives the stage's seeds of its colour's element; XP 50 + 10 per star for a win, 20 for a draw, 10 for a loss.
        /// In a PvP match the one whose opponent quit wins, the one who quit loses; the first report counts the match in
        /// both players' wins/draws/losses.
        /// </summary>
        private string MatchEnd(Request r)
        {
            Player p = Auth(r.f[0], r.f[1]);
            MatchReport report = FromJson<MatchReport>(r.f[3]);
            Progression stage = Catalogue.Stage(report.stage);
            if (stage == null || (p.Stage(stage.stage) == null && Catalogue.Number(stage.stage) > 5)) throw new ServerError("E04");
            Match m = null;
            Side mine = null, other = null;
            if (r.f[2].Length > 0)
            {
                if (!m_matches.TryGetValue(r.f[2], out m) || m.m_stage != stage) throw new ServerError("E04");
                int side = Array.FindIndex(m.m_sides, s => s != null && s.m_player == p);
                if (side < 0) throw new ServerError("E04");
                mine = m.m_sides[side];
                other = m.m_sides[1 - side];
                if (mine.m_ended) throw new ServerError("E06");
                mine.m_ended = true;
            }
            bool pvp = m != null && m.IsPvp;
            bool opponentQuit = pvp && other.m_quit, playerQuit = (mine != null && mine.m_quit) || report.playerLeft;
            bool isWinner = opponentQuit || (!playerQuit && report.isWinner);
            bool isDraw = !isWinner && !playerQuit && report.isDraw;
            int[] starColors = (report.starColors ?? new int[0]).Where(c => c >= 0 && c <= 2).Take(3).ToArray();
            int stars = Math.Max(0, Math.Min(3, report.earnedStars));

            UnlockedStage record = p.Stage(stage.stage);
            if (record == null) p.m_stages.Add(record = new UnlockedStage { stage = stage.stage }); // a training stage played before its unlock
            bool wasDone = record.wins >= stage.wins;
            if (isWinner) record.wins = Math.Min(stage.wins, record.wins + 1);
            else if (!isDraw && stage.type == "Cup" && !wasDone) record.wins = 0;
            bool stageDone = record.wins >= stage.wins;
            List<string> unlocks = stageDone && !wasDone ? Unlock(p, stage) : new List<string>();

            int seeds = Catalogue.StageSeeds(stage);
            int[] rewards = new int[3];
            foreach (int c in starColors) rewards[c] += seeds;
            for (int i = 0; i < 3; ++i) p.m_pocket.seeds[i] += rewards[i];
            int xp = isWinner ? 50 + 10 * stars : isDraw ? 20 : 10;
            p.m_info.xp += xp;
            if (pvp && !m.m_counted)
            {
                // the first report counts the match for both players, once
                m.m_counted = true;
                var o = other.m_player.m_info;
                if (isWinner) { p.m_info.pvpV++; o.pvpL++; } else if (isDraw) { p.m_info.pvpD++; o.pvpD++; } else { p.m_info.pvpL++; o.pvpV++; }
            }
            p.m_pocket.keys += Math.Max(0, Math.Min(Catalogue.Vars.maxKeysPerMatch, report.keys));
            foreach (int item in (report.stickers ?? new int[0]).Take(Catalogue.Vars.maxStickersPerMatch))
                if (item >= 0 && item < Catalogue.CollectionIds.Length && ItemAvailable(p, item)) AddSticker(p, item);

            int[] opponentEnergy = pvp ? (int[])other.m_player.m_info.energy.Clone() : m != null ? m.m_computer.energy : ComputerEnergy(p.m_info.level);
            return Json(new
            {
                rewards = new { fire = rewards[0], ice = rewards[1], magic = rewards[2] }, unlocks, earnedXP = xp, earnedStars = stars, starColors,
                opponentMaxEnergy = opponentEnergy, isWinner, isDraw, stageDone, opponentHasQuit = opponentQuit,
                opponentToken = pvp ? other.m_player.m_info.token : "", wins = record.wins,
            });
        }

        /// <summary>Unlocks what a done stage opens (as GameData.ApplyUnlocks): stages, and card items with gameVars.newCardsBonus cards; answers the new ones.</summary>
        private static List<string> Unlock(Player p, Progression stage)
        {
            List<string> done = new List<string>();
            foreach (string u in stage.unlocks)
            {
                if (u.StartsWith("*"))
                {
                    if (p.m_items.Contains(u)) continue;
                    p.m_items.Add(u);
                    p.m_deck.Add(u.Substring(1), Catalogue.Vars.newCardsBonus);
                }
                else
                {
                    if (p.Stage(u) != null) continue;
                    p.m_stages.Add(new UnlockedStage { stage = u });
                    if (Catalogue.Stage(u).type == "PvP") p.m_info.pvpEnabled = 1;
                }
                done.Add(u);
            }
            return done;
        }
    }
}
