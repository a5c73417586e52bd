/*
 * Creates a PTR record by setting the inherited _CLASS value to "PTR".
 */
namespace Microsoft.Provisioning.Providers
{
    public class DnsResourceRecord_PTR: DnsResourceRecord
    {
        public DnsResourceRecord_PTR()
        {
            _CLASS = "PTR";
        }
    }
}
