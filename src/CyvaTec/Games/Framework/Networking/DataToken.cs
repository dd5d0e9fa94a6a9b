/*
 * Holds the reassembly state of one length-prefixed frame while Connection's receive loop fills it
 * across reads.
 */
namespace CyvaTec.Games.Framework.Networking
{
    internal class DataToken
    {
        public const int PrefixLength = 4;
        public byte[] byteArrayForMessage;
        /// <summary>
        /// IsPrefixReady compares against this array's length, which matches PrefixLength.
        /// </summary>
        public byte[] byteArrayForPrefix = new byte[4];
        public int prefixBytesDone;
        public int messageBytesDone;
        public int messageLength;

        //计算前缀信息是否传完
        public bool IsPrefixReady
        {
            get
            {
                return prefixBytesDone == byteArrayForPrefix.Length;
            }
        }

        //计算数据是否传完
        public bool IsMessageReady
        {
            get
            {
                return messageBytesDone == messageLength;
            }
        }

        // 重置标值
        public virtual void Reset()
        {
            this.byteArrayForMessage = null;
            this.messageBytesDone = 0;
            this.messageLength = 0;
            this.prefixBytesDone = 0;
        }
    }
}
