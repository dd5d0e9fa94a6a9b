/*
 * Builds an authorization token from the account, the access key and the current time in whole
 * seconds. Create joins the three as text, sorts the characters, hashes the result with MD5 as
 * lowercase hex, and returns the account, timestamp and hash as an Authorization.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CyvaTec.Games.Runtime.Security
{
    public class ClientCredentials : IClientCredentials
    {
        private string account;
        private string accessKey;

        public ClientCredentials(string account, string accessKey)
        {
            if (account == null) throw new ArgumentNullException(account);
            if (accessKey == null) throw new ArgumentNullException(accessKey);

            this.account = account;
            this.accessKey = accessKey;
        }

        public string Account
        {
            get
            {
                return this.account;
            }
        }

        public string AccessKey
        {
            get
            {
                return this.accessKey;
            }
        }

        private static long ToTimestamp(DateTime time)
        {
            long ticks = time.ToUniversalTime().Ticks;
            // Subtracts a fixed tick offset and divides by 10,000,000 ticks per second, truncating
            // to whole seconds.
            return (ticks - 621355968000000000L) / 10000000;
        }

        internal static string Md5(string encryptText)
        {
            byte[] data = Encoding.UTF8.GetBytes(encryptText);
            using (MD5 md5 = MD5.Create())
            {
                data = md5.ComputeHash(data);
            }
            StringBuilder sBuilder = new StringBuilder(32);
            foreach (byte b in data)
            {
                // "x2" gives two lowercase hex digits per byte, so the 16-byte MD5 hash becomes 32
                // characters, matching the builder's capacity.
                sBuilder.Append(b.ToString("x2"));
            }

            return sBuilder.ToString();
        }

        /// <summary>
        /// 创建授权对象。
        /// </summary>
        public IAuthorization Create()
        {
            long currTime = ToTimestamp(DateTime.Now.ToUniversalTime());

            string data = this.account + this.accessKey + currTime;
            char[] array = data.ToCharArray();
            // Sorting means only the multiset of characters is hashed: account "ab", key "c" and
            // time 12 give "abc12", sorted to "12abc".
            Array.Sort(array);
            string text_md5 = Md5(new string(array));

            return new Authorization(this.account, currTime, text_md5);
        }
    }
}
