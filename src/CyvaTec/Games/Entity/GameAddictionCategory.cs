/*
 * Which top-up totals the anti-addiction rule counts: the user's in this game (UserData), or the
 * account's on the platform (AccountData).
 */
namespace CyvaTec.Games.Entity
{
  public enum GameAddictionCategory
  {
    User = 0,
    Account = 1
  }
}
