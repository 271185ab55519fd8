/*
 * A WCF service contract with one operation that takes a string array of arguments.
 */
using System.ServiceModel;

namespace Microsoft.UltraCam.Core.Managed
{
    [ServiceContract]
    internal interface IWcfSingleInstance
    {
        [OperationContract]
        void ShowApplication(string[] arguments);
    }
}
