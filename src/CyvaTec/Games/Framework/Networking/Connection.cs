/*
 * Sends and receives length-prefixed protobuf frames over one TCP socket, each frame being a
 * 4-byte length from BitConverter followed by that many payload bytes. Connect opens the socket
 * asynchronously, then Start runs a self-rearming receive loop that rebuilds frames across reads
 * in a DataToken. Each finished frame goes to the one-shot handler set by RequestOnce or, as a
 * Message, to MessageReceived. Request<T> instead blocks and reads its reply straight from the
 * socket through ReceiveBytes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using CyvaTec.Games.Entity;
using CyvaTec.Games.Runtime.Serialization.Protobuf;
using UnityEngine;

namespace CyvaTec.Games.Framework.Networking
{
    public class Connection : IGameServiceMethodCaller, IDisposable
    {
        private readonly EndpointData endpoint;
        public bool isDisposed = false;
        public Socket socket;
        public Action<Message> MessageReceived;
        public Action<Message> MessageSended;
        public Action<object> Disconnected;

        /// <summary>
        /// Partial-frame state shared by successive receive callbacks; it persists between reads
        /// and is reset after each complete frame.
        /// </summary>
        private DataToken dataToken = new DataToken();
        /// <summary>
        /// Target of every BeginReceive and the cap on the first allocation for an incoming
        /// payload, so a large declared length is not allocated up front.
        /// </summary>
        private byte[] buffer = new byte[2048];
        /// <summary>
        /// One-shot handler from RequestOnce; the next complete frame goes to it as raw bytes
        /// instead of MessageReceived, then it is cleared.
        /// </summary>
        private Action<byte[]> receiveAct;

        public Connection(EndpointData endpoint)
        {
            this.endpoint = endpoint;
        }

        private void SendBytes(byte[] bytes, int offset, int count)
        {
            // The prefix is the payload length in machine byte order, read back with
            // BitConverter.ToInt32 on receive; a 300-byte payload goes out as a 304-byte buffer.
            byte[] ba = BitConverter.GetBytes(count);
            byte[] buffer = new byte[count + ba.Length];

            Buffer.BlockCopy(ba, 0, buffer, 0, ba.Length);
            Buffer.BlockCopy(bytes, offset, buffer, ba.Length, count);
            int send = socket.Send(buffer, 0, buffer.Length, SocketFlags.None);
        }

        private void NotifyDisconnectedEvent()
        {
            if (Disconnected != null)
            {
                Disconnected(this);
            }
        }

        private void NotifyMessageReceivedEvent(Message e)
        {
            if (MessageReceived != null)
            {
                MessageReceived(e);
            }
        }

        /// <summary>
        /// Blocks until one whole frame arrives, looping because Receive may return fewer bytes
        /// than asked; a zero-byte read before a part is complete raises ConnectionReset.
        /// </summary>
        private byte[] ReceiveBytes()
        {
            int index = 0;
            int recv;

            byte[] ba = new byte[4];

            while (index < ba.Length && (recv = socket.Receive(ba, index, ba.Length - index, SocketFlags.None)) > 0)
            {
                index += recv;
            }
            if (index < ba.Length) throw new SocketException((int)SocketError.ConnectionReset);
            index = 0;
            int size = BitConverter.ToInt32(ba, 0);
            if (size < 0) throw new ProtocolViolationException(size.ToString());

            // For size 5000 the array starts at 2048, grows to 4096 after the first 2048 bytes and
            // to 5000 after 4096, each step capped at the declared size.
            byte[] buffer = new byte[Math.Min(size, this.buffer.Length)];

            while (index < size)
            {
                buffer = EnsureCapacity(buffer, Math.Min(size, index + this.buffer.Length), size);
                recv = socket.Receive(buffer, index, buffer.Length - index, SocketFlags.None);
                if (recv <= 0)
                {
                    break;
                }
                index += recv;
            }
            if (index < size) throw new SocketException((int)SocketError.ConnectionReset);

            return buffer;
        }

        /// <summary>
        /// Returns the array unchanged if it already holds required bytes, else copies it into the
        /// larger of required and double its length, capped at total; long math avoids int
        /// overflow.
        /// </summary>
        private static byte[] EnsureCapacity(byte[] array, int required, int total)
        {
            if (array.Length >= required)
            {
                return array;
            }
            int newLength = (int)Math.Min((long)total, Math.Max((long)required, (long)array.Length * 2));
            byte[] grown = new byte[newLength];
            Buffer.BlockCopy(array, 0, grown, 0, array.Length);
            return grown;
        }

        /// <summary>
        /// Handlers are cleared before Shutdown so the receive loop finds no Disconnected to raise;
        /// finally nulls the socket and sets the flag even if Shutdown throws.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                try
                {
                    this.MessageReceived = null;
                    Disconnected = null;
                    if (this.socket != null && this.socket.Connected) { this.socket.Shutdown(SocketShutdown.Both); }
                }
                finally
                {
                    this.socket = null;
                    this.isDisposed = true;
                }
            }
        }

        public bool IsConnected()
        {
            return socket != null && socket.Connected;
        }

        /// <summary>
        /// The socket is stored whether or not BeginConnect succeeded; connectover gets the socket
        /// as AsyncState, and a helper thread enforces the time limit so the caller does not block.
        /// </summary>
        public void Connect(Action<IAsyncResult> connectover)
        {
            IPAddress address = IPAddress.Parse(this.endpoint.Address);
            IPEndPoint remoteEP = new IPEndPoint(address, this.endpoint.Port);

            Socket s = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

            try
            {
                IAsyncResult asyncResult = s.BeginConnect(remoteEP, new AsyncCallback(connectover), s);

                System.Threading.ThreadStart method = delegate
                {
                    ConnectWait(asyncResult, connectover);
                };
                System.Threading.Thread thread = new System.Threading.Thread(method);
                thread.Start();
            }
            catch (Exception ex)
            {
                if (s != null)
                {
                    s.Shutdown(SocketShutdown.Both);
                }

                Debug.Log("socket连接失败" + ex.Message);
            }

            this.socket = s;
        }

        private void ConnectWait(IAsyncResult ar, Action<IAsyncResult> connectover)
        {
            bool success = ar.AsyncWaitHandle.WaitOne(5000);
            if (!ar.IsCompleted)
            {
                // closing aborts the connect, whose callback then reports the failure once
                ((Socket)ar.AsyncState).Close();
            }
        }

        /// <summary>
        /// Call once connectover has reported a connected socket, since BeginReceive on an
        /// unconnected socket throws and that exception is only logged.
        /// </summary>
        public void Start()
        {
            AsynRecive();
        }

        public void AsynRecive()
        {
            try
            {
                socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, delegate (IAsyncResult asyncResult)
                {
                    Socket s = socket;
                    if (s == null) return;
                    int result;
                    try { result = s.EndReceive(asyncResult); }
                    catch (Exception) { result = 0; }
                    // A zero-byte read or a failed EndReceive means the peer closed; Disconnected
                    // is raised only while a handler is attached, so after DisConnect or Dispose
                    // the loop ends silently.
                    if (result <= 0) { if (Disconnected != null) { s.Close(); NotifyDisconnectedEvent(); } return; }
                    int offest = 0;

                    // One read can hold the end of a frame, whole frames and the start of the
                    // next; e.g. 10 bytes with a prefix of 3 and 3 payload bytes complete a frame,
                    // and the last 3 bytes begin the next prefix.
                    while (result > 0)
                    {
                        if (socket == null)
                        {
                            Debug.Log("socket已销毁");
                            break;
                        }
                        if (!dataToken.IsPrefixReady)
                        {
                            // A prefix can be split across reads, so only its missing bytes are
                            // copied.
                            int bytesToCopy = Math.Min(DataToken.PrefixLength - dataToken.prefixBytesDone, result);
                            Buffer.BlockCopy(buffer, offest, dataToken.byteArrayForPrefix, dataToken.prefixBytesDone, bytesToCopy);
                            offest += bytesToCopy;
                            result -= bytesToCopy;
                            dataToken.prefixBytesDone += bytesToCopy;
                            if (dataToken.IsPrefixReady)
                            {
                                dataToken.messageLength = BitConverter.ToInt32(dataToken.byteArrayForPrefix, 0);
                                if (dataToken.messageLength < 0)
                                {
                                    Debug.Log("消息长度无效：" + dataToken.messageLength);
                                    dataToken.Reset();
                                    NotifyDisconnectedEvent();
                                    return;
                                }
                                dataToken.byteArrayForMessage = new byte[Math.Min(dataToken.messageLength, buffer.Length)];
                            }
                        }
                        if (!dataToken.IsMessageReady)
                        {
                            int bytesToCopy = Math.Min(dataToken.messageLength - dataToken.messageBytesDone, result);

                            dataToken.byteArrayForMessage = EnsureCapacity(dataToken.byteArrayForMessage, dataToken.messageBytesDone + bytesToCopy, dataToken.messageLength);
                            Buffer.BlockCopy(buffer, offest, dataToken.byteArrayForMessage, dataToken.messageBytesDone, bytesToCopy);
                            offest += bytesToCopy;
                            result -= bytesToCopy;
                            dataToken.messageBytesDone += bytesToCopy;
                            if (dataToken.IsMessageReady)
                            {
                                if (receiveAct != null)
                                {
                                    receiveAct(dataToken.byteArrayForMessage);
                                    receiveAct = null;
                                }
                                else
                                {
                                    Message request = ProtoSerializer.Deserialize<Message>(dataToken.byteArrayForMessage);
                                    NotifyMessageReceivedEvent(request);
                                }
                                dataToken.Reset();
                            }
                        }
                    }

                    // The next read starts only after this chunk is processed, so frames are
                    // handled one at a time, in arrival order.
                    AsynRecive();
                }, null);
            }
            catch (Exception ex)
            {
                Debug.Log("异常信息：" + ex.Message);
            }
        }
        /// <summary>
        /// Synchronous round trip: the reply is the next frame on the socket, deserialized as T.
        /// </summary>
        public T Request<T>(ISerializable request) where T : ISerializable
        {
            byte[] bytes = ProtoSerializer.Serialize(request);
            this.SendBytes(bytes, 0, bytes.Length);

            bytes = this.ReceiveBytes();

            return ProtoSerializer.Deserialize<T>(bytes);
        }

        public void RequestOnce(ISerializable request, Action<byte[]> action)
        {
            byte[] bytes = ProtoSerializer.Serialize(request);
            this.SendBytes(bytes, 0, bytes.Length);

            receiveAct = action;
        }


        /// <summary>
        /// Sends nothing itself: the method id and argument are wrapped in a Message and queued
        /// through NetManager.EnQueRequest.
        /// </summary>
        public void Invoke(object obj, int method, byte[] argument)
        {
            NetManager.EnQueRequest(new Message
            {
                Method = method,
                Argument = argument
            });
        }

        /// <summary>
        /// MessageSended is raised only after the send returns; any serialization or send exception
        /// is logged and reported as a disconnect.
        /// </summary>
        public void SendMessage(Message message)
        {
            try
            {
                byte[] bytes = ProtoSerializer.Serialize(message);
                this.SendBytes(bytes, 0, bytes.Length);

                if (MessageSended != null)
                {
                    MessageSended(message);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("消息发送异常" + ex.Message));
                NotifyDisconnectedEvent();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disconnected is cleared first so the receive loop's zero-byte read does not raise it;
        /// Disconnect(true) leaves the socket reusable.
        /// </summary>
        public void DisConnect()
        {
            Disconnected = null;
            if (socket != null && socket.Connected)
            {
                socket.Disconnect(true);
            }
        }
    }
}
