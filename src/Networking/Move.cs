/*
 * Message whose whole body is one Position, serialized by Position's own Read and Write with
 * nothing before or after it.
 */
using UnityEngine;

namespace Networking
{
    class Move : Message
    {
        internal Position Position { get; set; }

        internal override MessageID ID { get { return MessageID.MOVE; } }
        internal override Message CreateInstance()
        {
            return new Move();
        }
        protected override void Read(NReader rdr)
        {
            Position = Position.Read(rdr);
        }
        protected override void Write(NWriter wtr)
        {
            Position.Write(wtr);
        }
    }
}
