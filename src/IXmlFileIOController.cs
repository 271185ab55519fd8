/*
 * Writes an object to an XML file or reads one from it using a given serializer, returning a
 * Status.
 */
namespace Microsoft.UltraCam.Core.Managed
{
	public interface IXmlFileIOController<DataType, ImportExportXmlType>
	{
		///////////////////////
		// public interface //
		/////////////////////

		Status WriteToFile(string absolutePath, DataType objectToWrite, ImportExportXmlType serializer);

		/// <summary>
		/// Both the object and fileCreator are passed by ref, so the read can fill them in for the
		/// caller.
		/// </summary>
		Status ReadFromFile(string absolutePath, ref DataType objectToRead,
							  ImportExportXmlType deserializer, ref string fileCreator);
	}
}
