/*
 * Carries a request to use a portal as a single 64-bit object id. Read and Write handle only that
 * field, so the message body holds nothing else.
 */
using UnityEngine;
using Log = UnityEngine.Debug;

namespace Networking
{
    class UsePortal : Message
    {
        internal long ObjectId { get; set; }

        internal override Message.MessageID ID
        {
            get { return Message.MessageID.USEPORTAL; }
        }

        internal override Message CreateInstance()
        {
            return new UsePortal();
        }

        protected override void Read(NReader rdr)
        {
            ObjectId = rdr.ReadInt64();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(ObjectId);
        }
    }
}
