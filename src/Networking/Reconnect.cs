/*
 * Reconnect request: a UTF name, then a 32-bit game id, with Read consuming them in the order
 * Write produces them.
 */
using UnityEngine;

namespace Networking
{
    class Reconnect : Message
    {
        internal string Name { get; set; }
        internal int GameId { get; set; }

        internal override MessageID ID { get { return MessageID.RECONNECT; } }
        internal override Message CreateInstance()
        {
            return new Reconnect();
        }
        protected override void Read(NReader rdr)
        {
            Name = rdr.ReadUTF();
            GameId = rdr.ReadInt32();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.WriteUTF(Name);
            wtr.Write(GameId);
        }
    }
}
