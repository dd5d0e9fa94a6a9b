/*
 * Writes protocol buffers fields to a stream through a pooled buffer. A sub-message gets one byte
 * reserved for its length; EndSubItem writes the length there, moving the body when it needs more
 * bytes. The buffer goes to the stream only outside sub-messages, and on Dispose.
 */
using System;
using System.IO;
using System.Text;

namespace CyvaTec.Games.Runtime.Serialization.Protobuf
{
    public sealed class ProtoWriter : IDisposable
    {
        private Stream dest;
        private byte[] ioBuffer;
        /// <summary>
        /// Bytes in ioBuffer not yet written to dest.
        /// </summary>
        private int ioIndex;
        /// <summary>
        /// Number of open sub-messages; while it is above 0, Ensure does not flush, because the
        /// reserved length bytes must still be in the buffer.
        /// </summary>
        private uint depth;

        public ProtoWriter(Stream dest)
        {
            if (dest == null) throw new ArgumentNullException("dest");

            this.dest = dest;
            this.ioBuffer = BufferPool.GetBuffer();
        }

        public void WriteInt32(int field, int value)
        {
            WriteHeader(field, WireType.Variant);
            // Negative values are sign-extended to 64 bits, so -1 takes ten bytes; ReadInt32
            // truncates them back.
            WriteVarint((ulong)(long)value);
        }

        public void WriteInt64(int field, long value)
        {
            WriteHeader(field, WireType.Variant);
            WriteVarint((ulong)value);
        }

        public void WriteBoolean(int field, bool value)
        {
            WriteHeader(field, WireType.Variant);
            WriteVarint(value ? 1UL : 0UL);
        }

        public void WriteString(int field, string value)
        {
            // A null string writes no field at all, so the reader leaves its property untouched.
            if (value != null)
            {
                WriteBytes(field, Encoding.UTF8.GetBytes(value));
            }
        }

        public void WriteBytes(int field, byte[] value)
        {
            if (value == null) return;

            WriteHeader(field, WireType.String);
            WriteVarint((ulong)value.Length);
            Ensure(value.Length);
            Buffer.BlockCopy(value, 0, ioBuffer, ioIndex, value.Length);
            ioIndex += value.Length;
        }

        public void WriteMessage(int field, ISerializable value)
        {
            if (value == null) return;

            SubItemToken token = StartSubItem(field);
            value.WriteTo(this);
            EndSubItem(token);
        }

        public SubItemToken StartSubItem(int field)
        {
            WriteHeader(field, WireType.String);
            Ensure(1);
            // Reserves one length byte, which is enough for bodies up to 127 bytes; the token
            // records where the body starts.
            ioIndex++;
            return new SubItemToken(++depth, (uint)ioIndex, WireType.String);
        }

        public void EndSubItem(SubItemToken token)
        {
            if (token.depth != depth || token.wireType != WireType.String) throw new InvalidOperationException("sub-item");

            int start = (int)token.value;
            uint length = (uint)(ioIndex - start);
            int extra = 0;
            // Counts the length bytes needed beyond the reserved one. Example: a 300-byte body
            // needs 0xAC 0x02, so extra is 1, and the body is moved one byte right before the
            // length is written at start - 1.
            for (uint rest = length >> 7; rest != 0; rest >>= 7)
            {
                extra++;
            }
            if (extra > 0)
            {
                // depth is still above 0 here, so Ensure can only grow the buffer and never flush,
                // and start stays a valid offset.
                Ensure(extra);
                Buffer.BlockCopy(ioBuffer, start, ioBuffer, start + extra, (int)length);
            }
            PutVarint(ioBuffer, start - 1, length);
            ioIndex += extra;
            depth--;
        }

        private void WriteHeader(int field, WireType wireType)
        {
            // Key is the field number shifted left by 3, ORed with the wire type; field 2 as
            // String gives 0x12.
            WriteVarint(((ulong)(uint)field << 3) | (uint)wireType);
        }

        private void WriteVarint(ulong value)
        {
            // Ten bytes is the longest varint of a 64-bit value, so one Ensure covers any value.
            Ensure(10);
            ioIndex = PutVarint(ioBuffer, ioIndex, value);
        }

        private static int PutVarint(byte[] buffer, int index, ulong value)
        {
            while (value > 0x7F)
            {
                buffer[index++] = (byte)((value & 0x7F) | 0x80);
                value >>= 7;
            }
            buffer[index++] = (byte)value;
            return index;
        }

        private void Ensure(int count)
        {
            if (ioIndex + count <= ioBuffer.Length) return;

            // At the top level, pending bytes are flushed first; the buffer grows only if the
            // request is larger than the whole buffer, or while a sub-message is open.
            if (depth == 0)
            {
                Flush();
                if (count <= ioBuffer.Length) return;
            }
            ioBuffer = BufferPool.Resize(ioBuffer, ioIndex + count, 0, ioIndex);
        }

        private void Flush()
        {
            dest.Write(ioBuffer, 0, ioIndex);
            ioIndex = 0;
        }

        public void Dispose()
        {
            if (ioBuffer != null)
            {
                // Pending bytes are flushed before the buffer goes back to the pool; dest is
                // dropped but not closed.
                Flush();
                BufferPool.Release(ioBuffer);
                ioBuffer = null;
                dest = null;
            }
        }
    }
}
