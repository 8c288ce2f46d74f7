using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Xunit;

// Runs the built launcher under Mono with the stand-ins, in a temporary %LOCALAPPDATA% (XDG_DATA_HOME).
internal sealed class LauncherRun : IDisposable {
    public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    public static readonly string Launcher = Path.Combine(Bin, "VoxaPixel_Launcher.exe");
    public static readonly string Stubs = Path.GetFullPath(Path.Combine(Bin, "..", "..", "..", "..", "stubs"));
    public readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    public string App { get { return Path.Combine(Root, "VoxaPixel_App"); } }
    public string Pck { get { return Path.Combine(App, "VoxaPixel.pck"); } }

    public LauncherRun() { Directory.CreateDirectory(App); }

    public void PlaceGame() { File.Copy(Path.Combine(Bin, "VoxaPixel.exe"), Path.Combine(App, "VoxaPixel.exe")); }

    public string Pack(string dir, params string[] options) {
        string packed = Path.Combine(Root, "VoxaPixel_Launcher.exe");
        Assert.Equal(0, Exec("bash", new[] { Path.Combine(Stubs, "pack.sh"), Launcher, dir, packed }.Concat(options)));
        return packed;
    }

    public int Run(string launcher, params string[] args) { return Exec("mono", new[] { launcher }.Concat(args)); }

    public string[] Log() { return File.ReadAllLines(Path.Combine(App, "VoxaPixel.log")); }

    public static void WriteDigest(string file) {
        using (SHA256 sha = SHA256.Create()) {
            File.WriteAllText(file + ".sha256", BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(file))).Replace("-", "") + "  " + Path.GetFileName(file));
        }
    }

    private int Exec(string file, System.Collections.Generic.IEnumerable<string> args) {
        var psi = new ProcessStartInfo(file, string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false };
        psi.EnvironmentVariables["XDG_DATA_HOME"] = Root;
        psi.EnvironmentVariables["APPDATA"] = Root;
        psi.EnvironmentVariables["LD_LIBRARY_PATH"] = Stubs;
        using (Process p = Process.Start(psi)) {
            bool ended = p.WaitForExit(30000);
            if (!ended) p.Kill();
            Assert.True(ended, file + " did not end");
            return p.ExitCode;
        }
    }

    public void Dispose() { Directory.Delete(Root, true); }
}
