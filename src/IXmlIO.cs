using System.Xml;

namespace Microsoft.UltraCam.Core.Managed
{
	// Interface for the process of reading and writing XML files.
	public interface IXmlIO<DataType>
	{
		Status WriteToFile(DataType objectToWrite, XmlNode parentNode);

		Status ReadFromFile(DataType objectToRead, XmlNode containingNode,
						   int documentVersion);
	}
}
