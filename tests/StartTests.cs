using System.Diagnostics;
using System.IO;
using Xunit;

public class StartTests {
    [Fact]
    public void StartsTheGameWithItsArgumentsAndEndsWithItsExitCode() {
        using (var run = new LauncherRun()) {
            run.PlaceGame();
            Assert.Equal(0, run.Run(LauncherRun.Launcher, "a", "b c"));
            Assert.Equal(0, run.Run(LauncherRun.Launcher, "--rendering-driver", "vulkan"));
            File.WriteAllText(run.Pck, "crash");
            LauncherRun.WriteDigest(run.Pck);
            Assert.Equal(3, run.Run(LauncherRun.Launcher));
            Assert.Equal(new[] {
                "embedded\t--rendering-driver\topengl3\ta\tb c\t--\t--voxa-launcher",
                "embedded\t--rendering-driver\tvulkan\t--\t--voxa-launcher",
                "crash\t--main-pack\t" + run.Pck + "\t--rendering-driver\topengl3\t--\t--voxa-launcher"
            }, run.Log());
        }
    }

    [Fact]
    public void ApplyUpdateGoesOnWhenTheAwaitedProcessHasEnded() {
        using (var run = new LauncherRun())
        using (Process ended = Process.Start(new ProcessStartInfo("true") { UseShellExecute = false })) {
            ended.WaitForExit();
            run.PlaceGame();
            Assert.Equal(0, run.Run(LauncherRun.Launcher, "--apply-update", "--wait-pid", ended.Id.ToString(), "x"));
            Assert.Equal(new[] { "embedded\t--rendering-driver\topengl3\tx\t--\t--voxa-launcher" }, run.Log());
        }
    }
}
