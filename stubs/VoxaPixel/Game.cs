// Stand-in for the Godot game VoxaPixel.exe, which is not rebuilt here. Each start appends a line to
// VoxaPixel.log: the text of the pack it runs (after --main-pack, else "embedded"), then its arguments,
// tab-separated. A pack whose text is "crash" exits with 3. Otherwise it writes the --voxa-health-file,
// and hands a downloaded update.pck over as VoxaPixel.pck.new with its SHA-256, exiting with 42.
using System;
using System.IO;
using System.Security.Cryptography;

internal static class Game {
    private static int Main(string[] args) {
        int packAt = Array.IndexOf(args, "--main-pack") + 1;
        string pack = packAt > 0 && packAt < args.Length ? File.ReadAllText(args[packAt]) : "embedded";
        File.AppendAllText("VoxaPixel.log", pack + "\t" + string.Join("\t", args) + Environment.NewLine);
        if (pack == "crash") return 3;
        foreach (string a in args) {
            if (a.StartsWith("--voxa-health-file=")) File.WriteAllText(a.Substring("--voxa-health-file=".Length), "ok");
        }
        if (!File.Exists("update.pck")) return 0;
        File.Move("update.pck", "VoxaPixel.pck.new");
        using (SHA256 sha = SHA256.Create())
        using (FileStream fs = File.OpenRead("VoxaPixel.pck.new")) {
            File.WriteAllText("VoxaPixel.pck.new.sha256", BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", ""));
        }
        return 42;
    }
}
