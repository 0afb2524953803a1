/*
 * Forwards data from the local Listener to a remote endpoint and back. It encrypts on the way out
 * and decrypts on the way in, using the password-based Crypto methods with the EncryptionKey
 * setting. The constructor starts an asynchronous connect and keeps its IAsyncResult so Send can
 * block until it completes. Incoming reads collect in Pending until they form a message that
 * decrypts, which is then passed to ClientListener.Send.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace MelroLia.FileSecurity.Networking.Proxy
{
    class Server
    {
        private Socket ServerSocket;
        private byte[] ServerBuffer;
        private byte[] Pending = new byte[0];
        /// <summary>
        /// Kept so Send can wait on its handle; set once by the constructor.
        /// </summary>
        private IAsyncResult Connecting;

        private Listener ClientListener;

        public Server(Listener HandleListener)
        {
            try
            {
                ClientListener = HandleListener;

                var IP = System.Net.IPAddress.Parse(GLB.LoginIP);
                var Port = new System.Net.IPEndPoint(IP, MelroLia.Properties.Settings.Default.ProxyPort);

                ServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                Connecting = ServerSocket.BeginConnect(Port, new AsyncCallback(Connected), ServerSocket);
            }
            catch (Exception ex)
            {
                Utility.Error(ex.Message);
            }
        }

        private void Connected(IAsyncResult Result)
        {
            try
            {
                ServerSocket.EndConnect(Result);

                ServerBuffer = new byte[Properties.Settings.Default.ByteSize];
                ServerSocket.BeginReceive(ServerBuffer, 0, ServerBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveMessage), ServerSocket);
            }
            catch (Exception ex)
            {
                Utility.Error(ex.Message);
            }
        }

        private void ReceiveMessage(IAsyncResult Result)
        {
            try
            {
                var Length = ServerSocket.EndReceive(Result);
                // Trims the buffer to the read size before it is appended to Pending.
                Array.Resize(ref ServerBuffer, Length);

                if (Length == 0)
                {
                    Shutdown();
                }
                else
                {
                    // A message that came in more than one read decrypts once all of it is here.
                    Pending = Pending.Concat(ServerBuffer).ToArray();
                    try
                    {
                        // A partial message makes the decrypt throw, and Pending keeps growing.
                        // With a 16-byte block, a 32-byte message read as 20 then 12 bytes fails
                        // at 20 bytes and succeeds once Pending holds all 32.
                        ServerBuffer = Crypto.Decrypt(Pending, Properties.Settings.Default.EncryptionKey);
                        // Cleared only after success, so a failed attempt leaves the bytes for the
                        // next read.
                        Pending = new byte[0];
                        ClientListener.Send(ServerBuffer);
                    }
                    catch (CryptographicException) { }

                    ServerBuffer = new byte[Properties.Settings.Default.ByteSize];
                    ServerSocket.BeginReceive(ServerBuffer, 0, ServerBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveMessage), ServerSocket);
                }
            }
            catch (Exception ex)
            {
                Utility.Error(ex.Message);
            }
        }

        public void Send(byte[] Buffer)
        {
            try
            {
                // What the game sends before the connect is done waits for it.
                Connecting.AsyncWaitHandle.WaitOne();
                // Each chunk from the listener is encrypted on its own, with the same key and IV
                // each time, since both are derived from the same password and salt.
                Buffer = Crypto.Encrypt(Buffer, Properties.Settings.Default.EncryptionKey);
                ServerSocket.BeginSend(Buffer, 0, Buffer.Length, SocketFlags.None, new AsyncCallback(MessageSent), ServerSocket);
            }
            catch { }
        }

        private void MessageSent(IAsyncResult Result)
        {
            try
            {
                ServerSocket.EndSend(Result);
            }
            catch { }
        }

        private void Shutdown()
        {
            try
            {
                ServerSocket.Shutdown(SocketShutdown.Both);
                ServerSocket.Close();
                if (ClientListener != null) ServerSocket.Dispose();
            }
            catch { }
        }
    }
}
