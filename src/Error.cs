/*
 * Shared read-only error definitions, each pairing a numeric code with a message: 0 for no error,
 * 1 for xml file read or write failures, 2 for project file failures.
 */
namespace Microsoft.UltraCam.Core.Managed
   {
   internal static class Error
      {
      internal static readonly Status.ErrorDefinition ERROR_NO_ERROR = new Status.ErrorDefinition
         (0, "No error occurred");
      internal static readonly Status.ErrorDefinition ERROR_XML_FILE = new Status.ErrorDefinition
         (1, "An error occurred while writing to / reading from the xml file");
      internal static readonly Status.ErrorDefinition ERROR_PROJECTFILE = new Status.ErrorDefinition
         (2, "An error occurred while writing to / reading from the project file");
      }
   }
