using System;

namespace CyvaTec.Games.Runtime.Security
{
    /// <summary>
    /// 授权对象。
    /// </summary>
    public sealed class Authorization : IAuthorization
    {
        internal Authorization() { }

        /// <summary>
        /// 初始化 Authorization 类的新实例。
        /// </summary>
        /// <param name="account">客户端登录账号。</param>
        /// <param name="timestamp">时间戳。</param>
        /// <param name="token">客户端凭据。</param>
        public Authorization(string account, long timestamp, string token)
        {
            if (account == null) throw new ArgumentNullException(account);
            if (token == null) throw new ArgumentNullException(token);
            this.Account = account;
            this.Timestamp = timestamp;
            this.Token = token;
        }

        /// <summary>
        /// 获取客户端登录账号。
        /// </summary>
        public string Account { get; private set; }

        /// <summary>
        /// 获取时间戳。
        /// </summary>
        public long Timestamp { get; private set; }

        /// <summary>
        /// 获取客户端凭据。
        /// </summary>
        public string Token { get; private set; }
    }
}
