/*
 * A mail's state, in order: unread, read, award received, deleted.
 */
namespace CyvaTec.Games.Entity
{
  public enum MailStatus
  {
    None = 0,
    Read = 1,
    Received = 2,
    Deleted = 3
  }
}
