/*
 * Wraps one set of scan parameters, which is fixed when the profile is created.
 */
using Ixvalia.Pni.Discovery.Interfaces;

namespace Ixvalia.Pni.Discovery
{
    public class ScanProfile : IScanProfile
    {
        public ScanProfile(IScanParameters scanParameters)
        {
            ScanParameters = scanParameters;
        }

        public IScanParameters ScanParameters { get; }

    }
}
