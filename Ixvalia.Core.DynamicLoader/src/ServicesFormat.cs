/*
 * One service registration entry: the assemblies and type names for the service and its
 * implementation, plus a lifetime read from JSON by its enum name.
 */
using Ixvalia.Pni.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace Ixvalia.Core.DynamicLoader;
public class ServicesFormat
{
	public string ServiceType { get; set; }
	public string ServiceTypeDll { get; set; }
	public string ImplementationType { get; set; }
	public string ImplementationTypeDll { get; set; }
	[JsonConverter(typeof(StringEnumConverter))]
	public ServiceLifeTime Lifetime { get; set; }
}
