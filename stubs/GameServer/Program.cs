// Stand-in for the game's server: the master-server page over HTTP and the game server over UDP (tools/PROTOCOL.md), on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    /// <summary>A refusal of a request: the error code answered ("E04" ...).</summary>
    public class ServerError : Exception
    {
        public ServerError(string code) : base(code) { }
    }

    public static class Program
    {
        /// <summary>The value of GetMasterServerAddress.m_masterServerAddressInfo, the key its answer is decrypted with.</summary>
        private const string m_masterServerAddressInfo = "MASTER_SERVER_ADDRESS_KEY";

        /// <summary>
        /// GameServer [--http PORT] [--udp PORT] [--vars FILE] [--seed N]: 0 (the default) picks a free port; FILE is a JSON object
        /// whose fields override the game vars (Catalogue.Vars); N seeds the server's draws (ids, matches' seeds and first players, computers). Prints "HTTP port" and "UDP port" once listening, then
        /// serves until it is stopped.
        /// </summary>
        public static int Main(string[] args)
        {
            int httpPort = 0, udpPort = 0;
            Random rand = new Random();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                int port;
                if (args[i] == "--vars")
                {
                    foreach (JsonProperty v in JsonDocument.Parse(System.IO.File.ReadAllText(args[i + 1])).RootElement.EnumerateObject())
                    {
                        System.Reflection.FieldInfo field = typeof(GameVars).GetField(v.Name);
                        field.SetValue(Catalogue.Vars, v.Value.Deserialize(field.FieldType));
                    }
                    continue;
                }
                if (args[i] == "--seed")
                {
                    rand = new Random(int.Parse(args[i + 1], CultureInfo.InvariantCulture));
                    continue;
                }
                if (!int.TryParse(args[i + 1], NumberStyles.None, CultureInfo.InvariantCulture, out port) || port > 65535 || (args[i] != "--http" && args[i] != "--udp"))
                {
                    Console.Error.WriteLine("Usage: GameServer [--http PORT] [--udp PORT] [--vars FILE] [--seed N]   (0 = a free port)");
                    return 2;
                }
                if (args[i] == "--http") httpPort = port; else udpPort = port;
            }

            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, udpPort));
            udpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            HttpListener http = StartHttp(ref httpPort);
            string answer = Common.Cryptography.AES.Encrypt("127.0.0.1:" + udpPort, m_masterServerAddressInfo, false);
            new Thread(() => ServeHttp(http, answer)) { IsBackground = true }.Start();
            Console.WriteLine("HTTP " + httpPort);
            Console.WriteLine("UDP " + udpPort);
            Console.Out.Flush();

            Server server = new Server(rand);
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try { data = udp.Receive(ref from); }
                catch (SocketException) { continue; } // a client's port closed (ICMP), nothing to do
                foreach (string reply in server.Handle(from.ToString(), Encoding.ASCII.GetString(data)))
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(reply);
                    try { udp.Send(bytes, bytes.Length, from); }
                    catch (SocketException ex) { Console.Error.WriteLine("Send to " + from + " failed: " + ex.Message); }
                }
            }
        }

        /// <summary>Listens on http://127.0.0.1:port/ (a free port when 0).</summary>
        private static HttpListener StartHttp(ref int port)
        {
            for (int tries = 0; ; ++tries)
            {
                int p = port;
                if (p == 0)
                {
                    TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    p = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                HttpListener http = new HttpListener();
                http.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    http.Start();
                    port = p;
                    return http;
                }
                catch (HttpListenerException) when (port == 0 && tries < 5) { http.Close(); }
            }
        }

        /// <summary>Answers any path ending in ms.php with the encrypted address of the UDP game server; other paths 404.</summary>
        private static void ServeHttp(HttpListener http, string answer)
        {
            while (true)
            {
                HttpListenerContext ctx = http.GetContext();
                try
                {
                    bool page = ctx.Request.Url.AbsolutePath.EndsWith("ms.php", StringComparison.Ordinal);
                    byte[] body = Encoding.ASCII.GetBytes(page ? answer : "Not found");
                    ctx.Response.StatusCode = page ? 200 : 404;
                    ctx.Response.ContentType = "text/plain";
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                }
                catch (Exception ex) { Console.Error.WriteLine("HTTP: " + ex.Message); }
                finally { ctx.Response.Close(); }
            }
        }
    }

    /// <summary>
    /// The game server: framing, the remembered answers per sender and the command table; the commands are in
    /// PlayerCommands.cs (account and player data) and MatchCommands.cs (PvP polling and matches).
    /// </summary>
    public partial class Server
    {
        private const int m_maxPart = 60000;
        private const int m_rememberedAnswers = 64;
        private static readonly JsonSerializerOptions m_json = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>A request: its fields after the command, the last one verbatim, and the sender's endpoint.</summary>
        private class Request
        {
            public string[] f;
            public string m_sender;
        }

        private readonly Dictionary<string, KeyValuePair<int, Func<Request, string>>> m_commands;
        private readonly Dictionary<string, Queue<int>> m_answeredRids = new Dictionary<string, Queue<int>>();
        private readonly Dictionary<string, List<string>> m_answers = new Dictionary<string, List<string>>();
        private readonly Random m_rand;

        public Server(Random rand)
        {
            m_rand = rand;
            m_commands = new Dictionary<string, KeyValuePair<int, Func<Request, string>>>();
            Add("NEWACCOUNT", 2, NewAccount); Add("SIGNIN", 3, SignIn); Add("RANKINGS", 3, GetRankings); Add("SETINFO", 3, SetInfo);
            Add("LEVELUP", 3, LevelUp); Add("PLANT", 4, Plant); Add("COLLECT", 4, Collect); Add("STICKERS", 4, StickersDone);
            Add("EXCHANGE", 2, Exchange); Add("OPPONENTS", 3, Opponents); Add("ADDFRIEND", 5, AddFriend); Add("BUYPACK", 3, BuyPack);
            Add("OPENPACK", 3, OpenPack); Add("OPENCHEST", 4, OpenChest); Add("PURCHASE", 5, Purchase);
            Add("PVP", 6, Pvp); Add("MSTART", 6, MatchStart); Add("MAIM", 3, MatchAim); Add("MSEL", 3, MatchSelect); Add("MACT", 5, MatchAction);
            Add("MCHAT", 3, MatchChat); Add("MQUIT", 1, MatchQuit); Add("MPOLL", 2, MatchPoll); Add("MEND", 4, MatchEnd);
        }

        private void Add(string command, int fields, Func<Request, string> handler)
        {
            m_commands[command] = new KeyValuePair<int, Func<Request, string>>(fields, handler);
        }

        /// <summary>The datagrams answering one datagram "rid|COMMAND|fields": a repeated rid gets the remembered answer again.</summary>
        public List<string> Handle(string sender, string text)
        {
            int bar = text.IndexOf('|');
            int rid;
            if (bar <= 0 || !int.TryParse(text.Substring(0, bar), NumberStyles.None, CultureInfo.InvariantCulture, out rid))
                return new List<string>(); // not a request: nothing to answer to
            string key = sender + "#" + rid;
            List<string> parts;
            if (m_answers.TryGetValue(key, out parts)) return parts;

            string answer = Execute(sender, text.Substring(bar + 1));
            parts = new List<string>();
            if (answer.Length <= m_maxPart) parts.Add(rid + "|" + answer);
            else
            {
                int n = (answer.Length + m_maxPart - 1) / m_maxPart;
                for (int k = 0; k < n; ++k)
                    parts.Add(rid + "|MP|" + k + "|" + n + "|" + answer.Substring(k * m_maxPart, Math.Min(m_maxPart, answer.Length - k * m_maxPart)));
            }
            Queue<int> rids;
            if (!m_answeredRids.TryGetValue(sender, out rids)) m_answeredRids[sender] = rids = new Queue<int>();
            rids.Enqueue(rid);
            m_answers[key] = parts;
            if (rids.Count > m_rememberedAnswers) m_answers.Remove(sender + "#" + rids.Dequeue());
            return parts;
        }

        /// <summary>"OK|json" or "ERR|code" for "COMMAND|fields".</summary>
        private string Execute(string sender, string text)
        {
            int bar = text.IndexOf('|');
            string command = bar < 0 ? text : text.Substring(0, bar);
            KeyValuePair<int, Func<Request, string>> entry;
            if (!m_commands.TryGetValue(command, out entry)) return "ERR|E01";
            string[] f = bar < 0 ? new string[0] : text.Substring(bar + 1).Split('|', entry.Key);
            if (f.Length < entry.Key) return "ERR|E01";
            try { return "OK|" + entry.Value(new Request { f = f, m_sender = sender }); }
            catch (ServerError e) { return "ERR|" + e.Message; }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is JsonException || e is ArgumentException)
            {
                return "ERR|E01";
            }
        }

        /// <summary>The JSON of an answer (ASCII: characters above 0x7E written as \u escapes by the default encoder).</summary>
        private static string Json(object o) { return JsonSerializer.Serialize(o, m_json); }

        private static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, m_json); }

        private static int Int(string s) { return int.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture); }

        /// <summary>Seconds from now until the deadline, never negative.</summary>
        private static int SecondsLeft(DateTime until) { return Math.Max(0, (int)Math.Ceiling((until - DateTime.UtcNow).TotalSeconds)); }
    }
}
