/*
 * Integer tags that tell apart the two protocol message kinds, SMGR and PMGR.
 */
namespace Siemens.Rtls.Configuration.Protocols
{
    public class Types
    {
        public const int SMGR = 0;
        public const int PMGR = 1;
    }
}
