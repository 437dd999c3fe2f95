/*
 * Request type for a factory reset; declares no members beyond ApiBaseRequest.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.NetworkDiscovery
{
	public class ResetToFactoryRequest : ApiBaseRequest
	{
		public ResetToFactoryRequest() { }
	}
}
