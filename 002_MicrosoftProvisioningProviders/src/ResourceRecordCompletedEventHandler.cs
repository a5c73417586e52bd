/*
 * Records when an asynchronous System.Management operation signals completion: Done, shaped as a
 * CompletedEventArgs handler, sets a flag that callers can poll through IsComplete.
 */
using System.Management;

namespace Microsoft.Provisioning.Providers
{
    public class ResourceRecordCompletedEventHandler
    {
        /// <summary>
        /// Nothing resets this flag once Done sets it, so an instance tracks one completion.
        /// </summary>
        private bool _IsComplete = false;

        public void Done(object sender, CompletedEventArgs e)
        {
            _IsComplete = true;
        }

        public bool IsComplete
        {
            get
            {
                return _IsComplete;
            }
        }   

        public ResourceRecordCompletedEventHandler()
        {
        }
    }
}
