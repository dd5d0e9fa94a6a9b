/*
 * The mails a bulk receive or delete changed.
 */
using System.Collections.Generic;
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class AbstractMailDataListResponse : ISerializable
  {
    /// <summary>
    /// Items can never be swapped for another list, since it has no setter. ReadFrom only appends
    /// to it, so reading into an object that already holds mails adds to them and does not clear
    /// them.
    /// </summary>
    public List<MailData> Items { get; } = new List<MailData>();

    public void WriteTo(ProtoWriter writer)
    {
      foreach (MailData item in this.Items)
        writer.WriteMessage(1, item);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          // Each field-1 entry becomes one more mail, so three mails arrive as three field-1
          // entries and keep their wire order. Any other field is skipped.
          case 1:
            this.Items.Add(reader.ReadMessage<MailData>());
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
