/*
 * A call of a service method: the method id and its serialized argument (null when it has none).
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class Message : ISerializable
  {
    public int Method { get; set; }

    public byte[] Argument { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      writer.WriteInt32(1, this.Method);
      writer.WriteBytes(2, this.Argument);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            this.Method = reader.ReadInt32();
            break;
          case 2:
            this.Argument = reader.ReadBytes();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
