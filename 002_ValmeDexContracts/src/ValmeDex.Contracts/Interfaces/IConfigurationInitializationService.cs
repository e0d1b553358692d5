/*
 * Contract for initializing a given object from a NameValueCollection of configuration entries.
 */
using System.Collections.Specialized;

namespace ValmeDex.Contracts.Interfaces
{
    public interface IConfigurationInitializationService
    {
        void Initialize(object dto, NameValueCollection configurationNameValueCollection);
    }
}
