using System.Security.Permissions;

namespace Microsoft.UltraCam.Core.Managed
{
	/// <summary>
	/// Signals the type and state of information that is passed around,
	/// in order to express an error, warning or the valid write or read process.
	/// </summary>
	public enum StatusValue
	{
		STATUS_OK = 0,	// no error
		STATUS_WARNING, // Indicates success but should also convey warning cases
		STATUS_ERROR	// Error
	};

}
