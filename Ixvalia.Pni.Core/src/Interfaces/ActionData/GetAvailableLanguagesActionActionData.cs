/*
 * Holds the available languages in a list created once by the constructor, so callers fill
 * AvilableLanguages rather than replace it.
 */
using System.Collections.Generic;
using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces.ActionData
{
    public class GetAvailableLanguagesActionActionData : BaseModel
    {
        public GetAvailableLanguagesActionActionData()
        {
            AvilableLanguages = new List<UserLanguage>();
        }

        public IList<UserLanguage> AvilableLanguages { get; }
    }
}
