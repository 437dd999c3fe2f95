// Stand-in for Lextm.SharpSnmpLib (not served): an SNMP value; callers read it through ToString().
namespace Lextm.SharpSnmpLib
{
    public interface ISnmpData
    {
    }
}
