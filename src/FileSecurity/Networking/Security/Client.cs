/*
 * Runs a one-shot integrity check against the login host on the CheckPort setting. After
 * connecting it sends the MAC address, processor ID and Program.Token joined by '#'. It then
 * receives a comma-separated file list, hashes each listed file under Program.LocalPath and sends
 * back the names with their MD5 hashes. A final reply of "All Good!" raises CheckOK; any other
 * reply or failure shows an error and ends the program. Every message travels as the Base64 text
 * from Crypto.Encrypt with the EncryptionKey setting, sent as ASCII.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace MelroLia.FileSecurity.Networking.Security
{
    class Client
    {
        public delegate void FileSecurityEventHandler();
		public event FileSecurityEventHandler CheckOK;

		private Socket ClientSocket;
		private byte[] ClientBuffer;
		/// <summary>
		/// Accumulates the Base64 text of the file list across reads until it decrypts.
		/// </summary>
		private string Received = "";

        public Client()
        {
            try
            {
                var IP = System.Net.IPAddress.Parse(GLB.LoginIP);
                var Port = new System.Net.IPEndPoint(IP, MelroLia.Properties.Settings.Default.CheckPort);

                ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                ClientSocket.BeginConnect(Port, new AsyncCallback(Connected), ClientSocket);
            }
            catch (Exception ex)
            {
                Utility.Error(ex.Message);
                Utility.Shutdown();
            }
        }

        private void Connected(IAsyncResult Result)
        {
            try
            {
                ClientSocket.EndConnect(Result);

                Send(string.Format("{0}#{1}#{2}", Utility.MacAddress(), Utility.ProcessorID(), Program.Token));
			
                ClientBuffer = new byte[Properties.Settings.Default.ByteSize];
                ClientSocket.BeginReceive(ClientBuffer, 0, ClientBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveList), ClientSocket);
            }
            catch (Exception ex)
            {
                Utility.Error(ex.Message);
                Utility.Shutdown();
            }
        }

        private void ReceiveList(IAsyncResult Result)
        {
            try
            {
				var Length = ClientSocket.EndReceive(Result);
				Array.Resize(ref ClientBuffer, Length);

				Received += System.Text.Encoding.ASCII.GetString(ClientBuffer);
				string FileList;
				// While more data can still come, an incomplete string fails as bad Base64 or bad
				// ciphertext and another read is started; after a zero-length read the exception
				// reaches the outer catch instead.
				try { FileList = Crypto.Decrypt(Received, Properties.Settings.Default.EncryptionKey); }
				// A list that came in more than one read decrypts once all of it is here.
				catch (Exception ex) when (Length > 0 && (ex is FormatException || ex is System.Security.Cryptography.CryptographicException))
				{
					ClientBuffer = new byte[Properties.Settings.Default.ByteSize];
					ClientSocket.BeginReceive(ClientBuffer, 0, ClientBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveList), ClientSocket);
					return;
				}
				
				var Files = FileList.Split(',');
				var MD5List = "";

				foreach (var File in Files)
				{
					// Names from the list are appended straight to LocalPath, which already ends
					// with a separator.
					var FilePath = string.Format("{0}{1}", Program.LocalPath, File);

                    if (!System.IO.File.Exists(FilePath))
					{
						Utility.Error("{0} Is Missing!", File);
						Utility.Shutdown();
					}

					// Builds ',name#hash' pairs; for files a and b this gives ',a#H1,b#H2', and
					// the leading comma is trimmed below.
					MD5List = string.Format("{0},{1}#{2}", MD5List, File, Utility.MD5Hash(FilePath));
				}
				
				MD5List = MD5List.TrimStart(',');

				Send(MD5List);
				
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
                Array.Resize(ref ClientBuffer, Length);

                // This reply is decrypted from a single read, without the accumulation used for
                // the list.
                var Message = Crypto.Decrypt(System.Text.Encoding.ASCII.GetString(ClientBuffer), Properties.Settings.Default.EncryptionKey);
                if (Message != "All Good!")
                {
                    Utility.Error(Message);
                    Utility.Shutdown();
                }

                // CheckOK is raised on this socket's callback thread.
                CheckOK();

            }
            catch (Exception ex)
            {
                Utility.Error(ex.Message);
                Utility.Shutdown();
            }
        }

        private void Send(string Message)
        {
            try
            {
                var Buffer = System.Text.Encoding.ASCII.GetBytes(Crypto.Encrypt(Message, Properties.Settings.Default.EncryptionKey));
                ClientSocket.BeginSend(Buffer, 0, Buffer.Length, SocketFlags.None, new AsyncCallback(MessageSent), ClientSocket);
            }
            catch (Exception ex)
            {
                Utility.Error(ex.Message);
                Utility.Shutdown();
            }
        }

        private void MessageSent(IAsyncResult Result)
        {
            try
            {
                ClientSocket.EndSend(Result);
            }
            catch (Exception ex)
            {
                Utility.Error(ex.Message);
                Utility.Shutdown();
            }
        }
    }
}
