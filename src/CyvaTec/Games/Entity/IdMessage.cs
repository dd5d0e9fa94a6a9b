/*
 * A single id (a mail's).
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class IdMessage : ISerializable
  {
    /// <summary>
    /// A 64-bit id in field 1. It names a mail in ReadMail, DeleteMail, ReceiveMail and
    /// MailDeleted.
    /// </summary>
    public long Id { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      writer.WriteInt64(1, this.Id);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      // Unknown fields are skipped, and with no field 1 Id stays 0.
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            this.Id = reader.ReadInt64();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
