using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Окно встроенного архива, зашифрованного AES-256 в режиме CTR; расшифровывается при чтении.
/// Ключ — SHA-256 от "Voxa Pixel", счётчик n-го 16-байтового блока — n (128 бит, big-endian).
/// </summary>
internal class DecryptedSubStream : SubStream {
    private readonly ICryptoTransform cipher;

    public DecryptedSubStream(Stream baseStream, long offset, long length) : base(baseStream, offset, length) {
        Aes aes = Aes.Create();
        aes.Mode = CipherMode.ECB;
        aes.Padding = PaddingMode.None;
        using (SHA256 sha = SHA256.Create()) aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes("Voxa Pixel"));
        cipher = aes.CreateEncryptor();
    }

    public override int Read(byte[] buffer, int offset, int count) {
        long start = Position;
        int read = base.Read(buffer, offset, count);
        byte[] counter = new byte[16];
        byte[] keyStream = new byte[16];
        for (int i = 0; i < read; i++) {
            long pos = start + i;
            if (i == 0 || pos % 16 == 0) {
                for (int b = 0; b < 8; b++) counter[15 - b] = (byte)((pos / 16) >> (8 * b));
                cipher.TransformBlock(counter, 0, 16, keyStream, 0);
            }
            buffer[offset + i] ^= keyStream[pos % 16];
        }
        return read;
    }
}
