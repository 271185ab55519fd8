/*
 * Receives change notifications, either bare or carrying the changed object's data.
 */
namespace Microsoft.UltraCam.Core.Managed.Observer
{
    public interface IObjectObserver<ObervableObject>
    {
        void Changed();
        void Changed(ObervableObject data);
    }
}
