// Stand-in for the game's game server: the worlds, their maps and the objects in them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Networking;

namespace Server
{
    /// <summary>
    /// One object in a world: a player (Conn set), an enemy, a bag (Items set), a portal, an NPC,
    /// or a static (wall, half wall, decor) that never changes.
    /// </summary>
    internal sealed class WorldObject
    {
        internal long Id;
        internal ObjectDescription Desc;
        internal float X;
        internal float Y;
        internal int Size = 100;
        internal int HP;
        internal int MaxHP;
        internal ushort[] Items;
        internal Connection Conn;
        internal float HomeX;
        internal float HomeY;
        internal byte NextBullet;
        internal long NextShot;

        internal WorldObject(string name, float x, float y)
        {
            Desc = GameData.Objects[GameData.ObjectType(name)];
            X = HomeX = x;
            Y = HomeY = y;
            if (Desc.Class == "Container")
                Size = 80;
        }

        internal Position Pos => new Position(X, Y);

        internal float DistSqr(WorldObject other) => (X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y);

        internal ObjectDef Def() => new ObjectDef { ObjectType = Desc.ObjectType, Stats = Stats() };

        /// <summary>
        /// Everything the client's OnUpdate chain reads: Entity (name, size, HP), ServerPlayer
        /// (stats, boosts, inventory), Player (MP, level, experience, silver) and Container (items).
        /// </summary>
        internal ObjectStats Stats()
        {
            List<KeyValuePair<StatsType, object>> stats = new List<KeyValuePair<StatsType, object>>();
            void Add(int code, object value) => stats.Add(new KeyValuePair<StatsType, object>((StatsType)code, value));

            Add(StatsCodes.Name, Conn != null ? Conn.Account.Name : Desc.Name);
            Add(StatsCodes.Size, Size);
            if (Conn != null)
            {
                CharRecord ch = Conn.Char;
                // MaximumHP carries the total the HP bar divides by; the mana bar adds MPBoost itself.
                Add(StatsCodes.MaximumHP, ch.MaxHP);
                Add(StatsCodes.HP, ch.HP);
                Add(StatsCodes.MaximumMP, ch.Stats[1]);
                Add(StatsCodes.MP, ch.MP);
                Add(StatsCodes.Level, ch.Level);
                Add(StatsCodes.Experience, ch.Exp);
                Add(StatsCodes.ExperienceGoal, ch.ExpGoal);
                Add(StatsCodes.Silver, Conn.Account.Silver);
                for (int i = 0; i < CharRecord.StatCodes.Length; i++)
                {
                    if (i > 1)
                        Add(CharRecord.StatCodes[i], ch.Stats[i]);
                    Add(CharRecord.BoostCodes[i], ch.Boost(i));
                }
                Add(StatsCodes.Inventory, ItemBytes(ch.Inventory));
            }
            else if (MaxHP > 0)
            {
                Add(StatsCodes.MaximumHP, MaxHP);
                Add(StatsCodes.HP, HP);
            }
            if (Items != null)
                Add(StatsCodes.Inventory, ItemBytes(Items));
            return new ObjectStats { Id = Id, Pos = Pos, Stats = stats.ToArray() };
        }

        /// <summary>
        /// Item.Read's format: a slot count, then per slot a ushort type (0 = empty) followed, for
        /// an item, by soulbound, XP, level, name (BinaryWriter string) and effect.
        /// </summary>
        internal static byte[] ItemBytes(ushort[] slots)
        {
            using (MemoryStream stream = new MemoryStream())
            using (NWriter wtr = new NWriter(stream))
            {
                wtr.Write((byte)slots.Length);
                foreach (ushort type in slots)
                {
                    wtr.Write(type);
                    if (type == 0)
                        continue;
                    wtr.Write(false);
                    wtr.Write((ushort)0);
                    wtr.Write((byte)1);
                    wtr.Write(string.Empty);
                    wtr.Write((byte)0);
                }
                wtr.Flush();
                return stream.ToArray();
            }
        }
    }

    /// <summary>
    /// A world all connected players share: its map, statics and objects, an enemy that wanders
    /// and shoots, bags, timers and the tick that sends NewTick.
    /// </summary>
    internal sealed class World
    {
        internal const int NEXUS = -1;
        internal const int DUNGEON = 1;
        internal const ushort NO_TILE = ushort.MaxValue;
        /// <summary>
        /// Frames stay below this so the client's signed 16-bit length holds them.
        /// </summary>
        internal const int MAX_BODY = 30000;
        private const int SHOOT_RANGE = 6;
        private const int RESPAWN_MS = 8000;
        private const int BAG_RESTOCK_MS = 10000;

