/*
 * Client credentials (ClientCredentials); nothing is called through the interface.
 */
namespace CyvaTec.Games.Runtime.Security
{
    public interface IClientCredentials
    {
    }
}
