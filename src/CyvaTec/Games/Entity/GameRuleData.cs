/*
 * Rules of the game: which totals the anti-addiction rule counts, and the most characters.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class GameRuleData : ISerializable
  {
    public GameAddictionCategory AddictionCategory { get; set; }

    public int MaxCharacterCount { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      // The enum goes out as its int value: User is 0 and Account is 1.
      writer.WriteInt32(1, (int) this.AddictionCategory);
      writer.WriteInt32(2, this.MaxCharacterCount);
    }

    public void ReadFrom(ProtoReader reader)
    {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
      {
        switch (field)
        {
          case 1:
            // The int is cast back without a range check, so an unknown number such as 2 is kept
            // as an undefined GameAddictionCategory and not rejected. A missing field leaves User,
            // which is 0.
            this.AddictionCategory = (GameAddictionCategory) reader.ReadInt32();
            break;
          case 2:
            this.MaxCharacterCount = reader.ReadInt32();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