        internal static readonly Dictionary<int, World> All = new Dictionary<int, World>();
        private static long nextId = 1;
        private static readonly Random random = new Random();

        internal readonly int Id;
        internal readonly string Name;
        internal readonly ushort[,] Tiles;
        internal readonly List<WorldObject> Statics = new List<WorldObject>();
        internal readonly Dictionary<long, WorldObject> Objects = new Dictionary<long, WorldObject>();
        internal float SpawnX;
        internal float SpawnY;
        private int tickId;
        private long nextSecond;
        private readonly Dictionary<(long, byte), int> enemyShots = new Dictionary<(long, byte), int>();
        private readonly List<(long When, Action Do)> timers = new List<(long, Action)>();

        /// <summary>
        /// Map legend: '#' wall, 'h' half wall, '.' floor, 'r' boulders (no walk), '~' shallow water
        /// (liquid), 'f' flower pot and 't' torch (decor), 'S' spawn, 'P' portal to the Dungeon,
        /// 'N' portal to the Nexus, 'B' loot bag, 'E' Training Golem, 'O' Old Blacksmith. The first
        /// row is the top of the map (highest y); each object stands in the middle of its tile.
        /// </summary>
        private static readonly string[] NexusMap =
        {
            "########################",
            "#......................#",
            "#......................#",
            "#...~~~................#",
            "#...~~~................#",
            "#......................#",
            "#......E...............#",
            "#..............hhh.....#",
            "#.........f.B..........#",
            "#......................#",
            "#......................#",
            "#........O..S..P.......#",
            "#......................#",
            "#...###................#",
            "#.......t.....f.t......#",
            "#......................#",
            "#........rr............#",
            "#........r......~~~....#",
            "#...............~~~....#",
            "#...............~~~....#",
            "#......................#",
            "#......................#",
            "#......................#",
            "########################"
        };

        private static readonly string[] DungeonMap =
        {
            "################",
            "#..............#",
            "#..t........t..#",
            "#..............#",
            "#.......E......#",
            "#..............#",
            "#..............#",
            "#.....hh.hh....#",
            "#..............#",
            "#..............#",
            "#..............#",
            "#..............#",
            "#....N..S......#",
            "#..............#",
            "#..............#",
            "################"
        };

        private World(int id, string name, string floor, string[] map)
        {
            Id = id;
            Name = name;
            Tiles = new ushort[map[0].Length, map.Length];
            for (int row = 0; row < map.Length; row++)
                for (int x = 0; x < map[row].Length; x++)
                {
                    int y = map.Length - 1 - row;
                    char c = map[row][x];
                    Tiles[x, y] = GameData.GroundType(c == 'r' ? "Boulders" : c == '~' ? "Shallow Water" : floor);
                    string statics = c == '#' ? "Stone Wall" : c == 'h' ? "Low Stone Wall" : c == 'f' ? "Flower Pot" : c == 't' ? "Torch" : null;
                    if (statics != null)
                    {
                        // Walls span their tile from its corner; decor stands in its middle.
                        bool wall = c == '#' || c == 'h';
                        Statics.Add(new WorldObject(statics, x + (wall ? 0 : 0.5f), y + (wall ? 0 : 0.5f)) { Id = nextId++ });
                    }
                    float cx = x + 0.5f, cy = y + 0.5f;
                    switch (c)
                    {
                        case 'S': SpawnX = cx; SpawnY = cy; break;
                        case 'P': AddObject(new WorldObject("Dungeon Portal", cx, cy)); break;
                        case 'N': AddObject(new WorldObject("Nexus Portal", cx, cy)); break;
                        case 'O': AddObject(new WorldObject("Old Blacksmith", cx, cy)); break;
                        case 'E': AddEnemy(cx, cy); break;
                        case 'B': AddRestockingBag(cx, cy); break;
                    }
                }
        }

        internal static void Create()
        {
            All[NEXUS] = new World(NEXUS, "Nexus", "Grass", NexusMap);
            All[DUNGEON] = new World(DUNGEON, "Dungeon", "Dungeon Floor", DungeonMap);
        }

        internal int Width => Tiles.GetLength(0);
        internal int Height => Tiles.GetLength(1);

        internal IEnumerable<WorldObject> Players => Objects.Values.Where(x => x.Conn != null).ToList();

        internal void Broadcast(Message msg, WorldObject except = null)
        {
            foreach (WorldObject player in Players)
                if (player != except)
                    player.Conn.Send(msg);
        }

