/*
 * Carries one chat line as a message body; Read takes the fields in exactly the order Write puts
 * them out (name, 64-bit object id, name colour, text colour, text), so a change to either order
 * must be made in the other.
 */
namespace Networking
{
    /// <summary>
    /// A chat line. The colours are RGB values shown as hex in rich text.
    /// </summary>
    class Text : Message
    {
        internal string Name { get; set; }
        internal long ObjectId { get; set; }
        internal int NameColor { get; set; }
        internal int TextColor { get; set; }
        internal string Message { get; set; }

        internal override MessageID ID { get { return MessageID.TEXT; } }
        /// <summary>
        /// Returns a new, empty Text that Read then fills from a received body.
        /// </summary>
        internal override Message CreateInstance()
        {
            return new Text();
        }
        protected override void Read(NReader rdr)
        {
            Name = rdr.ReadUTF();
            ObjectId = rdr.ReadInt64();
            NameColor = rdr.ReadInt32();
            TextColor = rdr.ReadInt32();
            Message = rdr.ReadUTF();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.WriteUTF(Name);
            wtr.Write(ObjectId);
            wtr.Write(NameColor);
            wtr.Write(TextColor);
            wtr.WriteUTF(Message);
        }
    }
}
