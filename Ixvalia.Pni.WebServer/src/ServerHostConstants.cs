/*
 * Holds the client method name that hub pushes are sent to.
 */
namespace Ixvalia.Pni.WebServer
{
    public class ServerHostConstants
    {
        public const string ClientReceiveMethod = "ReceiveMessage";
    }
}
