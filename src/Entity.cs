/*
 * Base for client-side game objects. It holds the server id, description and manager, plus a
 * snapshot of the latest stats. OnUpdate replaces the stats and position and reads HP, MaxHP, Size
 * and Name from the stat list, leaving other keys to subclasses. Values absent from a message keep
 * their previous values, which start at 0 or null.
 */
using System;

internal class Entity : IDisposable
{
    internal readonly long Id;
    internal Position Position { get; private set; }
    internal GameManager Manager { get; private set; }
    internal ObjectStats Stats { get; private set; }
    internal string Name { get; private set; }
    internal int Size { get; private set; }
    internal int HP { get; private set; }
    internal int MaxHP { get; private set; }
    public ObjectDescription ObjectDesc { get; set; }
    internal Entity(long id, ObjectDescription objectDesc, GameManager manager)
    {
        Id = id;
        ObjectDesc = objectDesc;
        Manager = manager;
    }

    /// <summary>
    /// Takes the id and position from the stats but reads none of the stat entries; those arrive
    /// through OnUpdate.
    /// </summary>
    internal Entity(ObjectStats stats, ObjectDescription objectDesc, GameManager manager) : this(stats.Id, objectDesc, manager)
    {
        Stats = stats;
        Position = stats.Pos;
    }

    internal virtual void OnUpdate(ObjectStats stat)
    {
        Stats = stat;
        Position = stat.Pos;

        for (int i = 0; i < stat.Stats.Length; i++)
        {
            object value = stat.Stats[i].Value;
            StatsType key = stat.Stats[i].Key;

            switch (key)
            {
                case StatsType.MaxHP_0:
                    // Values are unboxed straight to int, so these keys must carry boxed ints or
                    // the cast throws.
                    MaxHP = (int)value;
                    break;

                case StatsType.HP_0:
                    HP = (int)value;
                    break;

                case StatsType.Size_0:
                    Size = (int)value;
                    break;

                case StatsType.Name_0:
                    Name = value.ToString();
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Moves only Position; Stats keeps the position from the last update.
    /// </summary>
    internal virtual void OnGoTo(Networking.GoTo packet)
    {
        Position = packet.Position;
    }

    public virtual void Dispose()
    {
    }
}
