/*
 * String keys naming the kinds of request a client can send: login, prerequisite check and
 * install, system language, node scan and scan interfaces.
 */
namespace Ixvalia.Pni.RequestProcessor
{
    public class RequestIdentifiers
    {
        public const string AuthenticateClient = "pnikey-login";
        public const string CheckPreRequisites = "pnikey-check-prereq";
        public const string InstallRequisites = "pnikey-install-prereq";
        public const string GetSystemLanguage = "pnikey-get-system-language";
        public const string ScanNodes = "req-nodescan";
        public const string ScanInterfaces = "req-get-scan_interfaces";
    }
}
