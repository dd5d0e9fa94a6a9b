/*
 * A named piece of the save (JSON text) stored on the server.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class GameEntityData : ISerializable
  {
    public string Name { get; set; }

    /// <summary>
    /// Content is passed on as one opaque string, and this class neither parses nor checks it.
    /// </summary>
    public string Content { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      // Name is field 1 and Content is field 2, matching ReadFrom. Unknown fields are skipped on
      // read, and a missing field leaves null on a new object.
      writer.WriteString(1, this.Name);
      writer.WriteString(2, this.Content);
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
          case 2:
            this.Content = reader.ReadString();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
