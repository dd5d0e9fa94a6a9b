/*
 * Reply to ChangeAccount: the new account name, or the reason it failed.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class ChangeAccountResponse : ISerializable
  {
    /// <summary>
    /// When field 1 is absent, Success reads as false, because the property keeps its default on a
    /// new object.
    /// </summary>
    public bool Success { get; set; }

    public string Value { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      writer.WriteBoolean(1, this.Success);
      writer.WriteString(2, this.Value);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          // Fields are matched by number, not by order, so Value may arrive before Success.
          // Unknown fields are skipped rather than failing the read.
          case 1:
            this.Success = reader.ReadBoolean();
            break;
          case 2:
            this.Value = reader.ReadString();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
