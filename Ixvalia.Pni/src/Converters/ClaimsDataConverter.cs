/*
 * Moves a PniUser's user name into and out of a claim list. LoadUserData appends one "UserName"
 * claim and returns the same list so calls can be chained. GetUserData builds a new PniUser from
 * whatever claims it is given.
 */
using System.Collections.Generic;
using System.Security.Claims;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.Converters
{
    public static class ClaimsDataConverter
    {
        private const string UserNameType = "UserName";

        public static IList<Claim> LoadUserData(this IList<Claim> claimsData, PniUser pniUserData)
        {
            claimsData.Add(new Claim(UserNameType, pniUserData.UserName));

            return claimsData;
        }

        public static PniUser GetUserData(this IEnumerable<Claim> claimsData)
        {
            var mgtAuthenticatedUser = new PniUser();

            foreach (var item in claimsData)
            {
                // The type match is ordinal and case-sensitive. If several UserName claims are
                // present, the last one wins; if there are none, the user keeps its default
                // UserName.
                if (item.Type.Equals(UserNameType))
                {
                    mgtAuthenticatedUser.UserName = item.Value;
                }
            }

            return mgtAuthenticatedUser;
        }
    }
}
