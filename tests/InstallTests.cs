using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class InstallTests {
    private static string MakeRelease(LauncherRun run) {
        string release = Path.Combine(run.Root, "release");
        Directory.CreateDirectory(Path.Combine(release, "data"));
        File.Copy(Path.Combine(LauncherRun.Bin, "VoxaPixel.exe"), Path.Combine(release, "VoxaPixel.exe"));
        File.WriteAllText(Path.Combine(release, "data", "info.txt"), "Voxa Pixel data");
        return release;
    }

    [Fact]
    public void UnpacksAPlainArchiveAndStartsTheGame() {
        using (var run = new LauncherRun()) {
            string packed = run.Pack(MakeRelease(run));
            File.WriteAllText(run.Pck, "old");
            File.WriteAllText(Path.Combine(run.App, "donatex_token.txt"), "token");
            Assert.Equal(0, run.Run(packed));
            Assert.Equal("Voxa Pixel data", File.ReadAllText(Path.Combine(run.App, "data", "info.txt")));
            Assert.True(File.Exists(Path.Combine(run.App, ".installed_stamp")));
            Assert.Equal("old", File.ReadAllText(run.Pck + ".preinstall.bak"));
            Assert.False(File.Exists(run.Pck));
            Assert.False(File.Exists(Path.Combine(run.App, "donatex_token.txt")));
            Assert.Single(run.Log());
        }
    }

    [Fact]
    public void UnpacksAnEncryptedArchiveByteForByte() {
        using (var run = new LauncherRun()) {
            string release = MakeRelease(run);
            Assert.Equal(0, run.Run(run.Pack(release, "--encrypt")));
            foreach (string file in new[] { "VoxaPixel.exe", Path.Combine("data", "info.txt") }) {
                Assert.Equal(File.ReadAllBytes(Path.Combine(release, file)), File.ReadAllBytes(Path.Combine(run.App, file)));
            }
        }
    }

    [Fact]
    public void SecondStartOfTheSameLauncherDoesNotUnpackAgain() {
        using (var run = new LauncherRun()) {
            string packed = run.Pack(MakeRelease(run));
            Assert.Equal(0, run.Run(packed));
            File.Delete(Path.Combine(run.App, "data", "info.txt"));
            Assert.Equal(0, run.Run(packed));
            Assert.False(File.Exists(Path.Combine(run.App, "data", "info.txt")));
            Assert.Equal(2, run.Log().Length);
        }
    }

    [Fact]
    public void SplashTakesProgressAndCloseBeforeItIsShown() {
        var splash = new SplashForm();
        Label status = splash.Controls.OfType<Label>().Single();
        ProgressBar progress = splash.Controls.OfType<ProgressBar>().Single();
        splash.UpdateProgress(50, "Voxa Pixel: 50%");
        splash.BeginInvoke((Action)delegate() { splash.Close(); });
        Application.Run(splash);
        Assert.Equal("Voxa Pixel: 50%", status.Text);
        Assert.Equal(50, progress.Value);
    }

    [Fact]
    public void SubStreamReadsOnlyInsideItsWindow() {
        var stream = new SubStream(new MemoryStream(Enumerable.Range(0, 100).Select(i => (byte)i).ToArray()), 10, 20);
        byte[] buffer = new byte[10];
        Assert.Equal(15, stream.Seek(-5, SeekOrigin.End));
        Assert.Equal(5, stream.Read(buffer, 0, 10));
        Assert.Equal(new byte[] { 25, 26, 27, 28, 29 }, buffer.Take(5));
        Assert.Equal(0, stream.Read(buffer, 0, 10));
    }
}
