// Stand-in for the game's game server: one client connection and its answers to each message.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Networking;
using Newtonsoft.Json;

namespace Server
{
    /// <summary>
    /// Frames are Message.Write's: ushort big-endian body length, byte ID, body. Messages are read
    /// on one thread and handled under Program.Sync; replies are queued and written on another, so
    /// a client that stops reading holds up nobody else.
    /// </summary>
    internal sealed class Connection
    {
        private const int POLISH_PRICE = 10;
        private const int KILL_EXP = 40;
        private const float REACH = 3;

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly BlockingCollection<byte[]> outgoing = new BlockingCollection<byte[]>();
        private readonly byte[] sendBuffer = new byte[1 << 17];
        private readonly Dictionary<byte, int> shots = new Dictionary<byte, int>();
        private readonly string remote;

        internal Account Account;
        internal CharRecord Char;
        internal World World;
        internal WorldObject Player;
        private World helloWorld;

        private Connection(TcpClient client)
        {
            this.client = client;
            client.NoDelay = true;
            stream = client.GetStream();
            remote = client.Client.RemoteEndPoint?.ToString();
        }

        internal static void Start(int port)
        {
            TcpListener listener = new TcpListener(Program.Address, port);
            listener.Start();
            Console.WriteLine($"Game server on {Program.Address}:{port}");
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    Connection conn = new Connection(await listener.AcceptTcpClientAsync());
                    Console.WriteLine($"Game connection from {conn.remote}");
                    new Thread(conn.ReadLoop) { IsBackground = true }.Start();
                    new Thread(conn.WriteLoop) { IsBackground = true }.Start();
                }
            });
        }

        private void ReadLoop()
        {
            try
            {
                byte[] header = new byte[3];
                while (true)
                {
                    stream.ReadExactly(header, 0, 3);
                    byte[] body = new byte[(header[0] << 8) | header[1]];
                    stream.ReadExactly(body, 0, body.Length);
                    if (!Message.Packets.TryGetValue((Message.MessageID)header[2], out Message proto))
                    {
                        Console.WriteLine($"{remote}: unknown message id {header[2]}");
                        continue;
                    }
                    Message msg = proto.CreateInstance();
                    try
                    {
                        msg.Read(body);
                    }
                    catch (EndOfStreamException)
                    {
                        Console.WriteLine($"{remote}: {msg.ID} of {body.Length} bytes is cut short");
                        continue;
                    }
                    lock (Program.Sync)
                        Handle(msg);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is EndOfStreamException || ex is ObjectDisposedException)
            {
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{remote}: {ex}");
            }
            lock (Program.Sync)
            {
                LeaveWorld();
                if (Account != null && Account.Online == this)
                    Account.Online = null;
            }
            outgoing.CompleteAdding();
            client.Close();
            Console.WriteLine($"Game connection from {remote} closed");
        }

        private void WriteLoop()
        {
            try
            {
                foreach (byte[] frame in outgoing.GetConsumingEnumerable())
                    stream.Write(frame, 0, frame.Length);
            }
            catch (Exception)
            {
                client.Close();
            }
        }

        /// <summary>
        /// Serializes at once, so later changes to the state don't alter what was sent. Callers
        /// hold Program.Sync, which also guards sendBuffer.
        /// </summary>
        internal void Send(Message msg)
        {
            if (outgoing.IsAddingCompleted)
                return;
            int length = msg.Write(sendBuffer);
            if (length - 3 > short.MaxValue)
                Console.WriteLine($"Warning: {msg.ID} of {length} bytes is too long for the client");
            try
            {
                outgoing.Add(sendBuffer.AsSpan(0, length).ToArray());
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void Handle(Message msg)
        {
            if (!(msg is Hello) && Account == null)
            {
                Fail("Log in first");
                return;
            }
            switch (msg)
            {
                case Hello hello: OnHello(hello); break;
                case Create create: OnCreate(create); break;
                case Load load: OnLoad(load); break;
                case Move move: OnMove(move); break;
                case PlayerText text: OnText(text); break;
                case Escape _: SendReconnect(World.All[World.NEXUS]); break;
                case UsePortal portal: OnUsePortal(portal); break;
                case Teleport teleport: OnTeleport(teleport); break;
                case PlayerShoot shoot: OnShoot(shoot); break;
                case EnemyHit hit: OnEnemyHit(hit); break;
                case PlayerHit hit: OnPlayerHit(hit); break;
                case InvSwap swap: OnInvSwap(swap); break;
                case InvDrop drop: OnInvDrop(drop); break;
                case InvClaim claim: OnInvClaim(claim); break;
                case InvVault vault: OnInvVault(vault); break;
                case PolishItems polish: OnPolish(polish); break;
                default:
                    Console.WriteLine($"{remote}: {msg.ID} is not handled");
                    break;
            }
        }

        private void Fail(string reason) => Send(new Failure { ErrorId = 0, ErrorDescription = reason });

        private void OnHello(Hello hello)
        {
            string error = AccountServer.Check(hello.GUID, hello.Password, out Account account);
            if (error != null)
            {
                Fail(error);
                return;
            }
            if (account.Online != null && account.Online != this)
            {
                Send(new Failure
                {
                    ErrorId = 8,
                    ErrorDescription = JsonConvert.SerializeObject(new
                    {
                        title = "Account in use",
                        titleColor = 0xFF5050u,
                        description = $"{account.Name} is already playing. Leave the game there first."
                    })
                });
                return;
            }
            if (!World.All.TryGetValue(hello.GameId, out World world))
            {
                Fail($"There is no world {hello.GameId}");
                return;
            }
            LeaveWorld();
            Account = account;
            account.Online = this;
            helloWorld = world;
            Console.WriteLine($"{remote}: {account.Name} enters {world.Name}");
            Send(new MapInfo
            {
                Width = (ushort)world.Width, Height = (ushort)world.Height, Name = world.Name,
                Seed = (uint)Environment.TickCount, Background = 0,
                Difficulty = (sbyte)(world.Id == World.NEXUS ? 0 : 2), AllowTeleport = true,
                Music = world.Name, EventBoost = 0, EnemyBoost = 0, MaxPlayers = 50
            });
        }

        private void OnCreate(Create create)
        {
            if (!GameData.IsClass(create.ClassType))
                Fail($"Object type {create.ClassType} is not a class");
            else if (Account.Chars.Count >= Account.MaxChars)
                Fail("There is no free character slot");
            else
            {
                CharRecord ch = new CharRecord(Account.NextCharId++, GameData.Objects[create.ClassType]);
                Account.Chars.Add(ch);
                Enter(ch);
            }
        }

        private void OnLoad(Load load)
        {
            CharRecord ch = Account.Chars.FirstOrDefault(x => x.Id == load.CharacterId);
            if (ch == null)
                Fail($"{Account.Name} has no character {load.CharacterId}");
            else
                Enter(ch);
        }

        /// <summary>
        /// CreateSuccess first, so the client knows its id when the Update brings its player.
        /// </summary>
        private void Enter(CharRecord ch)
        {
            if (helloWorld == null)
            {
                Fail("Say Hello first");
                return;
            }
            LeaveWorld();
            Char = ch;
            World = helloWorld;
            shots.Clear();
            Player = new WorldObject(ch.Desc.Name, World.SpawnX, World.SpawnY) { Conn = this };
            World.AddObject(Player);
            Send(new CreateSuccess { ObjectID = Player.Id, CharacterID = ch.Id });
            foreach (Update update in World.Snapshot(Player))
                Send(update);
        }

        private void LeaveWorld()
        {
            if (Player != null)
                World.RemoveObject(Player);
            Player = null;
            World = null;
        }

        private void SendReconnect(World target)
        {
            LeaveWorld();
            Send(new Reconnect { Name = target.Name, GameId = target.Id });
        }

        private void OnMove(Move move)
        {
            if (Player == null)
                return;
            Player.X = Math.Clamp(move.Position.X, 0, World.Width);
            Player.Y = Math.Clamp(move.Position.Y, 0, World.Height);
        }

        private void Notify(string text, uint argb) =>
            World.Broadcast(new Notification { ObjectId = Player.Id, Text = text, Color = new ARGB(argb) });

        /// <summary>
        /// Chat goes to everyone in the world; "/tell name text" to one player anywhere.
        /// </summary>
        private void OnText(PlayerText text)
        {
            string line = text.Text?.Trim();
            if (Player == null || string.IsNullOrEmpty(line))
                return;
            if (line.StartsWith("/"))
            {
                string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words[0] != "/tell" || words.Length < 3)
                {
                    Send(new Text { Name = "", TextColor = 0xFF4040, Message = words[0] == "/tell" ? "Usage: /tell name text" : $"Unknown command {words[0]}" });
                    return;
                }
                Connection to = AccountServer.Accounts.TryGetValue(words[1], out Account other) ? other.Online : null;
                if (to?.Player == null)
                {
                    Send(new Text { Name = "", TextColor = 0xFF4040, Message = $"{words[1]} is not playing" });
                    return;
                }
                to.Send(new Text { Name = Account.Name, ObjectId = Player.Id, NameColor = 0x61B8FF, TextColor = 0x61B8FF, Message = words[2] });
                Send(new Text { Name = "To: " + to.Account.Name, ObjectId = to.Player.Id, NameColor = 0x61B8FF, TextColor = 0x61B8FF, Message = words[2] });
                return;
            }
            World.Broadcast(new Text { Name = Account.Name, ObjectId = Player.Id, NameColor = 0xFFD700, TextColor = 0xFFFFFF, Message = line });
            if (!Account.ChatQuest)
            {
                Account.ChatQuest = true;
                SendQuest(QuestState.Quests.SEND_MESSAGE);
            }
        }

        /// <summary>
        /// The account's two tracked quests; PercentDone is the share completed.
        /// </summary>
        private void SendQuest(QuestState.Quests done)
        {
            QuestState[] quests =
            {
                new QuestState(QuestState.Quests.SEND_MESSAGE, Account.ChatQuest ? 1 : 0),
                new QuestState(QuestState.Quests.KILL_ENEMY, Account.KillQuest ? 1 : 0)
            };
            DateTime expire = DateTime.Today.AddDays(1);
            Send(new QuestComplete
            {
                PercentDone = (byte)(100 * quests.Count(x => x.Complete) / quests.Length),
                Text = "Quest Complete: " + QuestState.QuestDict[done].Description,
                Quests = quests,
                DailyQuests = new[] { new DailyQuestState(DailyQuestState.DailyQuests.FINISH_10_DUNGEON, 0, expire) }
            });
        }

        private void OnUsePortal(UsePortal use)
        {
            if (Player == null || !World.Objects.TryGetValue(use.ObjectId, out WorldObject portal) || portal.Desc.Class != "Portal")
                return;
            World target = World.All.Values.FirstOrDefault(x => x.Name == portal.Desc.DungeonName);
            if (target == null)
                Notify("This portal leads nowhere", 0xFFFF4040);
            else if (portal.DistSqr(Player) > REACH * REACH)
                Notify("Too far from the portal", 0xFFFF4040);
            else
                SendReconnect(target);
        }

        private void OnTeleport(Teleport teleport)
        {
            if (Player == null)
                return;
            if (!World.Objects.TryGetValue(teleport.ObjectId, out WorldObject target) || target.Conn == null || target == Player)
            {
                Send(new Text { Name = "", TextColor = 0xFF4040, Message = "You can only teleport to another player in this world" });
                return;
            }
            Player.X = target.X;
            Player.Y = target.Y;
            World.Broadcast(new GoTo { ObjectId = Player.Id, Position = Player.Pos });
        }

        /// <summary>
        /// The weapon's damage, scaled by attack as the shot leaves.
        /// </summary>
        private int WeaponDamage()
        {
            ushort weapon = Char.Inventory[0];
            if (weapon == 0 || GameData.Items[weapon].Projectiles == null)
                return 0;
            return GameData.Items[weapon].Projectiles[0].Damage * (50 + Char.Stats[2] + Char.Boost(2)) / 50;
        }

        private void OnShoot(PlayerShoot shoot)
        {
            if (Player == null || WeaponDamage() == 0)
                return;
            shots[shoot.BulletId] = WeaponDamage();
            World.Broadcast(new AllyShoot { BulletId = shoot.BulletId, OwnerId = Player.Id, ContainerType = Char.Inventory[0], Angle = shoot.Angle }, Player);
        }

        private void OnEnemyHit(EnemyHit hit)
        {
            if (Player == null || !World.Objects.TryGetValue(hit.TargetId, out WorldObject enemy) || !enemy.Desc.Enemy)
                return;
            int damage = shots.Remove(hit.BulletId, out int shot) ? shot : WeaponDamage();
            World.HitEnemy(enemy, damage, hit.BulletId, this);
        }

        internal void OnKill()
        {
            Account.Silver += Account.KILL_SILVER;
            Notify(Char.GainExp(KILL_EXP) ? $"Level {Char.Level}!" : $"+{KILL_EXP} XP", 0xFF40FF40);
            if (!Account.KillQuest)
            {
                Account.KillQuest = true;
                SendQuest(QuestState.Quests.KILL_ENEMY);
            }
        }

        /// <summary>
        /// Defense takes its share off each hit, leaving at least 15%; at 0 HP the player is
        /// healed and put back at the spawn.
        /// </summary>
        private void OnPlayerHit(PlayerHit hit)
        {
            if (Player == null)
                return;
            int damage = World.TakeEnemyShot(hit.ObjectId, hit.BulletId);
            if (damage == 0)
                return;
            damage = Math.Max(damage - (Char.Stats[3] + Char.Boost(3)), damage * 15 / 100);
            Char.HP -= damage;
            World.Broadcast(new Damage
            {
                TargetId = Player.Id, Effects = ConditionEffects.Nothing, Dmg = (ushort)damage,
                Killed = Char.HP <= 0, BulletId = hit.BulletId, ObjectId = hit.ObjectId, Pierce = false
            });
            if (Char.HP > 0)
                return;
            Char.HP = Char.MaxHP;
            Player.X = World.SpawnX;
            Player.Y = World.SpawnY;
            World.Broadcast(new GoTo { ObjectId = Player.Id, Position = Player.Pos });
            Notify("Knocked out!", 0xFFFF4040);
        }

        /// <summary>
        /// The slots of the player or of a bag within reach, with the description whose SlotTypes
        /// apply.
        /// </summary>
        private ushort[] Slots(long id, out ObjectDescription desc, out WorldObject bag)
        {
            desc = null;
            bag = null;
            if (Player == null)
                return null;
            if (id == Player.Id)
            {
                desc = Char.Desc;
                return Char.Inventory;
            }
            if (!World.Objects.TryGetValue(id, out bag) || bag.Items == null || bag.DistSqr(Player) > REACH * REACH)
                return null;
            desc = bag.Desc;
            return bag.Items;
        }

        private void OnInvSwap(InvSwap swap)
        {
            ushort[] a = Slots(swap.SlotObject1.ObjectId, out ObjectDescription descA, out WorldObject bagA);
            ushort[] b = Slots(swap.SlotObject2.ObjectId, out ObjectDescription descB, out WorldObject bagB);
            int slotA = swap.SlotObject1.SlotId, slotB = swap.SlotObject2.SlotId;
            if (a == null || b == null || slotA >= a.Length || slotB >= b.Length ||
                !GameData.Fits(descA, b[slotB], slotA) || !GameData.Fits(descB, a[slotA], slotB))
                return;
            (a[slotA], b[slotB]) = (b[slotB], a[slotA]);
            Char.HP = Math.Min(Char.HP, Char.MaxHP);
            Char.MP = Math.Min(Char.MP, Char.MaxMP);
            if (bagA != null)
                World.CheckBag(bagA);
            if (bagB != null)
                World.CheckBag(bagB);
        }

        private void OnInvDrop(InvDrop drop)
        {
            if (Player == null || drop.SlotId >= CharRecord.SLOTS || Char.Inventory[drop.SlotId] == 0)
                return;
            ushort item = Char.Inventory[drop.SlotId];
            Char.Inventory[drop.SlotId] = 0;
            World.AddBag(Player.X, Player.Y, item);
        }

        /// <summary>
        /// Moves the bag's items to free slots (an empty equipment slot they fit, else the
        /// backpack); a bag left empty goes away.
        /// </summary>
        private void OnInvClaim(InvClaim claim)
        {
            ushort[] items = Slots(claim.ContainerId, out _, out WorldObject bag);
            if (bag == null)
                return;
            for (int i = 0; i < items.Length; i++)
            {
                int slot = items[i] == 0 ? -1 : Char.FreeSlot(items[i]);
                if (slot < 0)
                    continue;
                Char.Inventory[slot] = items[i];
                items[i] = 0;
            }
            if (items.Any(x => x != 0))
                Notify("Inventory full", 0xFFFF4040);
            World.CheckBag(bag);
        }

        private void OnInvVault(InvVault vault)
        {
            if (Player == null || vault.SlotId >= CharRecord.SLOTS || Char.Inventory[vault.SlotId] == 0)
                return;
            ushort item = Char.Inventory[vault.SlotId];
            Char.Inventory[vault.SlotId] = 0;
            Account.Vault.Add(item);
            Notify($"{GameData.Items[item].Name} sent to the vault ({Account.Vault.Count})", 0xFFFFD700);
        }

        /// <summary>
        /// Each "Dull X" becomes "X" for POLISH_PRICE silver. The messages are the keys of
        /// DialogResultConversions.OldBlacksmithConversion; an empty one is success.
        /// </summary>
        private void OnPolish(PolishItems polish)
        {
            if (Player == null)
                return;
            if (!World.Objects.TryGetValue(polish.BlacksmithId, out WorldObject smith) || smith.Desc.Name != "Old Blacksmith" ||
                smith.DistSqr(Player) > REACH * REACH)
            {
                Send(new Result { Success = false, Message = "The blacksmith is too far away" });
                return;
            }
            if (Account.Silver < POLISH_PRICE)
            {
                Send(new Result { Success = false, Message = "Insufficient Funds" });
                return;
            }
            bool polished = false;
            for (int slot = 0; slot < CharRecord.SLOTS; slot++)
            {
                string name = Char.Inventory[slot] == 0 ? "" : GameData.Items[Char.Inventory[slot]].Name;
                JsonItem shiny = name.StartsWith("Dull ") ? GameData.Items.Values.FirstOrDefault(x => x.Name == name.Substring(5)) : null;
                if (shiny == null)
                    continue;
                Char.Inventory[slot] = shiny.ObjectType;
                polished = true;
            }
            if (!polished)
            {
                Send(new Result { Success = false, Message = "No Polishable Items" });
                return;
            }
            Account.Silver -= POLISH_PRICE;
            Send(new Result { Success = true, Message = string.Empty });
        }
    }
}
