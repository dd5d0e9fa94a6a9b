/*
 * Reply to NewCharacter.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class NewCharacterResponse : ISerializable
  {
    public bool Success { get; set; }

    public CharacterData Character { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      // Success is always written; false goes out as its key followed by a single zero byte.
      writer.WriteBoolean(1, this.Success);
      // WriteMessage writes nothing for a null Character, so the field is absent and ReadFrom
      // leaves Character null.
      writer.WriteMessage(2, this.Character);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            this.Success = reader.ReadBoolean();
            break;
          case 2:
            // ReadMessage limits the reader to the sub-message's length and throws unless
            // CharacterData consumed exactly that many bytes.
            this.Character = reader.ReadMessage<CharacterData>();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
