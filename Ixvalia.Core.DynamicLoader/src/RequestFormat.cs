/*
 * One request metadata entry; RequestHandlerDll names the assembly scanned for handlers.
 */
namespace Ixvalia.Core.DynamicLoader;
public class RequestFormat
{
	public string RequestKey { get; set; }
	public string RequestType { get; set; }
	public string RequestTypeDll { get; set; }
	public string RequestHandlerDll { get; set; }
}
