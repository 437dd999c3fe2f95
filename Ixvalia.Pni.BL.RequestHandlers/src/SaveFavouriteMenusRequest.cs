/*
 * Saves the calling user's favourite menus through MediatR. The request payload is converted to a
 * PniUser, the stored record is loaded by the user name in the client context, and only its
 * favourite menus are replaced before it is written back. If no stored user is found, a warning is
 * logged and nothing is saved.
 */
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Logger;

using MediatR;

namespace Ixvalia.Pni.BL.RequestHandlers
{
   public class SaveFavouriteMenusHandler : RequestHandler<SaveFavouriteMenusRequest>
   {
      private readonly IUserManagement _UserManagement;
      private EventLogger _Log;

      public SaveFavouriteMenusHandler( IUserManagement userManagement, ILoggerService loggerService )
      {
         _UserManagement = userManagement;
         // _Log stays null when the logger service or its EventLogger is null, so every later log
         // call uses ?.
         _Log = loggerService?.EventLogger?.ForClass<SaveFavouriteMenusHandler>()
                               .ForScenario( LogScenario.SaveFavouriteMenus ).ForSession( string.Empty );
      }

      protected override void Handle( SaveFavouriteMenusRequest request )
      {

         PniUser userData = ModelConverter.ToModel<PniUser>( request.Data );

         PniUser user = request.ClientContext.UserData;
         PniUser fetchedUser = _UserManagement.GetUserData( user.UserName );

         if (fetchedUser == null)
         {
            _Log?.WarningEvent(LogScenarioEvent.SaveFavouriteMenus_Warning, "Could not fetch User Data");
            return;
         }

         // Only the menus are copied, so other fields in the payload never reach the stored
         // record.
         fetchedUser.UserFavouriteMenus = userData.UserFavouriteMenus;
         
         _UserManagement.UpdateUser( fetchedUser );

         _Log?.InfoEvent( LogScenarioEvent.SaveFavouriteMenus_Updated, "" );
      }
   }

   public class SaveFavouriteMenusRequest : ApiBaseRequest
   {
      public SaveFavouriteMenusRequest( )
      {
      }
   }
}
