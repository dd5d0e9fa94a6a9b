/*
 * Bind the account to another login name, with a birth timestamp.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class ChangeAccountRequest : ISerializable
  {
    public string Name { get; set; }

    public long BirthTimestamp { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      // Name is field 1 and BirthTimestamp is field 2, the same numbers ReadFrom switches on. The
      // timestamp goes out as a 64-bit value.
      writer.WriteString(1, this.Name);
      writer.WriteInt64(2, this.BirthTimestamp);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          // Each case overwrites its property, so if a field appears twice the later value wins. A
          // field that is missing leaves null or 0 on a new object.
          case 1:
            this.Name = reader.ReadString();
            break;
          case 2:
            this.BirthTimestamp = reader.ReadInt64();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
