/*
 * A mail; AwardString is JSON [{"Type":n,"Count":n}], CreationTimestamp Unix seconds.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class MailData : ISerializable
  {
    public long Id { get; set; }

    public string Title { get; set; }

    public string Content { get; set; }

    /// <summary>
    /// AwardString is carried as a plain string, and nothing here parses or checks it.
    /// </summary>
    public string AwardString { get; set; }

    public MailStatus Status { get; set; }

    /// <summary>
    /// CreationTimestamp is a 64-bit value.
    /// </summary>
    public long CreationTimestamp { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      // The six fields are numbered 1 to 6 in declaration order, matching the cases in ReadFrom.
      writer.WriteInt64(1, this.Id);
      writer.WriteString(2, this.Title);
      writer.WriteString(3, this.Content);
      writer.WriteString(4, this.AwardString);
      // Status goes out as its int: None 0, Read 1, Received 2, Deleted 3. A mail with no field 5
      // reads as None.
      writer.WriteInt32(5, (int) this.Status);
      writer.WriteInt64(6, this.CreationTimestamp);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            this.Id = reader.ReadInt64();
            break;
          case 2:
            this.Title = reader.ReadString();
            break;
          case 3:
            this.Content = reader.ReadString();
            break;
          case 4:
            this.AwardString = reader.ReadString();
            break;
          case 5:
            // Cast back without a range check, so a number such as 4 is kept as an undefined
            // MailStatus.
            this.Status = (MailStatus) reader.ReadInt32();
            break;
          case 6:
            this.CreationTimestamp = reader.ReadInt64();
            break;
          // Unknown fields are skipped, and a field sent twice keeps its later value.
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
