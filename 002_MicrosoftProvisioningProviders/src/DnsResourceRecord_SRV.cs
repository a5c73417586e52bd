/*
 * Creates an SRV record by setting the inherited _CLASS value to "SRV".
 */
namespace Microsoft.Provisioning.Providers
{
    public class DnsResourceRecord_SRV: DnsResourceRecord
    {

        public DnsResourceRecord_SRV()
        {
            _CLASS = "SRV";
        }
    }
}
