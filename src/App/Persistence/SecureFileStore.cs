using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using TELRAVIO.ScenarioCloud;
using Localization;

namespace App.Persistence
{
    class SecureFileStore
    {
        /// <summary>
        /// guards the encrypted files against concurrent access
        /// </summary>
        private static Mutex _FileMutex;

        private static object _MutexLock = new object();

        private static void EnsureMutex()
        {
            lock (_MutexLock)
            {
                if (_FileMutex == null)
                {
                    _FileMutex = new Mutex(false, StringTable.GetText57());
                }
            }
        }

        /// <summary>
        /// Encrypts the given text and returns it base64 encoded
        /// </summary>
        /// <param name="text">The text that should be encrypted</param>
        /// <returns>The encrypted text, or null if the encryption failed</returns>
        private static string Encrypt(string text)
        {
            byte[] key = new byte[24]; // key placeholder
            byte[] iv = new byte[8]; // iv placeholder

            try
            {
                var stream = new MemoryStream();
                var b = Encoding.UTF8.GetBytes(text);
                var length = b.Length;
                while (length > 0 && b[length - 1] == 0) length--;

                var memoryStream = new MemoryStream(b, 0, length);
                int encryptedLength = 0;

                using (stream)
                {
                    using (memoryStream)
                    {
                        using (var crypt = new Simbox.Crypt(stream, Simbox.Crypt.Direction.Encrypt, iv, key))
                        {
                            byte[] buffer = new byte[1024];
                            int bytesRead;

                            while ((bytesRead = memoryStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                crypt.Write(buffer, 0, bytesRead);
                            }
                            crypt.FlushFinal();

                            encryptedLength = (int)stream.Length;
                        }
                    }
                }
                return Convert.ToBase64String(stream.GetBuffer(), 0, encryptedLength);
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.GetText58());
            }
            return null;
        }

        /// <summary>
        /// Decrypts the given base64 encoded text
        /// </summary>
        /// <param name="encryptedText">The encrypted text</param>
        /// <returns>The decrypted text, or null if the decryption failed</returns>
        private static string Decrypt(string encryptedText)
        {
            byte[] key = new byte[24]; // key placeholder
            byte[] iv = new byte[8]; // iv placeholder

            try
            {
                var stream = new MemoryStream();
                var memoryStream = new MemoryStream(Convert.FromBase64String(encryptedText));
                int decryptedLength = 0;
                using (memoryStream)
                {
                    using (var decryptor = new Simbox.Crypt(memoryStream, Simbox.Crypt.Direction.Decrypt, iv, key))
                    {
                        byte[] buffer = new byte[1024];
                        int bytesRead = 0;

                        while ((bytesRead = decryptor.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            stream.Write(buffer, 0, bytesRead);
                        }
                        decryptor.FlushFinal();

                        decryptedLength = (int)stream.Length;
                    }
                }
                return Encoding.UTF8.GetString(stream.GetBuffer(), 0, decryptedLength);
            }
            catch (Exception ex)
            {
                Log.Error(ex, StringTable.GetText59());
            }
            return null;
        }

        /// <summary>
        /// Read the given file and decrypt the text inside. Returns a default text if unable to read
        /// </summary>
        /// <param name="path">Absolute path to the file</param>
        /// <returns>The decrypted text</returns>
        public static string ReadEncrypted(string path)
        {
            string text = StringTable.GetText0();
            EnsureMutex();
            _FileMutex.WaitOne();

            try
            {
                text = Decrypt(File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                Log.Error(ex, StringTable.GetText60());
            }
            _FileMutex.ReleaseMutex();
            return text;
        }

        /// <summary>
        /// Writes to the given file the encrypted text
        /// </summary>
        /// <param name="path">The full absolute path, e.g. pathName + "\\" + fileName</param>
        /// <param name="text">The text that should be encrypted</param>
        /// <returns>True if the file was written, false if the encryption or the write failed</returns>
        public static bool WriteEncrypted(string path, string text)
        {
            bool written = false;
            EnsureMutex();
            _FileMutex.WaitOne();

            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }
                File.WriteAllText(path, Encrypt(text) ?? throw new CryptographicException());
                written = true;
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.GetText61());
            }
            _FileMutex.ReleaseMutex();

            return written;
        }
    }
}
