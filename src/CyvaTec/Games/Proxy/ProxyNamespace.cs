/*
 * The namespace StartPanel imports; nothing is taken from it.
 */
namespace CyvaTec.Games.Proxy
{
}
