/*
 * Maps each block writer interface to a function that builds the matching writer around a given
 * System.IO.BinaryWriter. The table is filled once in the static constructor, before the first
 * Create call.
 */
using System;
using System.Collections;
using System.IO;

namespace Microsoft.UltraCam.Core.Managed.BinaryIO
{
    internal class BlockWriterFactory
    {
        static BlockWriterFactory()
        {
            m_Creator = new Hashtable();
            m_Creator.Add(typeof(ISingleBlockWriter), new Func<System.IO.BinaryWriter, ISingleBlockWriter>(
                binaryWriter => new SingleBlockWriter(binaryWriter)));
            m_Creator.Add(typeof(IArrayBlockWriter), new Func<System.IO.BinaryWriter, IArrayBlockWriter>(
                binaryWriter => new ArrayBlockWriter(binaryWriter)));
			m_Creator.Add(typeof(IListBlockWriter), new Func<System.IO.BinaryWriter, IListBlockWriter>(
				binaryWriter => new ListBlockWriter(binaryWriter)));
		}

        public static TWriterType Create<TWriterType>(System.IO.BinaryWriter binaryWriter)
            where TWriterType : IBlockWriter
        {
            // Only the three registered interfaces can be created. For any other type the lookup
            // yields null and the Invoke call throws NullReferenceException.
            return (m_Creator[typeof(TWriterType)] as Func<System.IO.BinaryWriter, TWriterType>).Invoke(binaryWriter);
        }

        private static Hashtable m_Creator;
    }
}