        /// <summary>
        /// Gives the object an id and shows it to the players already in the world.
        /// </summary>
        internal WorldObject AddObject(WorldObject obj)
        {
            obj.Id = nextId++;
            Objects[obj.Id] = obj;
            Broadcast(NewUpdate(new[] { obj.Def() }, new long[0]), obj);
            return obj;
        }

        internal void RemoveObject(WorldObject obj)
        {
            if (Objects.Remove(obj.Id))
                Broadcast(NewUpdate(new ObjectDef[0], new[] { obj.Id }));
        }

        private static Update NewUpdate(ObjectDef[] added, long[] removed, TileData[] tiles = null, ObjectDef[] statics = null) => new Update
        {
            Tiles = tiles ?? new TileData[0],
            NewObjects = added,
            RemovedObjectIds = removed,
            NewStatics = statics ?? new ObjectDef[0],
            RemovedStatics = new IntPosition[0]
        };

        private void AddEnemy(float x, float y)
        {
            WorldObject enemy = new WorldObject("Training Golem", x, y) { MaxHP = 300, HP = 300 };
            enemy.NextShot = Program.Now + 1000;
            AddObject(enemy);
        }

        /// <summary>
        /// The map's own bag: a few items to claim, refilled a while after it is emptied.
        /// </summary>
        private void AddRestockingBag(float x, float y)
        {
            string[] loot = { "Ring of Vigor", "Lucky Charm", "Iron Armor", "Short Bow" };
            AddBag(x, y, loot.Select(GameData.ItemType).ToArray()).HomeX = -1;
        }

        internal WorldObject AddBag(float x, float y, params ushort[] items)
        {
            WorldObject bag = new WorldObject("Loot Bag", x, y) { Items = new ushort[8] };
            Array.Copy(items, bag.Items, Math.Min(items.Length, 8));
            return AddObject(bag);
        }

        /// <summary>
        /// Removes a bag with nothing left in it; the map's own bag (HomeX -1) comes back full.
        /// </summary>
        internal void CheckBag(WorldObject bag)
        {
            if (bag.Items == null || bag.Items.Any(x => x != 0) || !Objects.ContainsKey(bag.Id))
                return;
            RemoveObject(bag);
            if (bag.HomeX == -1)
                After(BAG_RESTOCK_MS, () => AddRestockingBag(bag.X, bag.Y));
        }

        internal void After(int ms, Action action) => timers.Add((Program.Now + ms, action));

        /// <summary>
        /// All tiles, statics and objects for a player entering, split into Updates that each stay
        /// under MAX_BODY. The player's own object comes first in an Update of its own, so an object
        /// the client fails to build cannot keep the player from appearing.
        /// </summary>
        internal List<Update> Snapshot(WorldObject player)
        {
            List<Update> updates = new List<Update>();
            List<TileData> tiles = new List<TileData>();
            for (int x = 0; x < Width; x++)
                for (int y = 0; y < Height; y++)
                    if (Tiles[x, y] != NO_TILE)
                        tiles.Add(new TileData { Tile = Tiles[x, y], X = x, Y = y });
            // A tile is 10 bytes.
            for (int i = 0; i < tiles.Count; i += MAX_BODY / 10 - 10)
                updates.Add(NewUpdate(new ObjectDef[0], new long[0], tiles.Skip(i).Take(MAX_BODY / 10 - 10).ToArray()));
            foreach (List<ObjectDef> part in Split(Statics.Select(x => x.Def()), x => x.Write))
                updates.Add(NewUpdate(new ObjectDef[0], new long[0], null, part.ToArray()));
            updates.Add(NewUpdate(new[] { player.Def() }, new long[0]));
            foreach (List<ObjectDef> part in Split(Objects.Values.Where(x => x != player).Select(x => x.Def()), x => x.Write))
                updates.Add(NewUpdate(part.ToArray(), new long[0]));
            return updates;
        }

        /// <summary>
        /// Groups items so that each group's serialized size stays under MAX_BODY.
        /// </summary>
        internal static IEnumerable<List<T>> Split<T>(IEnumerable<T> items, Func<T, Action<NWriter>> write)
        {
            List<T> part = new List<T>();
            long size = 0;
            foreach (T item in items)
            {
                long itemSize;
                using (MemoryStream stream = new MemoryStream())
                using (NWriter wtr = new NWriter(stream))
                {
                    write(item)(wtr);
                    wtr.Flush();
                    itemSize = stream.Length;
                }
                if (part.Count > 0 && size + itemSize > MAX_BODY - 64)
                {
                    yield return part;
                    part = new List<T>();
                    size = 0;
                }
                part.Add(item);
                size += itemSize;
            }
            if (part.Count > 0)
                yield return part;
        }

