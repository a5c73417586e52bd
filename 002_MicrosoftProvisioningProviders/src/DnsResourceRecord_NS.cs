/*
 * Creates an NS record by setting the inherited _CLASS value to "NS".
 */
namespace Microsoft.Provisioning.Providers
{
    public class DnsResourceRecord_NS: DnsResourceRecord
    {
        public DnsResourceRecord_NS()
        {
            _CLASS = "NS";
        }
    }
}
