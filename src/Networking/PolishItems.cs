/*
 * Carries a single 64-bit id, held in a field rather than a property as in the other messages.
 */
namespace Networking
{
    class PolishItems : Message
    {
        internal long BlacksmithId;

        internal override MessageID ID { get { return MessageID.POLISH_ITEMS; } }
        internal override Message CreateInstance()
        {
            return new PolishItems();
        }
        protected override void Read(NReader rdr)
        {
            BlacksmithId = rdr.ReadInt64();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(BlacksmithId);
        }
    }
}
