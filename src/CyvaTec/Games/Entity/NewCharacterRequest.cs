/*
 * Create a character.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class NewCharacterRequest : ISerializable
  {
    public string Name { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      // WriteString writes nothing for a null Name, so a null Name is read back as null rather
      // than as an empty string.
      writer.WriteString(1, this.Name);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            this.Name = reader.ReadString();
            break;
          default:
            // Fields other than 1 are passed over, so a message that carries extra fields still
            // reads.
            reader.SkipField();
            break;
        }
      }
    }
  }
}
