/*
 * Base of every network message. It registers one instance per concrete subclass, frames
 * serialized bodies with a length-and-id header, and parses bodies back into fields. Subclasses
 * supply ID, CreateInstance and the protected Read and Write. The public Read(byte[]) and
 * Write(byte[]) wrap those in memory streams. InitMessagePackets must run before Packets is
 * consulted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Networking
{
    internal abstract class Message
    {
        /// <summary>
        /// Write casts the id to a byte, so values must stay within 255. Members without a value
        /// count up from the previous one, so FAILURE is 0 and TIMECHECK through POLISH_ITEMS are
        /// 174 to 178.
        /// </summary>
        internal enum MessageID
        {
            FAILURE,
            CREATE_SUCCESS = 58,
            CREATE = 48,
            PLAYERSHOOT = 41,
            MOVE = 24,
            PLAYERTEXT = 9,
            TEXT = 34,
            SERVERPLAYERSHOOT = 1,
            DAMAGE = 52,
            UPDATE = 44,
            NOTIFICATION = 20,
            NEWTICK = 31,
            INVSWAP = 64,
            USEITEM = 3,
            SHOWEFFECT = 78,
            HELLO = 86,
            GOTO = 92,
            INVDROP = 97,
            RECONNECT = 68,
            MAPINFO = 28,
            LOAD = 63,
            SETCONDITION = 36,
            TELEPORT = 5,
            USEPORTAL = 23,
            DEATH = 12,
            BUY = 77,
            RESULT = 56,
            AOE = 7,
            PLAYERHIT = 37,
            ENEMYHIT = 94,
            OTHERHIT = 6,
            SQUAREHIT = 59,
            EDITACCOUNTLIST = 87,
            ACCOUNTLIST = 53,
            QUESTOBJID = 4,
            NAMERESULT = 62,
            CREATEGUILD = 11,
            GUILDRESULT = 95,
            GUILDREMOVE = 75,
            GUILDINVITE = 85,
            ALLYSHOOT = 49,
            ENEMYSHOOT = 90,
            REQUESTTRADE = 82,
            TRADEREQUESTED = 51,
            TRADESTART = 74,
            CHANGETRADE = 101,
            TRADECHANGED = 38,
            ACCEPTTRADE = 26,
            CANCELTRADE = 22,
            TRADEDONE = 35,
            TRADEACCEPTED = 100,
            ESCAPE = 16,
            INVITEDTOGUILD = 14,
            JOINGUILD = 67,
            CHANGEGUILDRANK = 81,
            PLAYSOUND = 17,
            RESKIN = 46,
            SWITCH_MUSIC = 150,
            QUEST_COMPLETE = 160,

            //Gambling
            REQUESTGAMBLE = 162,
            GAMBLEREQUESTED = 163,
            GAMBLESTART = 164,
            CHANGEGAMBLE = 165,
            GAMBLECHANGED = 166,
            GAMBLECONFIRMED = 167,
            CANCELGAMBLE = 168,
            GAMBLECANCELLED = 169,
            GAMBLEDONE = 170,
            CONFIRMGAMBLE = 171,

            PING = 8,
            PONG = 173,
            TIMECHECK,
            SERVERTIME,

            //Inventory
            INVCLAIM,
            INVVAULT,

            //Polish Items
            POLISH_ITEMS,
        }

        /// <summary>
        /// Filled by InitMessagePackets with one instance per message type, keyed by that
        /// instance's ID.
        /// </summary>
        internal static Dictionary<MessageID, Message> Packets = new Dictionary<MessageID, Message>();
        internal abstract MessageID ID { get; }

        internal static void InitMessagePackets()
        {
            Type packetBase = typeof(Message);
            // Selects every concrete subclass in the assembly that holds Message; the base type
            // itself is excluded.
            var packets = from x in packetBase.Assembly.GetTypes()
                          where packetBase.IsAssignableFrom(x) && x != packetBase &&
                          !x.IsAbstract && packetBase.IsAssignableFrom(x)
                          select x;
            int count = 0;
            foreach (var i in packets)
            {
                // Activator needs a public parameterless constructor, which each subclass here
                // gets by default.
                var p = (Message)Activator.CreateInstance(i);
                count++;
                // Dictionary.Add throws if two types share an ID, and also on a second call to
                // this method, since the keys would repeat.
                Packets.Add(p.ID, p);
            }
            UnityEngine.Debug.Log("Packets: " + count);
        }

        internal abstract Message CreateInstance();
        protected abstract void Read(NReader rdr);
        protected abstract void Write(NWriter wtr);

        /// <summary>
        /// Expects only the body, without the header, and dispatches to the subclass's Read.
        /// </summary>
        internal void Read(byte[] body)
        {
            Read(new NReader(new MemoryStream(body)));
        }

        /// <summary>
        /// Serializes into a temporary stream first, so the body length is known before the header
        /// is written.
        /// </summary>
        internal int Write(byte[] buff)
        {
            MemoryStream strm = new MemoryStream();
            NWriter wtr = new NWriter(strm);
            Write(wtr);
            byte[] body = strm.ToArray();
            strm.Dispose();
            wtr.Dispose();

            // The stream over buff has a fixed size and cannot grow. buff must therefore hold at
            // least the body length plus HEADER_SIZE bytes, or the constructor throws.
            MemoryStream strm2 = new MemoryStream(buff, 0, body.Length + NetworkHandler.HEADER_SIZE);
            wtr = new NWriter(strm2);
            // The header is the body length as a UInt16, then the ID as a byte. For example, a
            // 9-byte body is sent as 9, the ID, then the 9 bytes, and the method returns 9 plus
            // HEADER_SIZE.
            wtr.Write((ushort)body.Length);
            wtr.Write((byte)ID);
            wtr.Write(body);
            strm2.Dispose();
            wtr.Dispose();
            return body.Length + NetworkHandler.HEADER_SIZE;
        }

        /// <summary>
        /// Builds text such as {Name: value, Name: value} by reflection; GetProperties() with no
        /// binding flags returns only public properties.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{");
            PropertyInfo[] props = base.GetType().GetProperties();
            for (int i = 0; i < props.Length; i++)
            {
                if (i != 0) sb.Append(", ");
                sb.AppendFormat("{0}: {1}", props[i].Name, props[i].GetValue(this, null));
            }
            sb.Append("}");
            return sb.ToString();
        }
    }
}
