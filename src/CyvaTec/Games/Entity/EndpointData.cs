/*
 * A server address: literal IP and port.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class EndpointData : ISerializable
  {
    public string Address { get; set; }

    /// <summary>
    /// Port travels as a 32-bit int through WriteInt32 and ReadInt32. The value the sender gave is
    /// kept as it is.
    /// </summary>
    public int Port { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      // Address is field 1 and Port is field 2. ReadFrom matches them by number, so the order on
      // the wire does not matter.
      writer.WriteString(1, this.Address);
      writer.WriteInt32(2, this.Port);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            this.Address = reader.ReadString();
            break;
          case 2:
            this.Port = reader.ReadInt32();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
