// Stand-in for the game's account server: accounts and characters in memory, served over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Server
{
    internal sealed class Account
    {
        /// <summary>
        /// New accounts get 900 silver: under the 1000 a character slot costs, over the 10 a polish
        /// costs. SERVER_START_SILVER overrides it; every enemy kill earns KILL_SILVER more.
        /// </summary>
        internal const int DEFAULT_START_SILVER = 900;
        internal const int SLOT_PRICE = 1000;
        internal const int KILL_SILVER = 100;

        internal string Name;
        internal string Password;
        internal int Silver;
        internal int MaxChars = 2;
        internal ushort NextCharId = 1;
        internal readonly List<CharRecord> Chars = new List<CharRecord>();
        internal readonly List<ushort> Vault = new List<ushort>();
        internal Connection Online;
        internal bool ChatQuest;
        internal bool KillQuest;

        internal static int StartSilver()
        {
            string setting = Environment.GetEnvironmentVariable("SERVER_START_SILVER");
            return int.TryParse(setting, out int silver) ? silver : DEFAULT_START_SILVER;
        }
    }

    /// <summary>
    /// A character: its class, level, base stats and the 32 inventory slots (4 equipment + 28).
    /// </summary>
    internal sealed class CharRecord
    {
        internal const int SLOTS = 32;

        /// <summary>
        /// Index i of Stats is StatCodes[i]; equipment boosts go out as BoostCodes[i].
        /// </summary>
        internal static readonly int[] StatCodes =
        {
            StatsCodes.MaximumHP, StatsCodes.MaximumMP, StatsCodes.Attack, StatsCodes.Defense,
            StatsCodes.Speed, StatsCodes.Vitality, StatsCodes.Wisdom, StatsCodes.Dexterity
        };
        internal static readonly int[] BoostCodes =
        {
            StatsCodes.HPBoost, StatsCodes.MPBoost, StatsCodes.AttackBonus, StatsCodes.DefenseBonus,
            StatsCodes.SpeedBonus, StatsCodes.VitalityBonus, StatsCodes.WisdomBonus, StatsCodes.DexterityBonus
        };

        internal ushort Id;
        internal ObjectDescription Desc;
        internal int Level = 1;
        internal int Exp;
        internal int HP;
        internal int MP;
        internal readonly int[] Stats = new int[8];
        internal readonly ushort[] Inventory = new ushort[SLOTS];

        internal CharRecord(ushort id, ObjectDescription desc)
        {
            Id = id;
            Desc = desc;
            for (int i = 0; i < Stats.Length; i++)
                Stats[i] = ClassList(i)[GameData.START];
            for (int slot = 0; slot < 2; slot++)
                Inventory[slot] = GameData.StarterItem(desc, slot);
            // Something for the Old Blacksmith to polish.
            Inventory[4] = GameData.ItemType("Dull Ancient Sword");
            HP = MaxHP;
            MP = MaxMP;
        }

        internal List<int> ClassList(int stat)
        {
            switch (stat)
            {
                case 0: return Desc.PlayerHitPoint;
                case 1: return Desc.PlayerMagicPoint;
                case 2: return Desc.PlayerAttack;
                case 3: return Desc.PlayerDefense;
                case 4: return Desc.PlayerSpeed;
                case 5: return Desc.PlayerVitality;
                case 6: return Desc.PlayerWisdom;
                default: return Desc.PlayerDexterity;
            }
        }

        /// <summary>
        /// The StatsBoost of the four equipped items for one stat.
        /// </summary>
        internal int Boost(int stat)
        {
            int sum = 0;
            for (int slot = 0; slot < 4; slot++)
                if (Inventory[slot] != 0 && GameData.Items[Inventory[slot]].StatsBoost != null &&
                    GameData.Items[Inventory[slot]].StatsBoost.TryGetValue(StatCodes[stat], out int boost))
                    sum += boost;
            return sum;
        }

        internal int MaxHP => Stats[0] + Boost(0);
        internal int MaxMP => Stats[1] + Boost(1);
        internal int ExpGoal => 100 * Level;

        /// <summary>
        /// Adds experience; each level reached raises the stats by the class's gain, up to its
        /// maximum, and refills HP and MP. Returns whether a level was gained.
        /// </summary>
        internal bool GainExp(int amount)
        {
            bool levelled = false;
            Exp += amount;
            while (Exp >= ExpGoal)
            {
                Exp -= ExpGoal;
                Level++;
                levelled = true;
                for (int i = 0; i < Stats.Length; i++)
                    Stats[i] = Math.Min(Stats[i] + ClassList(i)[GameData.GAIN], ClassList(i)[GameData.MAX]);
                HP = MaxHP;
                MP = MaxMP;
            }
            return levelled;
        }

        internal int FreeSlot(ushort item)
        {
            for (int slot = 0; slot < SLOTS; slot++)
                if (Inventory[slot] == 0 && (slot >= 4 || GameData.Fits(Desc, item, slot)))
                    return slot;
            return -1;
        }
    }

    /// <summary>
    /// HTTP on port 3000, GET only: /account/register, /account/verify and
    /// /account/purchaseCharSlot with username and password (the client's salted SHA-256) in the
    /// query. Errors are &lt;Error&gt;text&lt;/Error&gt; with status 200, as the client reads them.
    /// </summary>
    internal static class AccountServer
    {
        internal static readonly Dictionary<string, Account> Accounts =
            new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Binds at once, so a port in use stops the server at startup.
        /// </summary>
        internal static void Start(int port)
        {
            TcpListener listener = new TcpListener(Program.Address, port);
            listener.Start();
            Console.WriteLine($"Account server on http://{Program.Address}:{port}/");
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        private static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string[] request = (reader.ReadLine() ?? string.Empty).Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }

                    int status = 200;
                    string body;
                    if (request.Length < 2 || request[0] != "GET")
                    {
                        status = 405;
                        body = "<Error>Only GET is served</Error>";
                    }
                    else
                    {
                        string[] target = request[1].Split('?', 2);
                        body = Answer(target[0], ParseQuery(target.Length > 1 ? target[1] : string.Empty), ref status);
                    }
                    Console.WriteLine($"HTTP {request.ElementAtOrDefault(1)?.Split('?')[0]} -> {(body.Length > 80 ? body.Substring(0, 80) + "..." : body)}");

                    byte[] content = Encoding.UTF8.GetBytes(body);
                    string head = $"HTTP/1.1 {status} {(status == 200 ? "OK" : "Error")}\r\n" +
                        "Content-Type: text/xml; charset=utf-8\r\n" +
                        $"Content-Length: {content.Length}\r\nConnection: close\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(content, 0, content.Length);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("HTTP error: " + ex.Message);
            }
        }

        /// <summary>
        /// Form decoding: '+' is a space (UnityWebRequest.EscapeURL) and %XX an escaped byte.
        /// </summary>
        private static Dictionary<string, string> ParseQuery(string query)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                values[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
            }
            return values;
        }

        private static string Answer(string path, Dictionary<string, string> query, ref int status)
        {
            query.TryGetValue("username", out string name);
            query.TryGetValue("password", out string password);
            lock (Program.Sync)
            {
                switch (path)
                {
                    case "/account/register":
                        if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(password))
                            return "<Error>Name and password must not be blank</Error>";
                        if (Accounts.ContainsKey(name))
                            return "<Error>That name is already taken</Error>";
                        Accounts[name] = new Account { Name = name, Password = password, Silver = Account.StartSilver() };
                        return "<Success />";

                    case "/account/verify":
                        string error = Check(name, password, out Account account);
                        return error != null ? "<Error>" + error + "</Error>" : AccountXml(account);

                    case "/account/purchaseCharSlot":
                        error = Check(name, password, out account);
                        if (error != null)
                            return "<Error>" + error + "</Error>";
                        if (account.Silver < Account.SLOT_PRICE)
                            return "<Error>Insufficient Silver</Error>";
                        account.Silver -= Account.SLOT_PRICE;
                        account.MaxChars++;
                        return "<Success />";

                    default:
                        status = 404;
                        return "<Error>Not found</Error>";
                }
            }
        }

        /// <summary>
        /// Null when the name and password match an account, else the reason.
        /// </summary>
        internal static string Check(string name, string password, out Account account)
        {
            if (string.IsNullOrEmpty(name) || !Accounts.TryGetValue(name, out account))
            {
                account = null;
                return "Unknown account";
            }
            return account.Password == password ? null : "Incorrect password";
        }

        /// <summary>
        /// What LoginHandler and CharacterSelectionHandler.OnXml read.
        /// </summary>
        private static string AccountXml(Account account)
        {
            XElement xml = new XElement("Account",
                new XElement("Name", account.Name),
                new XElement("Silver", account.Silver),
                new XElement("Chars", new XAttribute("maxNumChars", account.MaxChars),
                    account.Chars.Select(c => new XElement("Char", new XAttribute("id", c.Id),
                        new XElement("ObjectType", c.Desc.ObjectType),
                        new XElement("Level", c.Level)))),
                GameData.HexBlobs.Select(x => new XElement(x.Key, x.Value)));
            return xml.ToString(SaveOptions.DisableFormatting);
        }
    }
}
