/*
 * These tests exercise the generic XML controller with a caller-supplied serializer for a
 * one-field note. As the cases below show, a file's root element carries version, type and creator
 * attributes, the serializer writes and reads the body, and on reading the controller checks those
 * attributes before passing the document version to the serializer. A further test converts a
 * Status to an XmlNode and back through DataContract serialization.
 */
using System.IO;
using System.Xml;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class XmlFileIOTests
    {
        public class Note
        {
            public string Text;
        }

        /// <summary>
        /// A caller's serializer: the note's text as one child element.
        /// </summary>
        public class NoteXmlIO : IXmlIO<Note>
        {
            public Status WriteToFile(Note objectToWrite, XmlNode parentNode)
            {
                // XmlNode can create children only through its owning document.
                XmlElement element = parentNode.OwnerDocument.CreateElement("Text");
                element.InnerText = objectToWrite.Text;
                parentNode.AppendChild(element);
                return new Status();
            }

            public Status ReadFromFile(Note objectToRead, XmlNode containingNode, int documentVersion)
            {
                var status = new Status();
                XmlNode node = XmlFileIOControllerHelpers.SelectSingleNode(ref status, containingNode, "Text", false);
                // The node is null when Text is absent, and the note's text then stays unset, as
                // the empty-root case checks.
                if (node != null)
                {
                    // Adding the document version shows which version reached the serializer: a
                    // file written at version 3 and read by a version 4 controller gives "hello
                    // v3".
                    objectToRead.Text = node.InnerText + " v" + documentVersion;
                }
                return status;
            }
        }

        private static XmlFileIOController<Note, NoteXmlIO> Controller(int currentVersion)
        {
            // With current version 4, the cases below accept version 3 and reject versions 1 and
            // 9.
            return new XmlFileIOController<Note, NoteXmlIO>("Note", currentVersion, 2, "tests");
        }

        private static Status Read(string path, XmlFileIOController<Note, NoteXmlIO> controller, Note note)
        {
            // The creator is passed by reference so a successful read can overwrite it.
            string creator = "none";
            return controller.ReadFromFile(path, ref note, new NoteXmlIO(), ref creator);
        }

        [Fact]
        public void WrittenFileReadsBack()
        {
            string path = Path.Combine(TestFolder.Create(), "note.xml");
            // This file is written as version 3 with the creator "tests".
            Assert.True(Controller(3).WriteToFile(path, new Note { Text = "hello" }, new NoteXmlIO()).IsOk());
            var note = new Note();
            string creator = null;
            Status status = Controller(4).ReadFromFile(path, ref note, new NoteXmlIO(), ref creator);
            Assert.True(status.IsOk());
            Assert.Equal("hello v3", note.Text);
            Assert.Equal("tests", creator);
        }

        [Theory]
        [InlineData("<XmlFile version=\"3\" type=\"Other\" creator=\"x\"><Text>a</Text></XmlFile>")]
        [InlineData("<XmlFile version=\"1\" type=\"Note\"><Text>a</Text></XmlFile>")]
        [InlineData("<XmlFile version=\"9\" type=\"Note\"><Text>a</Text></XmlFile>")]
        [InlineData("<XmlFile version=\"three\" type=\"Note\"><Text>a</Text></XmlFile>")]
        [InlineData("<Other version=\"3\" type=\"Note\"><Text>a</Text></Other>")]
        [InlineData("<XmlFile version=\"3\" type=\"Note\"></XmlFile>")]
        [InlineData(null)]
        public void InvalidFileGivesErrorStatus(string content)
        {
            string path = Path.Combine(TestFolder.Create(), "note.xml");
            if (content != null)
            {
                File.WriteAllText(path, content);
            }
            var note = new Note();
            Status status = Read(path, Controller(4), note);
            Assert.True(status.HasError());
            // A rejected file must leave the note's text unset.
            Assert.Null(note.Text);
        }

        [Fact]
        public void DataContractRoundTripsThroughXmlNode()
        {
            var status = new Status("saved");
            status.AddWarning(ComponentType.NOT_DEFINED, 12, "careful");
            // The description, the warning and its code of 12 all survive the trip to XmlNode and
            // back.
            XmlNode node = XmlFileIOControllerHelpers.DataContractToXmlNode(status);
            var copy = (Status)XmlFileIOControllerHelpers.XmlNodeToDataContract(node, typeof(Status));
            Assert.Equal("saved", copy.Description);
            Assert.True(copy.HasWarning());
            Assert.Equal(12, copy.GetLastWarning().GetErrorCode());
        }
    }
}
