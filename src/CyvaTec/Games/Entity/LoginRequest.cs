/*
 * Stage-1 login sent raw to the login node.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class LoginRequest : ISerializable
  {
    public int GameId { get; set; }

    public string Name { get; set; }

    public long Timestamp { get; set; }

    public string Token { get; set; }

    /// <summary>
    /// When field 5 is absent, IsVisitor reads as false on a new object.
    /// </summary>
    public bool IsVisitor { get; set; }

    public long BirthTimestamp { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      // The six fields are numbered 1 to 6 in declaration order, and ReadFrom uses the same
      // numbers. Renumbering one method alone moves a value into the wrong property or into the
      // skipped default branch.
      writer.WriteInt32(1, this.GameId);
      writer.WriteString(2, this.Name);
      // Timestamp and BirthTimestamp are both 64-bit, while GameId is 32-bit.
      writer.WriteInt64(3, this.Timestamp);
      writer.WriteString(4, this.Token);
      writer.WriteBoolean(5, this.IsVisitor);
      writer.WriteInt64(6, this.BirthTimestamp);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      // Fields may arrive in any order. A repeated field keeps its last value, and missing ones
      // stay at 0, null or false.
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            this.GameId = reader.ReadInt32();
            break;
          case 2:
            this.Name = reader.ReadString();
            break;
          case 3:
            this.Timestamp = reader.ReadInt64();
            break;
          case 4:
            this.Token = reader.ReadString();
            break;
          case 5:
            this.IsVisitor = reader.ReadBoolean();
            break;
          case 6:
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
