/*
 * Converts ISerializable objects to and from Protocol Buffer v2 bytes. Serialize has the object
 * write itself through a ProtoWriter into a MemoryStream and returns the stream's bytes.
 * Deserialize creates an instance of the requested type and has it read itself through a
 * ProtoReader over a window of the array. The generic overloads funnel into the non-generic ones.
 */
using System;
using System.IO;

namespace CyvaTec.Games.Runtime.Serialization.Protobuf
{
    public static class ProtoSerializer
    {
        /// <summary>
        /// 将对象序列化为 Protocol Buffer v2编码的字节数组。
        /// </summary>
        /// <param name="obj">可序列化的对象。</param>
        /// <returns>经过 Protocol Buffer v2 编码的字节数组。</returns>
        public static byte[] Serialize(ISerializable obj)
        {
            if (obj == null) throw new ArgumentNullException("obj");

            using (MemoryStream stream = new MemoryStream())
            {
                using (ProtoWriter writer = new ProtoWriter(stream))
                {
                    obj.WriteTo(writer);
                }
                // ToArray runs after the writer's using block ends, so anything the writer writes
                // on dispose is included.
                return stream.ToArray();
            }
        }

        public static byte[] Serialize<T>(T obj) where T : ISerializable
        {
            return Serialize((ISerializable)obj);
        }

        public static ISerializable Deserialize(Type type, byte[] bytes, int offset, int count)
        {
            if (bytes == null) throw new ArgumentNullException("bytes");
            if (type == null) throw new ArgumentNullException("type");
            // The type must implement ISerializable, otherwise an ArgumentException naming it is
            // thrown.
            if (!typeof(ISerializable).IsAssignableFrom(type)) throw new ArgumentException(type.ToString());

            // Activator.CreateInstance needs a public parameterless constructor and throws when
            // the type lacks one.
            ISerializable obj = (ISerializable)Activator.CreateInstance(type);
            // The stream covers only count bytes starting at offset; its constructor rejects a
            // window that runs past the array.
            using (MemoryStream stream = new MemoryStream(bytes, offset, count))
            {
                using (ProtoReader reader = new ProtoReader(stream))
                {
                    obj.ReadFrom(reader);
                }
            }
            return obj;
        }

        public static T Deserialize<T>(byte[] bytes, int offset, int count) where T : ISerializable
        {
            return (T)Deserialize(typeof(T), bytes, offset, count);
        }

        public static T Deserialize<T>(byte[] bytes) where T : ISerializable
        {
            if (bytes == null) throw new ArgumentNullException("bytes");
            // Reads the whole array, from offset 0 to its length.
            return Deserialize<T>(bytes, 0, bytes.Length);
        }
    }
}
