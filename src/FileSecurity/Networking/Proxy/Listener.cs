using System;
using System.Net.Sockets;

namespace MelroLia.FileSecurity.Networking.Proxy
{
    class Listener
    {
        private Socket ListenSocket;
        private Socket ClientSocket;
        private byte[] ClientBuffer;

        private Server ServerConnection;

        public Listener()
        {
            try
            {
                var IP = System.Net.IPAddress.Parse("127.0.0.1");

                var Port = new System.Net.IPEndPoint(IP, 9010);

                ListenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                ListenSocket.Bind(Port);
                ListenSocket.Listen(10);

                // BeginAccept is called only here, so only the first incoming connection is
                // handled.
                ListenSocket.BeginAccept(new AsyncCallback(NewClient), null);
            }
            catch (Exception ex)
            {
                Utility.Error(ex.Message);
                Utility.Shutdown();
            }
        }

        private void NewClient(IAsyncResult Result)
        {
            try
            {
                ClientSocket = ListenSocket.EndAccept(Result);

                // Created before the first receive so ReceiveMessage has somewhere to forward; if
                // its connect is still pending, Server.Send waits for it.
                ServerConnection = new Server(this);

                ClientBuffer = new byte[Properties.Settings.Default.ByteSize];
                ClientSocket.BeginReceive(ClientBuffer, 0, ClientBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveMessage), ClientSocket);
            }
            catch (Exception ex)
            {
                Utility.Error(ex.Message);
                Utility.Shutdown();
            }
        }

        private void ReceiveMessage(IAsyncResult Result)
        {
            try
            {
                var Length = ClientSocket.EndReceive(Result);
                // Shrinks the buffer to the bytes read, so a 300-byte read into a larger buffer
                // forwards exactly 300 bytes.
                Array.Resize(ref ClientBuffer, Length);

                if (Length == 0)
                {
                    Utility.Shutdown();
                }
                else
                {
                    ServerConnection.Send(ClientBuffer);

                    // The old array was shrunk and handed on, so the next read needs a fresh
                    // full-size one.
                    ClientBuffer = new byte[Properties.Settings.Default.ByteSize];
                    ClientSocket.BeginReceive(ClientBuffer, 0, ClientBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveMessage), ClientSocket);
                }
            }
            catch (Exception ex)
            {
                Utility.Error(ex.Message);
                Utility.Shutdown();
            }
        }

        public void Send(byte[] Buffer)
        {
            try
            {
                // Called from the Server's receive callback; send errors are ignored.
                ClientSocket.BeginSend(Buffer, 0, Buffer.Length, SocketFlags.None, new AsyncCallback(MessageSent), ClientSocket);
            }
            catch { }
        }

        private void MessageSent(IAsyncResult Result)
        {
            try
            {
                ClientSocket.EndSend(Result);
            }
            catch { }
        }

        private void Shutdown()
        {
            try
            {
                ClientSocket.Shutdown(SocketShutdown.Both);
                ClientSocket.Close();
                if (ClientSocket != null) ClientSocket.Dispose();
            }
            catch { }
        }
    }
}
