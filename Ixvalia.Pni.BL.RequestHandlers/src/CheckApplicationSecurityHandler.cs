using MediatR;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    ///     Request Handler to get application security information
    /// </summary>
    public class CheckApplicationSecurityHandler : RequestHandler<CheckApplicationSecurityRequest>
    {
        /// <summary>
        /// Does nothing and sends no notification back to the client context.
        /// </summary>
        protected override void Handle(CheckApplicationSecurityRequest request)
        {
        }
    }
}
