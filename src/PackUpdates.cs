using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// Установка пакетов обновления, загруженных игрой, и откат к предыдущей версии.
/// VoxaPixel.pck.new и VoxaPixel.pck.new.sha256 — ожидающий пакет и его SHA-256,
/// VoxaPixel.pck.prev и VoxaPixel.pck.prev.sha256 — предыдущая версия.
/// Нет VoxaPixel.pck — запускается пакет, встроенный в VoxaPixel.exe.
/// </summary>
internal static class PackUpdates {
    private const string PackName = "VoxaPixel.pck";
    private const string DigestTail = ".sha256";

    public static bool ApplyPending(string targetDir) {
        string pck = Path.Combine(targetDir, PackName);
        string pending = pck + ".new";
        if (!File.Exists(pending)) return false;
        if (!HasDigest(pending, pending + DigestTail)) {
            File.Delete(pending);
            File.Delete(pending + DigestTail);
            throw new InvalidDataException("Контрольная сумма загруженного обновления не совпадает. Обновление будет загружено заново.");
        }
        MoveOver(pck, pck + ".prev");
        MoveOver(pck + DigestTail, pck + ".prev" + DigestTail);
        MoveOver(pending, pck);
        MoveOver(pending + DigestTail, pck + DigestTail);
        return true;
    }

    public static bool IsTrustedPack(string pckFile) {
        return HasDigest(pckFile, pckFile + DigestTail);
    }

    public static bool WaitForStartup(Process p, string healthPath) {
        for (Stopwatch sw = Stopwatch.StartNew(); sw.ElapsedMilliseconds < 60000; ) {
            if (File.Exists(healthPath)) return true;
            if (p.WaitForExit(100)) return File.Exists(healthPath);
        }
        return false;
    }

    public static void RestorePrevious(string targetDir) {
        string pck = Path.Combine(targetDir, PackName);
        MoveOver(pck + ".prev", pck);
        MoveOver(pck + ".prev" + DigestTail, pck + DigestTail);
    }

    // Переносит from на место to; если from нет, удаляет и to.
    private static void MoveOver(string from, string to) {
        File.Delete(to);
        if (File.Exists(from)) File.Move(from, to);
    }

    private static bool HasDigest(string file, string digestFile) {
        if (!File.Exists(file) || !File.Exists(digestFile)) return false;
        string[] words = File.ReadAllText(digestFile).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return false;
        using (SHA256 sha = SHA256.Create())
        using (FileStream fs = File.OpenRead(file)) {
            return words[0].Equals(BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", ""), StringComparison.OrdinalIgnoreCase);
        }
    }
}
