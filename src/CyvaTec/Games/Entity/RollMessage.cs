/*
 * A marquee text and how many times to show it.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class RollMessage : ISerializable
  {
    public string Message { get; set; }

    public int Times { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      writer.WriteString(1, this.Message);
      // A negative Times is sign-extended to 64 bits by WriteInt32, so -1 takes ten bytes after
      // its key.
      writer.WriteInt32(2, this.Times);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            this.Message = reader.ReadString();
            break;
          case 2:
            // ReadInt32 truncates the 64-bit varint to 32 bits, so a negative Times written by
            // WriteInt32 reads back unchanged.
            this.Times = reader.ReadInt32();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
