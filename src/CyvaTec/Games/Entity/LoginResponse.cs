/*
 * Stage-1 login reply: status, the game node to connect to, and the login to send there.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class LoginResponse : ISerializable
  {
    /// <summary>
    /// Sent as its int value: OK is 0, NotOpen is 1 and Forbidden is 2. If the field is absent, the
    /// code reads as OK, because 0 is the default.
    /// </summary>
    public LoginStatusCode ErrCode { get; set; }

    public string ErrMsg { get; set; }

    public EndpointData Endpoint { get; set; }

    /// <summary>
    /// Nested as field 4 and read by GameLoginRequest.ReadFrom. That method opens a further nested
    /// message for the authorization, so the token sits two levels below this message.
    /// </summary>
    public GameLoginRequest GameLoginRequest { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      writer.WriteInt32(1, (int) this.ErrCode);
      writer.WriteString(2, this.ErrMsg);
      writer.WriteMessage(3, this.Endpoint);
      writer.WriteMessage(4, this.GameLoginRequest);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            // Cast back without a range check, so an unknown code such as 3 is kept as it is.
            this.ErrCode = (LoginStatusCode) reader.ReadInt32();
            break;
          case 2:
            this.ErrMsg = reader.ReadString();
            break;
          case 3:
            this.Endpoint = reader.ReadMessage<EndpointData>();
            break;
          case 4:
            this.GameLoginRequest = reader.ReadMessage<GameLoginRequest>();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
