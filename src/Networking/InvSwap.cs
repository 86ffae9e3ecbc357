/*
 * Swap request between two slots, each serialized by ObjectSlot's own Read and Write; the first
 * slot always precedes the second, so swapping the two properties swaps the bytes sent.
 */
namespace Networking
{
    class InvSwap : Message
    {
        internal ObjectSlot SlotObject1 { get; set; }
        internal ObjectSlot SlotObject2 { get; set; }

        internal override MessageID ID { get { return MessageID.INVSWAP; } }
        internal override Message CreateInstance()
        {
            return new InvSwap();
        }
        protected override void Read(NReader rdr)
        {
            SlotObject1 = ObjectSlot.Read(rdr);
            SlotObject2 = ObjectSlot.Read(rdr);
        }
        protected override void Write(NWriter wtr)
        {
            SlotObject1.Write(wtr);
            SlotObject2.Write(wtr);
        }
    }
}
