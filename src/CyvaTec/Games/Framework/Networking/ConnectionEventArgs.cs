/*
 * Carries one received Message to event handlers; only code in the same assembly can create one.
 */
using System;
using CyvaTec.Games.Entity;

namespace CyvaTec.Games.Framework.Networking
{
    public class ConnectionEventArgs : EventArgs
    {
        internal ConnectionEventArgs(Message message)
        {
            this.Message = message;
        }

        public Message Message { get; }
    }
}
