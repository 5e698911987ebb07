using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BrasaNia
{
    /// <summary>
    /// One TCP link between a hosting game and a joining one. Each message goes out framed by
    /// MsgCodes.START_MSG and END_MSG. What arrives is read on a thread of the connection's own and
    /// queued; ProcessMessages, called from the game's Update, hands it to the game's handlers on
    /// the game's thread. The host serves one client at a time.
    /// </summary>
    public class Connection
    {
        public enum Purposes
        {
            TcpServer = 0,
            TcpClient = 1,
            UdpServer = 2,
            UdpClient = 3
        };

        public const int DEFAULT_TCP_PORT = 6306;

        /// <summary>
        /// Where a join with no address looks for the host; this machine unless the setting names
        /// another.
        /// </summary>
        public const string HOST_SETTING = "BRASANIA_HOST";

        private static readonly Encoding m_Encoding = Encoding.Latin1;

        private Purposes m_Purpose;
        private Action<string> m_Handler;
        private Action<string> m_ThreadHandler;
        private ConcurrentQueue<KeyValuePair<Action<string>, string>> m_Inbox = new ConcurrentQueue<KeyValuePair<Action<string>, string>>();
        private TcpListener m_Listener;
        private TcpClient m_Client;
        private NetworkStream m_Stream;
        private readonly object m_SendLock = new object();
        private volatile bool m_bStopped;

        public Connection(Purposes purpose, Action<string> handler, Action<string> threadHandler)
            : this(purpose, handler, threadHandler, null)
        {
        }

        /// <summary>
        /// For a client, server is the host to join; for a host, the end point to listen on.
        /// </summary>
        public Connection(Purposes purpose, Action<string> handler, Action<string> threadHandler, IPEndPoint server)
        {
            m_Purpose = purpose;
            m_Handler = handler;
            m_ThreadHandler = threadHandler;

            Thread thread;
            switch (purpose)
            {
                case Purposes.TcpServer:
                    thread = new Thread(() => Serve(server ?? new IPEndPoint(IPAddress.Any, DEFAULT_TCP_PORT)));
                    break;
                case Purposes.TcpClient:
                    thread = new Thread(() => Connect(server ?? new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable(HOST_SETTING) ?? "127.0.0.1"), DEFAULT_TCP_PORT)));
                    break;
                default:
                    throw new NotSupportedException(purpose + " is not built; only TCP is.");
            }
            thread.IsBackground = true;
            thread.Start();
        }

        public Purposes Purpose
        {
            get { return m_Purpose; }
        }

        public void SendData(MsgCodes code)
        {
            SendData(((char)code).ToString());
        }

        /// <summary>
        /// Dropped when no peer is connected.
        /// </summary>
        public void SendData(string data)
        {
            byte[] bytes = m_Encoding.GetBytes((char)MsgCodes.START_MSG + data + (char)MsgCodes.END_MSG);
            lock (m_SendLock)
            {
                if (m_Stream == null)
                    return;
                try
                {
                    m_Stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception)
                {
                    // the reading thread sees the same failure and reports it
                }
            }
        }

        /// <summary>
        /// Runs the queued messages through their handlers; call it from the game's thread.
        /// </summary>
        public void ProcessMessages()
        {
            KeyValuePair<Action<string>, string> item;
            while (!m_bStopped && m_Inbox.TryDequeue(out item))
            {
                item.Key(item.Value);
            }
        }

        public void Stop()
        {
            m_bStopped = true;
            if (m_Listener != null)
                m_Listener.Stop();
            CloseClient();
        }

        private void Post(Action<string> handler, string message)
        {
            if (!m_bStopped)
                m_Inbox.Enqueue(new KeyValuePair<Action<string>, string>(handler, message));
        }

        private void PostDisconnect()
        {
            Post(m_Handler, ((char)MsgCodes.DISCONNECT).ToString());
        }

        private void CloseClient()
        {
            lock (m_SendLock)
            {
                if (m_Client != null)
                    m_Client.Close();
                m_Client = null;
                m_Stream = null;
            }
        }

        private void Serve(IPEndPoint localEndPoint)
        {
            try
            {
                m_Listener = new TcpListener(localEndPoint);
                m_Listener.Start();
                Post(m_ThreadHandler, "Listening on port " + localEndPoint.Port);
                while (!m_bStopped)
                {
                    TcpClient client = m_Listener.AcceptTcpClient();
                    Post(m_ThreadHandler, "Client connected from " + client.Client.RemoteEndPoint);
                    Receive(client, false);
                    Post(m_ThreadHandler, "Client left");
                    PostDisconnect();
                }
            }
            catch (SocketException e)
            {
                Post(m_ThreadHandler, "Hosting failed: " + e.Message);
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                // a Stop that came before the listener started leaves it to be closed here
                m_Listener.Stop();
            }
        }

        private void Connect(IPEndPoint server)
        {
            TcpClient client = new TcpClient();
            try
            {
                client.Connect(server);
            }
            catch (SocketException e)
            {
                Post(m_ThreadHandler, "Join " + server + " failed: " + e.Message);
                PostDisconnect();
                return;
            }
            Post(m_ThreadHandler, "Connected to " + server);
            Receive(client, true);
            Post(m_ThreadHandler, "Connection lost");
            PostDisconnect();
        }

        /// <summary>
        /// Reads until the peer goes away, queueing each whole message without its frame. A
        /// client greets the host with HELLO first.
        /// </summary>
        private void Receive(TcpClient client, bool bGreet)
        {
            lock (m_SendLock)
            {
                m_Client = client;
                m_Stream = client.GetStream();
            }
            if (bGreet)
                SendData(MsgCodes.HELLO);
            NetworkStream stream = client.GetStream();
            StringBuilder pending = new StringBuilder();
            byte[] buffer = new byte[4096];
            try
            {
                int nRead;
                while (!m_bStopped && (nRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.Append(m_Encoding.GetString(buffer, 0, nRead));
                    string text = pending.ToString();
                    int nEnd;
                    while ((nEnd = text.IndexOf((char)MsgCodes.END_MSG)) >= 0)
                    {
                        string message = text.Substring(0, nEnd);
                        int nStart = message.LastIndexOf((char)MsgCodes.START_MSG);
                        Post(m_Handler, message.Substring(nStart + 1));
                        text = text.Substring(nEnd + 1);
                    }
                    pending.Clear().Append(text);
                }
            }
            catch (Exception)
            {
                // a reset or a closed socket ends the link like a clean close
            }
            CloseClient();
        }
    }
}
