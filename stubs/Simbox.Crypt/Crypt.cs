// Stand-in for the maker's Simbox.Crypt library, which cannot be had here (see README).
// It encrypts or decrypts through the stream that it wraps with AES, keyed by the key that the
// caller gives; the IV that the caller gives is repeated to AES's block size.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Simbox
{
    public class Crypt : IDisposable
    {
        public enum Direction
        {
            Encrypt,
            Decrypt
        }

        private readonly Aes _aes = Aes.Create();
        private readonly CryptoStream _stream;
        private readonly Direction _direction;

        public Crypt(Stream stream, Direction direction, byte[] iv, byte[] key)
        {
            _direction = direction;
            byte[] blockIV = new byte[_aes.BlockSize / 8];
            for (int i = 0; i < blockIV.Length; i++)
            {
                blockIV[i] = iv[i % iv.Length];
            }
            ICryptoTransform transform = direction == Direction.Encrypt ? _aes.CreateEncryptor(key, blockIV) : _aes.CreateDecryptor(key, blockIV);
            _stream = new CryptoStream(stream, transform, direction == Direction.Encrypt ? CryptoStreamMode.Write : CryptoStreamMode.Read, true);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _stream.Write(buffer, offset, count);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        public void FlushFinal()
        {
            if (_direction == Direction.Encrypt && !_stream.HasFlushedFinalBlock)
            {
                _stream.FlushFinalBlock();
            }
        }

        public void Dispose()
        {
            _stream.Dispose();
            _aes.Dispose();
        }
    }
}
