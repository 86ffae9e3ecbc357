/*
 * Carries a server failure as an error code and a text, read and written in the same order: a
 * big-endian int32, then UTF-8 text with a 16-bit byte-count prefix.
 */
namespace Networking
{
    /// <summary>
    /// ErrorId 0 carries a plain description; ErrorId 8 carries a JSON one (see FailureHandler).
    /// </summary>
    class Failure : Message
    {
        internal int ErrorId { get; set; }
        internal string ErrorDescription { get; set; }

        internal override MessageID ID { get { return MessageID.FAILURE; } }
        internal override Message CreateInstance()
        {
            return new Failure();
        }
        protected override void Read(NReader rdr)
        {
            // Read must keep Write's field order, or both fields are misread.
            ErrorId = rdr.ReadInt32();
            ErrorDescription = rdr.ReadUTF();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(ErrorId);
            wtr.WriteUTF(ErrorDescription);
        }
    }
}
