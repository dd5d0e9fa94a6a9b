/*
 * A character (role) of the account.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class CharacterData : ISerializable
  {
    /// <summary>
    /// Id is carried as a 64-bit integer through WriteInt64 and ReadInt64. This is the same width
    /// as the id that EnterGameRequest sends.
    /// </summary>
    public long Id { get; set; }

    public string Name { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      writer.WriteInt64(1, this.Id);
      writer.WriteString(2, this.Name);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      // Unknown fields fall to SkipField, so a sender that adds fields stays readable here.
      // Missing fields leave 0 and null.
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            this.Id = reader.ReadInt64();
            break;
          case 2:
            this.Name = reader.ReadString();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
