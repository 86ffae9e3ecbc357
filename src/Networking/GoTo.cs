/*
 * Moves an object: a 64-bit object id followed by a Position, whose own Read and Write methods
 * define its nested layout inside this body.
 */
using UnityEngine;

namespace Networking
{
    class GoTo : Message
    {
        internal long ObjectId { get; set; }
        internal Position Position { get; set; }

        internal override MessageID ID { get { return MessageID.GOTO; } }
        internal override Message CreateInstance()
        {
            return new GoTo();
        }
        protected override void Read(NReader rdr)
        {
            ObjectId = rdr.ReadInt64();
            Position = Position.Read(rdr);
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(ObjectId);
            Position.Write(wtr);
        }
    }
}
