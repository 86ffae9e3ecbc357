/*
 * Checks the message wire format without a connection: each message is written into a byte buffer
 * and, where needed, read back into a fresh instance. The frame starts with a two-byte length read
 * high byte first and a message id byte, so bodies begin at offset 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Networking;
using Xunit;

public class ProtocolTests
{
    /// <summary>
    /// Writes a message in its frame and reads the body back through a fresh instance.
    /// </summary>
    internal static T RoundTrip<T>(T message, out int length, out byte id) where T : Message
    {
        byte[] buffer = new byte[NetworkHandler.BUFFER_SIZE];
        int written = message.Write(buffer);
        // The high byte comes first, so header bytes 0x00 0x3E give 62.
        length = (buffer[0] << 8) | buffer[1];
        id = buffer[2];
        // A new instance from CreateInstance holds none of the written fields, so every value
        // asserted was truly read from the bytes.
        var copy = (T)message.CreateInstance();
        copy.Read(buffer.Skip(3).Take(written - 3).ToArray());
        return copy;
    }

    [Fact]
    public void NewTickCarriesStringAndByteArrayStats()
    {
        byte[] inventory = { 2, 0, 0, 0, 0 };
        var tick = new NewTick
        {
            TickId = 7,
            ServerTime = 1234567890123L,
            TPS = 5f,
            MSPT = 200f,
            PlayersInWorld = 3,
            UpdateStatuses = new[]
            {
                new ObjectStats
                {
                    Id = 42,
                    Pos = new Position(10.5f, -3.25f),
                    Stats = new[]
                    {
                        new KeyValuePair<StatsType, object>(StatsType.Name_0, "alice"),
                        new KeyValuePair<StatsType, object>(StatsType.Inventory, inventory),
                        new KeyValuePair<StatsType, object>(StatsType.HP_0, 95)
                    }
                }
            }
        };

        NewTick read = RoundTrip(tick, out int length, out byte id);

        Assert.Equal((byte)Message.MessageID.NEWTICK, id);
        // The bracketed sums line up with the three stats: the five-letter name and the five
        // inventory bytes each take 1 + 2 + 5, and the int HP takes 1 + 4.
        Assert.Equal(4 + 8 + 4 + 4 + 2 + 2 + 8 + 8 + 1 + (1 + 2 + 5) + (1 + 2 + 5) + (1 + 4), length);
        Assert.Equal(7, read.TickId);
        Assert.Equal(1234567890123L, read.ServerTime);
        Assert.Equal(200f, read.MSPT);
        Assert.Equal(3, read.PlayersInWorld);
        ObjectStats stats = Assert.Single(read.UpdateStatuses);
        Assert.Equal(42, stats.Id);
        Assert.Equal(new Position(10.5f, -3.25f), stats.Pos);
        Assert.Equal("alice", stats.Stats[0].Value);
        Assert.Equal(inventory, stats.Stats[1].Value);
        Assert.Equal(95, stats.Stats[2].Value);
    }

    [Fact]
    public void FloatsGoOutInNetworkOrderLikeIntsAndDoubles()
    {
        byte[] buffer = new byte[64];
        new PlayerShoot { BulletId = 1, Position = new Position(1f, -2f), Angle = 0.5f }.Write(buffer);

        // After the three header bytes come BulletId 1 as one byte, then 1f as 3F 80 00 00, -2f as
        // C0 00 00 00 and 0.5f as 3F 00 00 00, each high byte first.
        Assert.Equal(new byte[] { 1, 0x3F, 0x80, 0, 0, 0xC0, 0, 0, 0, 0x3F, 0, 0, 0 }, buffer.Skip(3).Take(13));
    }

    [Fact]
    public void DamageCarriesEveryConditionEffectBit()
    {
        // Bits 0, 2, 33 and 63 reach both halves of the 64-bit value, including its top bit.
        var effects = (ConditionEffects)(1UL | 1UL << 2 | 1UL << 33 | 1UL << 63);

        Damage read = RoundTrip(new Damage { TargetId = 5, Effects = effects, Dmg = 40 }, out int length, out _);

        Assert.Equal(8 + 1 + 4 + 2 + 1 + 1 + 8 + 1, length);
        Assert.Equal(effects, read.Effects);
        Assert.Equal(40, read.Dmg);
    }

    /// <summary>
    /// REBIRTH has no entry in QuestDict, so a list of only that quest is written as no quests.
    /// </summary>
    [Fact]
    public void QuestCompleteKeepsTheDailyExpiryAndEndsAtAnEmptyQuestList()
    {
        var expire = new DateTime(2026, 12, 15, 0, 0, 0, DateTimeKind.Utc);
        var daily = new[] { new DailyQuestState(DailyQuestState.DailyQuests.FINISH_10_DUNGEON, 3, expire) };
        QuestComplete read = RoundTrip(new QuestComplete { Text = "done", Quests = new[] { new QuestState(QuestState.Quests.KILL_ENEMY, 1) }, DailyQuests = daily }, out _, out _);
        // The expiry must come back equal and still marked as UTC.
        Assert.Equal(expire, read.DailyQuests.Single().ExpireTime);
        Assert.Equal(DateTimeKind.Utc, read.DailyQuests.Single().ExpireTime.Kind);

        read = RoundTrip(new QuestComplete { Text = "done", Quests = new[] { new QuestState(QuestState.Quests.REBIRTH, 1) }, DailyQuests = daily }, out int length, out _);
        // With no quests written, the daily quests that were given are not carried and come back
        // null.
        Assert.Equal(1 + 2 + 4 + 1, length);
        Assert.Null(read.DailyQuests);
    }
}
