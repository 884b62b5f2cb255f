/*
 * Contract for a hashing service that takes a string and returns a string.
 */
namespace com.dallato.app
{
    public interface ICryptography
    {
        string Md532(string str);
    }
}
