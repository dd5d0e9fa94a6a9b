/*
 * Reply to Login on the game node: account and user top-up totals, the rules and the characters.
 */
using System.Collections.Generic;
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class GameLoginResponse : ISerializable
  {
    public bool Success { get; set; }

    public AccountData Account { get; set; }

    public UserData User { get; set; }

    /// <summary>
    /// Account, User and GameRule are single nested messages. If one never arrives, its property
    /// stays null on a new object.
    /// </summary>
    public GameRuleData GameRule { get; set; }

    /// <summary>
    /// Has no setter and is filled only by ReadFrom.
    /// </summary>
    public List<CharacterData> Characters { get; } = new List<CharacterData>();

    public void WriteTo(ProtoWriter writer)
    {
      writer.WriteBoolean(1, this.Success);
      // Fields 2, 3 and 4 are written as nested messages through WriteMessage. The characters
      // follow as repeated field 5.
      writer.WriteMessage(2, this.Account);
      writer.WriteMessage(3, this.User);
      writer.WriteMessage(4, this.GameRule);
      foreach (CharacterData item in this.Characters)
        writer.WriteMessage(5, item);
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
            this.Account = reader.ReadMessage<AccountData>();
            break;
          case 3:
            this.User = reader.ReadMessage<UserData>();
            break;
          case 4:
            // A second field-4 entry replaces the first GameRule, while field 5 below appends
            // instead.
            this.GameRule = reader.ReadMessage<GameRuleData>();
            break;
          case 5:
            // Each field-5 entry adds one character. For example, three entries give
            // Characters.Count of 3, in wire order.
            this.Characters.Add(reader.ReadMessage<CharacterData>());
            break;
          default:
            reader.SkipField();
            break;
        }
      }
    }
  }
}
