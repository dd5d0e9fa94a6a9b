/*
 * The server closes the session, with a reason.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class DisconnectionRequest : ISerializable
  {
    public string Message { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      // The layout is a single string as field 1, the same as GameErrorRequest. The receiver tells
      // the two apart only by the method id.
      writer.WriteString(1, this.Message);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      // The loop stops at a header of zero or less. With no field 1, Message stays null on a new
      // object.
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            this.Message = reader.ReadString();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
