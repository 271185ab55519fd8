/*
 * Lets a native-type wrapper report disposal and switch lifetime management on or off.
 */
namespace Microsoft.UltraCam.Core.Managed.Interop
{
    public interface INativeTypeWrapper
    {
        #region Public Properties

        bool ManageLifetime { get; set; }

        bool IsDisposed { get; }

        #endregion
    }
}
