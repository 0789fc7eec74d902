/*
 * Reserves a 4-byte length field in a BinaryReverseWriter stream and later fills it with the
 * number of bytes written after it, so a section's size can come before its content. Dispose does
 * the filling, which suits a using block around the section.
 */
namespace PhotoshopFile
{
    // For writing length fields that must be written before we know their value
    internal class LengthWriter : System.IDisposable
    {
        public LengthWriter(BinaryReverseWriter writer)
        {
            m_writer = writer;
            m_lengthPosition = m_writer.BaseStream.Position;
            // Write length placeholder
            m_writer.Write((uint)0xDeadBeef);
            m_startPosition = m_writer.BaseStream.Position;
        }

        public void Write()
        {
            // Write the length of the section
            if (m_lengthPosition != long.MinValue)
            {
                long startPosition = m_writer.BaseStream.Position;

                m_writer.BaseStream.Position = m_lengthPosition;

                // Example: the placeholder ends at offset 100 and the stream is at 140, so 40 is
                // written, big-endian through the writer's uint override, and the stream returns
                // to 140.
                var length = startPosition - m_startPosition;
                m_writer.Write((uint)length);

                m_writer.BaseStream.Position = startPosition; ;

                // long.MinValue marks the field as filled, so a Dispose after an explicit Write
                // changes nothing.
                m_lengthPosition = long.MinValue;
            }
        }
        public void Dispose()
        {
            Write();
        }

        private long m_lengthPosition = long.MinValue;
        private long m_startPosition;
        private BinaryReverseWriter m_writer;
    }
}
