/*
 * Reply to EnterGame: the character's stored entities and its unread mail count.
 */
using System.Collections.Generic;
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class EnterGameResponse : ISerializable
  {
    public bool Success { get; set; }

    public string ErrMsg { get; set; }

    public long CharacterId { get; set; }

    /// <summary>
    /// Has no setter and is filled only by ReadFrom, which adds one entity for each field-4 entry.
    /// </summary>
    public List<GameEntityData> GameEntities { get; } = new List<GameEntityData>();

    public int UnreadMailCount { get; set; }

    public void WriteTo(ProtoWriter writer)
    {
      writer.WriteBoolean(1, this.Success);
      // Fields are written in number order from 1 to 5. ReadFrom does not depend on that order,
      // because it switches on each header as it comes.
      writer.WriteString(2, this.ErrMsg);
      writer.WriteInt64(3, this.CharacterId);
      // Each entity goes out as its own field-4 message. An empty list writes no field-4 entries,
      // and the reader then leaves GameEntities empty.
      foreach (GameEntityData item in this.GameEntities)
        writer.WriteMessage(4, item);
      writer.WriteInt32(5, this.UnreadMailCount);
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
            this.ErrMsg = reader.ReadString();
            break;
          case 3:
            this.CharacterId = reader.ReadInt64();
            break;
          case 4:
            // A repeated field: three field-4 entries give GameEntities.Count of 3, in wire order.
            this.GameEntities.Add(reader.ReadMessage<GameEntityData>());
            break;
          case 5:
            // If field 5 is absent, UnreadMailCount stays 0 on a new object.
            this.UnreadMailCount = reader.ReadInt32();
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
