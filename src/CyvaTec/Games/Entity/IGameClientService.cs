/*
 * The client's methods (server to client: replies and pushes); ids in GameClientServiceMethods.
 */
namespace CyvaTec.Games.Entity
{
  public interface IGameClientService
  {
    /// <summary>
    /// Each method has an id in GameClientServiceMethods. GameClientServiceMethodInvoker calls it
    /// with the argument already deserialized from the message bytes.
    /// </summary>
    void LoginResponse(GameLoginResponse req);

    void EnterGameResponse(EnterGameResponse req);

    void NewCharacterResponse(NewCharacterResponse req);

    void ShowError(GameErrorRequest req);

    /// <summary>
    /// These share GameEntityData with the server interface's methods of the same names, so one
    /// layout carries entities in both directions.
    /// </summary>
    void GameEntityCreated(GameEntityData req);

    void GameEntityUpdated(GameEntityData req);

    void ChangeAccountResult(ChangeAccountResponse req);

    void Disconnect(DisconnectionRequest req);

    void SystemMessage(CyvaTec.Games.Entity.SystemMessage req);

    void RollMessage(CyvaTec.Games.Entity.RollMessage req);

    void AccountUpdated(AccountData req);

    void UserUpdated(UserData req);

    void GetMailsResult(GetMailsResponse req);

    void MailCreated(MailData req);

    void MailUpdated(MailData req);

    void MailDeleted(IdMessage req);

    void MailReceived(MailData req);

    /// <summary>
    /// Both bulk results share one argument type. Which method is called is the only sign of which
    /// action took place.
    /// </summary>
    void MailListDeleted(AbstractMailDataListResponse req);

    void MailListReceived(AbstractMailDataListResponse req);
  }
}
