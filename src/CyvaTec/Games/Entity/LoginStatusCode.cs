/*
 * Result of the stage-1 login.
 */
namespace CyvaTec.Games.Entity
{
  public enum LoginStatusCode
  {
    OK = 0,
    NotOpen = 1,
    Forbidden = 2
  }
}