        /// <summary>
        /// Damage from a player's shot; a dead enemy leaves the world (Update's removed ids), drops
        /// a bag with an item and comes back after a while.
        /// </summary>
        internal void HitEnemy(WorldObject enemy, int damage, byte bulletId, Connection by)
        {
            enemy.HP = Math.Max(0, enemy.HP - damage);
            bool killed = enemy.HP == 0;
            Broadcast(new Damage
            {
                TargetId = enemy.Id, Effects = ConditionEffects.Nothing, Dmg = (ushort)damage,
                Killed = killed, BulletId = bulletId, ObjectId = by.Player.Id, Pierce = false
            });
            if (!killed)
                return;
            RemoveObject(enemy);
            ushort[] loot = GameData.Items.Keys.ToArray();
            AddBag(enemy.X, enemy.Y, loot[random.Next(loot.Length)]);
            by.OnKill();
            After(RESPAWN_MS, () => AddEnemy(enemy.HomeX, enemy.HomeY));
            // Its bullets still in flight may hit for a moment; then they are forgotten.
            After(3000, () =>
            {
                foreach ((long, byte) key in enemyShots.Keys.Where(x => x.Item1 == enemy.Id).ToList())
                    enemyShots.Remove(key);
            });
        }

        /// <summary>
        /// The damage of an enemy bullet that hit a player, once; 0 if it is not known.
        /// </summary>
        internal int TakeEnemyShot(long owner, byte bulletId) =>
            enemyShots.Remove((owner, bulletId), out int damage) ? damage : 0;

        /// <summary>
        /// Runs due timers, moves and fires the enemies, regenerates the players once a second and
        /// sends every player the objects' current stats in NewTick.
        /// </summary>
        internal void Tick(float tps, float mspt)
        {
            long now = Program.Now;
            foreach ((long When, Action Do) timer in timers.Where(x => x.When <= now).ToList())
            {
                timers.Remove(timer);
                timer.Do();
            }

            foreach (WorldObject enemy in Objects.Values.Where(x => x.Desc.Enemy).ToList())
            {
                double phase = now / 1000.0 * 0.8 + enemy.Id;
                enemy.X = enemy.HomeX + (float)Math.Cos(phase);
                enemy.Y = enemy.HomeY + (float)Math.Sin(phase);
                if (now >= enemy.NextShot)
                    Shoot(enemy, now);
            }

            if (now >= nextSecond)
            {
                nextSecond = now + 1000;
                foreach (WorldObject player in Players)
                {
                    CharRecord ch = player.Conn.Char;
                    ch.HP = Math.Min(ch.MaxHP, ch.HP + 1 + (ch.Stats[5] + ch.Boost(5)) / 10);
                    ch.MP = Math.Min(ch.MaxMP, ch.MP + 1 + (ch.Stats[6] + ch.Boost(6)) / 10);
                }
            }

            List<ObjectStats> statuses = Objects.Values.Select(x => x.Stats()).ToList();
            ushort players = (ushort)Players.Count();
            tickId++;
            foreach (List<ObjectStats> part in Split(statuses, x => x.Write))
                Broadcast(new NewTick
                {
                    TickId = tickId, ServerTime = now, TPS = tps, MSPT = mspt,
                    PlayersInWorld = players, UpdateStatuses = part.ToArray()
                });
        }

        /// <summary>
        /// Three shots spread around the nearest player in range, each bullet's damage kept for
        /// the PlayerHit that reports it.
        /// </summary>
        private void Shoot(WorldObject enemy, long now)
        {
            WorldObject target = Players.Where(x => x.DistSqr(enemy) <= SHOOT_RANGE * SHOOT_RANGE)
                .OrderBy(x => x.DistSqr(enemy)).FirstOrDefault();
            if (target == null)
                return;
            enemy.NextShot = now + 1200;
            JsonItem.CustomProjectile proj = enemy.Desc.Projectiles[0];
            const byte shots = 3;
            const float spread = 0.2f;
            EnemyShoot msg = new EnemyShoot
            {
                OwnerId = enemy.Id, BulletId = enemy.NextBullet, BulletIndex = 0,
                Angle = (float)Math.Atan2(target.Y - enemy.Y, target.X - enemy.X) - spread,
                Damage = (ushort)proj.Damage, NumShots = shots, AngleInc = spread
            };
            for (int i = 0; i < shots; i++)
                enemyShots[(enemy.Id, (byte)(enemy.NextBullet + i))] = proj.Damage;
            enemy.NextBullet += shots;
            Broadcast(msg);
        }
    }
}
