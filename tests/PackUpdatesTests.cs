using System.Diagnostics;
using System.IO;
using Xunit;

public class PackUpdatesTests {
    private static string HealthArg(LauncherRun run) { return "--voxa-health-file=" + Path.Combine(run.App, ".update-health"); }

    [Fact]
    public void InstallsTheUpdateTheGameDownloadedAndStartsIt() {
        using (var run = new LauncherRun()) {
            run.PlaceGame();
            File.WriteAllText(run.Pck, "v1");
            LauncherRun.WriteDigest(run.Pck);
            File.WriteAllText(Path.Combine(run.App, "update.pck"), "v2");
            Assert.Equal(0, run.Run(LauncherRun.Launcher));
            string args = "--main-pack\t" + run.Pck + "\t--rendering-driver\topengl3\t--\t--voxa-launcher";
            Assert.Equal(new[] { "v1\t" + args, "v2\t" + args + "\t" + HealthArg(run) }, run.Log());
        }
    }

    [Fact]
    public void InstallsAPendingUpdateBeforeTheFirstStart() {
        using (var run = new LauncherRun()) {
            run.PlaceGame();
            File.WriteAllText(run.Pck + ".new", "v2");
            LauncherRun.WriteDigest(run.Pck + ".new");
            Assert.Equal(0, run.Run(LauncherRun.Launcher));
            Assert.Equal(new[] { "v2\t--main-pack\t" + run.Pck + "\t--rendering-driver\topengl3\t--\t--voxa-launcher\t" + HealthArg(run) }, run.Log());
        }
    }

    [Fact]
    public void RefusesAPendingPackWithAWrongDigest() {
        using (var run = new LauncherRun()) {
            File.WriteAllText(run.Pck, "v1");
            LauncherRun.WriteDigest(run.Pck);
            File.WriteAllText(run.Pck + ".new", "v2");
            File.Copy(run.Pck + ".sha256", run.Pck + ".new.sha256");
            Assert.Throws<InvalidDataException>(() => PackUpdates.ApplyPending(run.App));
            Assert.Equal("v1", File.ReadAllText(run.Pck));
            Assert.False(PackUpdates.ApplyPending(run.App));
        }
    }

    [Fact]
    public void DoesNotTrustAPackChangedAfterItsDigest() {
        using (var run = new LauncherRun()) {
            File.WriteAllText(run.Pck, "v1");
            LauncherRun.WriteDigest(run.Pck);
            Assert.True(PackUpdates.IsTrustedPack(run.Pck));
            File.WriteAllText(run.Pck, "v2");
            Assert.False(PackUpdates.IsTrustedPack(run.Pck));
        }
    }

    [Fact]
    public void StartupFailsWhereTheGameEndsWithoutTheHealthFile() {
        using (var run = new LauncherRun())
        using (Process game = Process.Start(new ProcessStartInfo("true") { UseShellExecute = false })) {
            string health = Path.Combine(run.App, ".update-health");
            Assert.False(PackUpdates.WaitForStartup(game, health));
            File.WriteAllText(health, "ok");
            Assert.True(PackUpdates.WaitForStartup(game, health));
        }
    }

    [Fact]
    public void RestoresThePreviousPackOrTheBuiltInOne() {
        using (var run = new LauncherRun()) {
            File.WriteAllText(run.Pck + ".new", "v2");
            LauncherRun.WriteDigest(run.Pck + ".new");
            Assert.True(PackUpdates.ApplyPending(run.App));
            PackUpdates.RestorePrevious(run.App);
            Assert.False(File.Exists(run.Pck));
            Assert.False(File.Exists(run.Pck + ".sha256"));

            File.WriteAllText(run.Pck, "v1");
            LauncherRun.WriteDigest(run.Pck);
            File.WriteAllText(run.Pck + ".new", "v2");
            LauncherRun.WriteDigest(run.Pck + ".new");
            Assert.True(PackUpdates.ApplyPending(run.App));
            Assert.Equal("v2", File.ReadAllText(run.Pck));
            PackUpdates.RestorePrevious(run.App);
            Assert.Equal("v1", File.ReadAllText(run.Pck));
            Assert.True(PackUpdates.IsTrustedPack(run.Pck));
        }
    }
}
