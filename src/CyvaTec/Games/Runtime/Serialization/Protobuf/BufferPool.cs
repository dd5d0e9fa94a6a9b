/*
 * Keeps up to 20 spare 1024-byte arrays in fixed slots that threads share without locks. GetBuffer
 * empties the first filled slot with Interlocked.Exchange or allocates a new array. Release puts a
 * 1024-byte array into the first empty slot with CompareExchange. Resize copies data into a larger
 * array and returns the old one to the pool.
 */
using System;
using System.Threading;

namespace CyvaTec.Games.Runtime.Serialization.Protobuf
{
    internal static class BufferPool
    {
        private const int BufferLength = 1024;
        private const int PoolSize = 20;
        private static readonly byte[][] byteArrayPool = new byte[PoolSize][];

        private static void InternalRelease(byte[] buffer)
        {
            for (int index = 0; index < PoolSize; index++)
            {
                // Stores only into an empty slot; if all 20 are taken the array is left to the
                // garbage collector.
                if (Interlocked.CompareExchange(ref byteArrayPool[index], buffer, null) == null)
                {
                    break;
                }
            }
        }

        public static byte[] GetBuffer()
        {
            for (int index = 0; index < PoolSize; index++)
            {
                // Exchange empties the slot atomically, so two threads cannot take the same array.
                byte[] buffer = Interlocked.Exchange(ref byteArrayPool[index], null);
                if (buffer != null)
                {
                    return buffer;
                }
            }
            // Neither new nor pooled arrays are cleared here, so a reused one can still hold
            // earlier data.
            return new byte[BufferLength];
        }

        public static void Release(byte[] buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");

            // Arrays of any other length are ignored, so the pool only ever holds 1024-byte
            // arrays.
            if (buffer.Length == BufferLength)
            {
                InternalRelease(buffer);
            }
        }

        public static byte[] Resize(byte[] buffer, int count, int offset, int copyedBytes)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            if (count < 0) throw new ArgumentOutOfRangeException(count.ToString());
            if (offset < 0 || offset >= buffer.Length) throw new ArgumentOutOfRangeException(offset.ToString());
            if (copyedBytes < 0 || offset + copyedBytes > buffer.Length) throw new ArgumentOutOfRangeException(copyedBytes.ToString());

            // New length is double the old or count, whichever is larger: a 1024-byte buffer with
            // count 3000 becomes 3000 bytes.
            int newLength = buffer.Length * 2;

            if (newLength < count)
            {
                newLength = count;
            }

            byte[] destination = new byte[newLength];
            if (copyedBytes > 0)
            {
                Buffer.BlockCopy(buffer, offset, destination, 0, copyedBytes);
            }
            // The old 1024-byte array goes back to the pool, so the caller must stop using it once
            // Resize returns.
            if (buffer.Length == BufferLength)
            {
                Release(buffer);
            }
            return destination;
        }
    }
}
