/*
 * Messaging contract whose send and login calls return int status codes.
 */
namespace com.dallato.app
{
    public interface IIMService
    {
        int SendMessage(string toUser, string message);
        int Login(string username, string password);
    }
}
