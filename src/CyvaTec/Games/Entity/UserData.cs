/*
 * Top-up totals of the user in this game.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class UserData : ISerializable
  {
    public int PayMoneyOfDay { get; set; }

    public int PayMoneyOfMonth { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      // Both totals are written even when 0, each as its key plus one zero byte.
      writer.WriteInt32(1, this.PayMoneyOfDay);
      writer.WriteInt32(2, this.PayMoneyOfMonth);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            // A field 1 or 2 sent with a wire type other than varint makes ReadInt32 throw
            // InvalidDataException instead of being skipped.
            this.PayMoneyOfDay = reader.ReadInt32();
            break;
          case 2:
            this.PayMoneyOfMonth = reader.ReadInt32();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
