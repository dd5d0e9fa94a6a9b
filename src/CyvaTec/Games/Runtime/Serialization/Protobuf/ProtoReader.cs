/*
 * Reads protocol buffers fields from a stream through a pooled buffer. ReadFieldHeader returns 0 at
 * the end of the stream or of the current sub-message; a field the message does not know is
 * passed over with SkipField.
 */
using System;
using System.IO;
using System.Text;

namespace CyvaTec.Games.Runtime.Serialization.Protobuf
{
    public sealed class ProtoReader : IDisposable
    {
        private Stream source;
        private byte[] ioBuffer;
        /// <summary>
        /// Index in ioBuffer of the next unread byte.
        /// </summary>
        private int ioIndex;
        /// <summary>
        /// Count of buffered bytes not yet read, starting at ioIndex.
        /// </summary>
        private int available;
        /// <summary>
        /// Total bytes consumed from the stream; compared with blockEnd to find where a sub-message
        /// ends.
        /// </summary>
        private int position;
        /// <summary>
        /// Position where the current sub-message ends; int.MaxValue at the top level, so there
        /// only the end of the stream stops ReadFieldHeader.
        /// </summary>
        private int blockEnd = int.MaxValue;
        /// <summary>
        /// Number of open sub-messages; each token must match it when it is closed.
        /// </summary>
        private uint depth;
        private int fieldNumber;
        /// <summary>
        /// Wire type of the last header read; Expect and SkipField depend on it, so reads must
        /// follow ReadFieldHeader.
        /// </summary>
        private WireType wireType;

        public ProtoReader(Stream source)
        {
            if (source == null) throw new ArgumentNullException("source");

            this.source = source;
            this.ioBuffer = BufferPool.GetBuffer();
        }

        public int ReadFieldHeader()
        {
            // Fill(1) reports false only when the stream has no byte left, so 0 means either the
            // sub-message or the whole stream is finished.
            if (position >= blockEnd || !Fill(1)) return 0;

            ulong key = ReadVarint();
            // Example: key byte 0x12 gives field 2 with wire type 2 (String); a field number of 0
            // is rejected below.
            fieldNumber = (int)(key >> 3);
            wireType = (WireType)(key & 7);
            if (fieldNumber < 1) throw new InvalidDataException("field " + fieldNumber);
            return fieldNumber;
        }

        public int ReadInt32()
        {
            Expect(WireType.Variant);
            return (int)ReadVarint();
        }

        public long ReadInt64()
        {
            Expect(WireType.Variant);
            return (long)ReadVarint();
        }

        public bool ReadBoolean()
        {
            Expect(WireType.Variant);
            return ReadVarint() != 0;
        }

        public string ReadString()
        {
            return Encoding.UTF8.GetString(ReadBytes());
        }

        public byte[] ReadBytes()
        {
            Expect(WireType.String);
            // checked makes a length above int.MaxValue throw OverflowException instead of
            // wrapping to a negative size.
            int length = checked((int)ReadVarint());
            byte[] value = new byte[length];
            Take(length);
            // Take leaves the bytes it passed over just before ioIndex, so the value is copied
            // from ioIndex - length.
            Buffer.BlockCopy(ioBuffer, ioIndex - length, value, 0, length);
            return value;
        }

        public T ReadMessage<T>() where T : ISerializable, new()
        {
            // StartSubItem narrows blockEnd so the nested ReadFrom stops at the end of the
            // sub-message; EndSubItem then restores the outer limit.
            SubItemToken token = StartSubItem();
            T value = new T();
            value.ReadFrom(this);
            EndSubItem(token);
            return value;
        }

        public SubItemToken StartSubItem()
        {
            Expect(WireType.String);
            int length = checked((int)ReadVarint());
            // Example: at position 10 with blockEnd 30, a length of 25 would run past the parent
            // message, so it throws.
            if (length > blockEnd - position) throw new EndOfStreamException();

            // The token keeps the outer blockEnd as its value so that EndSubItem can put it back;
            // int.MaxValue fits in a uint.
            SubItemToken token = new SubItemToken(++depth, (uint)blockEnd, WireType.String);
            blockEnd = position + length;
            return token;
        }

        public void EndSubItem(SubItemToken token)
        {
            // Tokens must be closed in the reverse order they were opened; a token from another
            // depth throws.
            if (token.depth != depth || token.wireType != WireType.String) throw new InvalidOperationException("sub-item");
            // The whole sub-message must have been read, unknown fields included, before it can be
            // closed.
            if (position != blockEnd) throw new EndOfStreamException();

            blockEnd = (int)token.value;
            depth--;
        }

        public void SkipField()
        {
            // Known fields are passed over by their size; StartGroup and EndGroup fall to the
            // default case and throw.
            switch (wireType)
            {
                case WireType.Variant:
                    ReadVarint();
                    break;
                case WireType.Fixed64:
                    Take(8);
                    break;
                case WireType.String:
                    Take(checked((int)ReadVarint()));
                    break;
                case WireType.Fixed32:
                    Take(4);
                    break;
                default:
                    throw new InvalidDataException("wire type " + wireType);
            }
        }

        private void Expect(WireType expected)
        {
            if (wireType != expected) throw new InvalidDataException(string.Format("field {0}: {1}, not {2}", fieldNumber, wireType, expected));
        }

        private ulong ReadVarint()
        {
            ulong value = 0;
            // Each byte carries 7 bits, low bits first, and a set high bit means another byte
            // follows. Example: 0xAC 0x02 gives 0x2C + (2 << 7) = 300. Ten bytes cover 64 bits, so
            // an eleventh throws.
            for (int shift = 0; shift < 64; shift += 7)
            {
                Take(1);
                byte b = ioBuffer[ioIndex - 1];
                value |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return value;
            }
            throw new InvalidDataException("varint");
        }

        // Passes over count bytes, which stay in ioBuffer just before ioIndex.
        private void Take(int count)
        {
            if (!Fill(count)) throw new EndOfStreamException();

            ioIndex += count;
            available -= count;
            position += count;
        }

        private bool Fill(int count)
        {
            if (available >= count) return true;

            // With nothing buffered, filling starts again from the front of ioBuffer.
            if (available == 0)
            {
                ioIndex = 0;
            }
            // A request larger than the whole buffer gets a larger pooled buffer, with reading
            // restarting at index 0.
            if (count > ioBuffer.Length)
            {
                ioBuffer = BufferPool.Resize(ioBuffer, count, ioIndex, available);
                ioIndex = 0;
            }
            else if (ioIndex + count > ioBuffer.Length)
            {
                Buffer.BlockCopy(ioBuffer, ioIndex, ioBuffer, 0, available);
                ioIndex = 0;
            }
            while (available < count)
            {
                // Reads into the free space after the unread bytes until count bytes are held; a
                // read of 0 means the stream has ended, and Fill returns false.
                int read = source.Read(ioBuffer, ioIndex + available, ioBuffer.Length - ioIndex - available);
                if (read <= 0) return false;
                available += read;
            }
            return true;
        }

        public void Dispose()
        {
            // The null check makes a second Dispose do nothing; the source stream is dropped but
            // not closed.
            if (ioBuffer != null)
            {
                BufferPool.Release(ioBuffer);
                ioBuffer = null;
                source = null;
            }
        }
    }
}
