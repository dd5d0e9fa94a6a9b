/*
 * The game server's methods (client to server); ids in GameServerServiceProxy.
 */
namespace CyvaTec.Games.Entity
{
  public interface IGameServerService
  {
    /// <summary>
    /// Takes the GameLoginRequest that a LoginResponse carries in its field 4.
    /// </summary>
    void Login(GameLoginRequest req);

    void NewCharacter(NewCharacterRequest req);

    void EnterGame(EnterGameRequest req);

    void CharacterSaveTo(CharacterData req);

    void GameEntityCreated(GameEntityData req);

    void GameEntityUpdated(GameEntityData req);

    void ChangeAccount(ChangeAccountRequest req);

    void GetMails(GetMailsRequest req);

    void ReadMail(IdMessage req);

    void DeleteMail(IdMessage req);

    void ReceiveMail(IdMessage req);

    void DeleteAllMail(DeleteAllMailRequest req);

    /// <summary>
    /// Takes no argument, unlike DeleteAllMail, whose DeleteAllMailRequest has no fields.
    /// </summary>
    void ReceiveAllMail();
  }
}
