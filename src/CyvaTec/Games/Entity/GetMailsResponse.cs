/*
 * A page of mails and the number of mails in all.
 */
using System.Collections.Generic;
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class GetMailsResponse : ISerializable
  {
    /// <summary>
    /// The list is separate from Total. Total comes only from field 2 and is never derived from the
    /// list, so Items.Count can differ from it.
    /// </summary>
    public List<MailData> Items { get; } = new List<MailData>();

    public int Total { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      // Mails are written before Total. ReadFrom matches by field number, so Total may arrive
      // anywhere among the field-1 entries.
      foreach (MailData item in this.Items)
        writer.WriteMessage(1, item);
      writer.WriteInt32(2, this.Total);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            // Each field-1 entry adds one mail, in wire order.
            this.Items.Add(reader.ReadMessage<MailData>());
            break;
          case 2:
            this.Total = reader.ReadInt32();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
