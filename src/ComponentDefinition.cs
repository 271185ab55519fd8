namespace Microsoft.UltraCam.Core.Managed
{
	public enum ComponentType
	{
		NOT_DEFINED = -1,
		/// <summary>
		/// LIB_UNKNOWN is fixed at 0, and the following members count up from it.
		/// </summary>
		LIB_UNKNOWN = 0,		// Must be 0 valued to prevent all output to neccassarily be 
								// negative values. Such values indicate an unknown and uncategorized
								// to one of the following types given below.
		LIB_WIN,
		LIB_COMMON,
		LIB_DRAVEVEL,
		UM_FRAMEWORK_WORKER,
		UM_FRAMEWORK_COORDINATOR,
		UM_FRAMEWORK_TASKDEFINITION,
		UM_FRAMEWORK_CORE,
		UM_FRAMEWORK_RESOURCEMANAGER_FE,
		UM_PLATFORM_PROCESSING_FE,
		UM_PLATFORM_CORE,
		UM_FRAMEWORK_TASKEXECUTOR
	};

	/// <summary>
	/// Struct that provides the two important pieces of information with regards
	/// to ErrorMessage structuring
	/// </summary>
	/// <remarks>
	/// Should really only contain this info
	/// </remarks>
	public struct ComponentDefinition
	{
		public ComponentType component;
		public int errorSuccess; 
	};
}
