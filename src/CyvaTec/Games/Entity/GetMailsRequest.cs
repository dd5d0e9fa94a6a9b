/*
 * Ask for a page of mails.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class GetMailsRequest : ISerializable
  {
    /// <summary>
    /// Index and Count are plain ints sent as they are, and this class places no bounds on either.
    /// </summary>
    public int Index { get; set; }

    public int Count { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      // Index is field 1 and Count is field 2. Missing fields read as 0 and unknown ones are
      // skipped.
      writer.WriteInt32(1, this.Index);
      writer.WriteInt32(2, this.Count);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            this.Index = reader.ReadInt32();
            break;
          case 2:
            this.Count = reader.ReadInt32();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
