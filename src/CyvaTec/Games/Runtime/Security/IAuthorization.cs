/*
 * A signed login: account, Unix timestamp (seconds) and token.
 */
namespace CyvaTec.Games.Runtime.Security
{
    public interface IAuthorization
    {
        string Account { get; }

        long Timestamp { get; }

        string Token { get; }
    }
}
