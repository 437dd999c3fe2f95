/*
 * Carries a selected language as an integer, with a flag for requests made at application startup.
 */
using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces.ActionData
{
    public class UserLanguageActionData : BaseModel
    {
        public int UserLanguage { get; set; }

        public bool IsOnAppStartup { get; set; }
    }
}
