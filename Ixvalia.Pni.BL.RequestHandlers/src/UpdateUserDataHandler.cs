/*
 * Handles a MediatR request by converting its payload to a PniUser and passing it directly to the
 * user-management service for update.
 */
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;

using MediatR;

namespace Ixvalia.Pni.BL.RequestHandlers
{
   public class UpdateUserDataRequest : ApiBaseRequest
   {
      public UpdateUserDataRequest() { }
   }

   public class UpdateUserDataRequestHandler : RequestHandler<UpdateUserDataRequest>
   {
      private readonly IUserManagement _UserManagement;

      public UpdateUserDataRequestHandler( IUserManagement userManagement )
      {
         _UserManagement = userManagement;
      }

      protected override void Handle( UpdateUserDataRequest request )
      {
         PniUser user = ModelConverter.ToModel<PniUser>( request.Data );
         // The whole converted user goes to UpdateUser, with every payload field and without first
         // loading the stored record.
         _UserManagement.UpdateUser(user);
      }
   }
}
