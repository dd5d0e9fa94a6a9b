/*
 * Method ids of the client's service (server to client), the one table that the client's invoker
 * and the game server both use. The server's ids are in GameServerServiceProxy.
 */
namespace CyvaTec.Games.Entity
{
  public static class GameClientServiceMethods
  {
    public const int LoginResponse = 1;
    public const int EnterGameResponse = 2;
    public const int NewCharacterResponse = 3;
    public const int ShowError = 4;
    public const int GameEntityCreated = 5;
    public const int GameEntityUpdated = 6;
    public const int ChangeAccountResult = 7;
    public const int Disconnect = 8;
    public const int SystemMessage = 9;
    public const int RollMessage = 10;
    public const int AccountUpdated = 11;
    public const int UserUpdated = 12;
    public const int GetMailsResult = 13;
    public const int MailCreated = 14;
    public const int MailUpdated = 15;
    public const int MailDeleted = 16;
    public const int MailReceived = 17;
    public const int MailListDeleted = 18;
    public const int MailListReceived = 19;
  }
}
