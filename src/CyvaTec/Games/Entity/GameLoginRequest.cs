/*
 * Login on the game node, handed over by the login node. Its authorization travels as a
 * sub-message: 1 Account, 2 Timestamp, 3 Token.
 */
using CyvaTec.Games.Runtime.Security;
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class GameLoginRequest : ISerializable
  {
    /// <summary>
    /// On read, this is always rebuilt as a new Authorization from the three nested fields,
    /// whatever type the sender's instance had.
    /// </summary>
    public IAuthorization Authorization { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      // With no Authorization nothing is written at all. The reader then sees an empty message and
      // leaves Authorization as it was, which is null on a new object.
      if (this.Authorization == null)
        return;
      // StartSubItem opens field 1 and returns the token that EndSubItem needs to close it. The
      // numbers 1 to 3 written in between belong to the nested message, so they do not clash with
      // the outer field 1.
      SubItemToken token = writer.StartSubItem(1);
      writer.WriteString(1, this.Authorization.Account);
      writer.WriteInt64(2, this.Authorization.Timestamp);
      writer.WriteString(3, this.Authorization.Token);
      writer.EndSubItem(token);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            this.Authorization = GameLoginRequest.ReadAuthorization(reader);
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }

    /// <summary>
    /// Must be called right after a field-1 header. It opens the nested message, reads Account,
    /// Timestamp and Token in any order, and skips other fields. A missing one stays null or 0.
    /// </summary>
    private static IAuthorization ReadAuthorization(ProtoReader reader)
    {
      SubItemToken token = reader.StartSubItem();
      string account = null;
      long timestamp = 0L;
      string value = null;
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            account = reader.ReadString();
            break;
          case 2:
            timestamp = reader.ReadInt64();
            break;
          case 3:
            value = reader.ReadString();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
      // EndSubItem with the token from StartSubItem ends the nested read, so the caller's loop
      // goes on with the outer message's next field.
      reader.EndSubItem(token);
      return new CyvaTec.Games.Runtime.Security.Authorization(account, timestamp, value);
    }
  }
}
