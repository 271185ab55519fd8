/*
 * Serializes one processor entry as a Name element and a Clockspeed element that holds the maximum
 * clock speed, with a Unit attribute added on write. ReadFromFile stops at the first missing
 * element or unparsable value and reports it through the returned Status. WriteToFile appends both
 * elements under the given node and always returns a Status with no error set.
 */
using System.Xml;

namespace Microsoft.UltraCam.Core.Managed.SystemInformation
{
    internal class InfoProcessorXmlIO : IXmlIO<InfoProcessor>
    {
        #region Constants

        private const string Name = "Name";
        private const string ClockSpeed = "Clockspeed";
        private const string ClockSpeedUnit = "Unit";

        #endregion Constants

        #region Public Methods

        /// <summary>
        /// Name is set before the clock speed is checked, so a failure on Clockspeed still leaves
        /// the name filled in.
        /// </summary>
        public Status ReadFromFile(InfoProcessor objectToRead, XmlNode containingNode, int documentVersion)
        {
            Status status = new Status();
            XmlNode name = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, Name);
            if (name == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, Name);
                return status;
            }
            objectToRead.Name = name.InnerText;

            XmlNode clockSpeedNode = XmlFileIOControllerHelpers.SelectSingleNode(containingNode, ClockSpeed);
            // A node that is found but is not an element fails the same way as a missing one.
            XmlElement clockSpeedElement = clockSpeedNode as XmlElement;
            if (clockSpeedElement == null)
            {
                XmlFileIOControllerHelpers.SetParsingTagFailed(ref status, ClockSpeed);
                return status;
            }
            uint clockSpeed;
            // Only the text is parsed and the Unit attribute is not checked, so the number is
            // stored as is whatever unit the attribute names.
            if (uint.TryParse(clockSpeedElement.InnerText, out clockSpeed))
            {
                objectToRead.MaxClockSpeed = clockSpeed;
            }
            else
            {
                XmlFileIOControllerHelpers.SetParsingValueFailed(ref status, ClockSpeed, clockSpeedElement.InnerText);
                return status;
            }
            return status;
        }

        public Status WriteToFile(InfoProcessor objectToWrite, XmlNode parentNode)
        {
            XmlNode newNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, Name, null);
            newNode.InnerText = objectToWrite.Name;
            parentNode.AppendChild(newNode);

            XmlElement newElement = parentNode.OwnerDocument.CreateElement(ClockSpeed, null);
            // The unit attribute is fixed to MHz, and the number beside it is written unchanged.
            newElement.SetAttribute(ClockSpeedUnit, "MHz");
            newElement.InnerText = objectToWrite.MaxClockSpeed.ToString();
            parentNode.AppendChild(newElement);
          
            return new Status();
        }

        #endregion Public Methods
    }
}
