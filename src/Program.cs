/*
 * Launches the app from a per-user install folder and keeps that folder current. On each start it
 * refreshes desktop shortcuts, waits for a previous process when asked to apply an update, and
 * lets only one instance run. If this executable carries a newer embedded archive, it unpacks it
 * behind a splash screen. It then runs the engine executable in a loop, restoring the previous
 * pack when an applied update fails its startup check or exits with an error. The single-instance
 * mutex is held for the whole run and released on exit.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.IO.Compression;
using System.Security.Cryptography;

internal static class Program {
    /// <summary>
    /// Callback shape for EnumWindows: it is called once per top-level window, and returning false
    /// stops the enumeration early.
    /// </summary>
    private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

    [DllImport("user32.dll", SetLastError=true, CharSet=CharSet.Auto)]
    static extern bool SetWindowText(IntPtr hWnd, string lpString);
    [DllImport("user32.dll")] static extern bool SetForegroundWindow(IntPtr hWnd);
    [DllImport("user32.dll")] static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
    [DllImport("user32.dll")] static extern bool EnumWindows(EnumWindowsProc enumProc, IntPtr lParam);
    [DllImport("user32.dll")] static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);
    [DllImport("user32.dll")] static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder lpString, int nMaxCount);
    [DllImport("user32.dll")] static extern bool IsWindowVisible(IntPtr hWnd);
    [DllImport("user32.dll", SetLastError=true)] private static extern bool SetWindowDisplayAffinity(IntPtr hWnd, uint dwAffinity);

    /// <summary>
    /// Creates or overwrites a shortcut named after the app on every Desktop folder found, pointing
    /// at exePath. Any failure is swallowed so startup continues without a shortcut.
    /// </summary>
    private static void EnsureDesktopShortcut(string exePath) {
        try {
            string appDir = Path.GetDirectoryName(exePath);
            string icoPath = Path.Combine(appDir, "icon.ico");
            // The ",0" suffix selects the first icon resource; icon.ico beside the target wins,
            // otherwise the target executable's own icon is used.
            string iconLocation = File.Exists(icoPath) ? icoPath + ",0" : exePath + ",0";

            var desktops = new List<string>();
            // Collects up to two Desktop folders, the shell Desktop and a OneDrive Desktop under
            // the user profile, skipping the second if it is the same path.
            string desk = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            if (!string.IsNullOrEmpty(desk) && Directory.Exists(desk)) desktops.Add(desk);
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            if (!string.IsNullOrEmpty(home)) {
                string oneDriveDesktop = Path.Combine(home, "OneDrive", "Desktop");
                if (Directory.Exists(oneDriveDesktop) && !desktops.Contains(oneDriveDesktop)) desktops.Add(oneDriveDesktop);
            }

            // The shell automation object is late-bound through its ProgID, so without it the
            // method returns quietly and writes nothing.
            Type shellType = Type.GetTypeFromProgID("WScript.Shell");
            if (shellType == null) return;
            object shell = Activator.CreateInstance(shellType);
            foreach (string d in desktops) {
                // Each Desktop has its own try, so a failure on one folder does not stop the
                // shortcut on the others.
                try {
                    string shortcutPath = Path.Combine(d, "Voxa Pixel.lnk");
                    object shortcut = shellType.InvokeMember("CreateShortcut",
                        BindingFlags.InvokeMethod, null, shell, new object[]{shortcutPath});
                    Type t = shortcut.GetType();
                    t.InvokeMember("TargetPath", BindingFlags.SetProperty, null, shortcut, new object[]{exePath});
                    t.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, shortcut, new object[]{appDir});
                    t.InvokeMember("IconLocation", BindingFlags.SetProperty, null, shortcut, new object[]{iconLocation});
                    t.InvokeMember("Description", BindingFlags.SetProperty, null, shortcut,
                        new object[]{"Voxa Pixel (Создатель: Ixretia)"});
                    t.InvokeMember("Save", BindingFlags.InvokeMethod, null, shortcut, null);
                } catch {}
            }
        } catch {}
    }

    /// <summary>
    /// Deletes a fixed list of file names directly under targetDir. Missing files are skipped and a
    /// file that cannot be deleted is left in place.
    /// </summary>
    private static void CleanObsoleteFiles(string targetDir) {
        try {
            string[] obsolete = new string[] {
                "update_config.json",
                "AvatarTracker.pck",
                "AvatarTracker_Installer.exe",
                "AvatarTracker_Standalone.exe",
                "VoxaPixel_Installer.exe",
                "donatex_bridge.py",
                "webcam_tracker.py",
                "Start_AvatarTracker.bat",
                "Start_Webcam_Tracking.bat",
                "Запустить_DonateX_Мост.bat",
                "Запустить_AvatarTracker.bat",
                "Запустить_Voxa.bat",
                "clean_ishie_cache.bat",
                "donatex_token.txt",
                "donationalerts_token.txt"
            };
            foreach (string fileName in obsolete) {
                string filePath = Path.Combine(targetDir, fileName);
                if (File.Exists(filePath)) {
                    try { File.Delete(filePath); } catch {}
                }
            }
        } catch {}
    }

    /// <summary>
    /// Удаляет остатки старых стандартных ресурсов.
    /// Файл удаляется только при совпадении SHA-256 с известной стандартной версией.
    /// Пользовательские модели и аксессуары (.vrm/.glb/.png и прочие файлы) не затрагиваются.
    /// </summary>
    private static void CleanLegacyAssets(string targetDir) {
        // Maps paths relative to targetDir to SHA-256 hex digests; a file is deleted only when its
        // digest equals the listed value.
        var legacy = new Dictionary<string, string> {
            // models/
            { "models/default_avatar.vrm",  "5b7b22549d378c875fbe4465ae4c83081bbfb42f7bfb98a1c2a02622541cbcfe" },
            { "models/default_model.glb.import", "f0338102faace0b7b2b7df6f6f70e2eba18e96031fab1e82b34dad3810270552" },
            { "models/default_model_0.png", "749ca27dff19d8cec616dd2ee60fc277ea3698ae3875ec3d53c6ad714f13f0b1" },
            { "models/default_model_0.png.import", "12372318b83a4cc885f3e491de0e6646cab719f801a0d24ee5b23a6ba8fb5512" },
            { "models/default_skin.png.import", "7a20083c52dcf49e4b1200a886919a14ad96e02c36e1ccd1fbbf3326e8eafe86" },
            // accessories/
            { "accessories/anime_girl_texture.png",  "8735d729267288a74fd03c807d3e2989dfeb8d94c6c51a2aff833aa93983961f" },
            { "accessories/badge_0.png",             "6abe6932a6ded16fc31d444861b70cd5f6756f4de9f84e555592741d2a29c4a7" },
            { "accessories/badge_1.png",             "555dc6b6d41c09cc1f7776ab7ba84d872dbeee5707c97ae0118b9a526ffb1771" },
            { "accessories/tail_0.png",              "483e58edf324e5bfab2ef444a6b95ae2e55e20390fc73aa7f9f70db578bf2466" },
            { "accessories/tail_1.png",              "c8b6a466ae42cea3ded570abbc238e90c1cf0c80a5c05ec383e273756fbaa128" },
            { "accessories/tail_2.png",              "c793785854b2db8d31c0ea8ea93b9f4161f26b987248b2c9bcd7f139cb1745cc" },
            { "accessories/tail_3.png",              "1ea340c49131862912fd34c592227e188bcbfd7e6996cba3b3a9f8e96366aa3d" }
        };

        // Не удаляем стандартный ресурс, если он всё ещё указан пользовательской настройкой выбора.
        string appData = Environment.GetEnvironmentVariable("APPDATA");
        // Without APPDATA the user settings cannot be checked, so nothing is deleted.
        if (string.IsNullOrEmpty(appData)) return;
        string userDataDir = Path.Combine(appData, "Godot", "app_userdata", "Voxa Pixel");
        var referencedParts = new System.Text.StringBuilder();
        try {
            // The settings and blueprint files and their .bak copies are joined into one text,
            // which the name check below searches. A read error returns before any deletion.
            foreach (string fileName in new[] { "settings.cfg", "settings.cfg.bak", "blueprints.json", "blueprints.json.bak" }) {
                string path = Path.Combine(userDataDir, fileName);
                if (File.Exists(path)) referencedParts.AppendLine(File.ReadAllText(path));
            }
        } catch (IOException) { return; }
        catch (UnauthorizedAccessException) { return; }
        string referenced = referencedParts.ToString();

        using (SHA256 sha = SHA256.Create()) {
            foreach (var item in legacy) {
                // This is a plain substring search on the file name. If "tail_0.png" appears
                // anywhere in the joined settings, accessories/tail_0.png is kept whatever its
                // contents.
                if (referenced.LastIndexOf(Path.GetFileName(item.Key), StringComparison.OrdinalIgnoreCase) >= 0)
                    continue;
                string p = Path.Combine(targetDir, item.Key);
                if (!File.Exists(p)) continue;
                try {
                    string hash;
                    using (FileStream fs = File.OpenRead(p)) {
                        // BitConverter gives uppercase hex pairs joined by dashes; removing the
                        // dashes leaves 64 characters, matched against the lowercase table without
                        // regard to case.
                        hash = BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", "");
                    }
                    if (hash.Equals(item.Value, StringComparison.OrdinalIgnoreCase))
                        File.Delete(p);
                } catch (IOException) {
                } catch (UnauthorizedAccessException) { }
            }
        }
    }

    [STAThread]
    private static int Main(string[] args) {
        // selfPath is read both for the embedded archive trailer and for the install stamp below.
        string selfPath = Assembly.GetExecutingAssembly().Location;
        string targetDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VoxaPixel_App");
        string installedLauncher = Path.Combine(targetDir, "VoxaPixel_Launcher.exe");
        string godotExe = Path.Combine(targetDir, "VoxaPixel.exe");
        string pckFile = Path.Combine(targetDir, "VoxaPixel.pck");
        // Ярлык на рабочий стол обновляем всегда, даже без свежей распаковки. Это сохраняет название
        // и иконку даже после обновления, в котором сам .exe не изменился.
        EnsureDesktopShortcut(File.Exists(installedLauncher) ? installedLauncher : (File.Exists(godotExe) ? godotExe : selfPath));

        // Авто-обновление: при флаге --apply-update ждём выхода процесса,
        // указанного в --wait-pid, прежде чем продолжить.
        bool applyUpdateRequested = false;
        // The flag can appear at any position. With it set, the loop below waits on the process
        // named by the value after --wait-pid.
        if (args != null) foreach (string a in args) if (a == "--apply-update") applyUpdateRequested = true;

        if (applyUpdateRequested && args != null) {
            for (int i = 0; i + 1 < args.Length; i++) {
                int parentPid;
                if (args[i] == "--wait-pid" && int.TryParse(args[i + 1], out parentPid)) {
                    // Waits up to 15 seconds and exits with code 1 if that process is still
                    // running. A process that has already gone makes GetProcessById throw
                    // ArgumentException, which counts as done.
                    try { using (var parent = Process.GetProcessById(parentPid)) { if (!parent.WaitForExit(15000)) return 1; } }
                    catch (ArgumentException) {}
                }
            }
        }

        bool isFirstInstance = false;
        Mutex singleInstanceMutex = null;
        // The mutex is requested with initial ownership. A second instance started for an update
        // waits up to 5 seconds for it, and an abandoned mutex counts as acquired. If the mutex
        // cannot be created at all, the launcher runs as the first instance.
        try { singleInstanceMutex = new Mutex(true, "VoxaPixel_Main_Mutex", out isFirstInstance); if (!isFirstInstance && applyUpdateRequested) { try { isFirstInstance = singleInstanceMutex.WaitOne(5000, false); } catch (AbandonedMutexException) { isFirstInstance = true; } } } catch { isFirstInstance = true; }
        // A non-first instance looks for a visible window whose title is exactly the app title or
        // starts with its DEBUG variant. It shows and focuses that window, stops the enumeration,
        // and exits with 0.
        if (!isFirstInstance) { EnumWindows(delegate(IntPtr hWnd, IntPtr lParam) { var sb = new System.Text.StringBuilder(256); GetWindowText(hWnd, sb, 256); string title = sb.ToString(); if (title == "Voxa Pixel" || title.StartsWith("Voxa Pixel (DEBUG)")) { if (IsWindowVisible(hWnd)) { ShowWindowAsync(hWnd, 9); SetForegroundWindow(hWnd); return false; } } return true; }, IntPtr.Zero); return 0; }

        try {

            // Определяем, содержит ли EXE встроенный архив пакета
            bool hasEmbedded = false;
            bool isEncrypted = false;
            long zipLen = 0;
            // The last 12 bytes of this executable form a trailer: an Int64 archive length, then a
            // UInt32 marker. Any read error leaves hasEmbedded false.
            try {
                using (FileStream fs = File.Open(selfPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                    if (fs.Length >= 12) {
                        fs.Seek(-12, SeekOrigin.End);
                        byte[] trailer = new byte[12];
                        fs.Read(trailer, 0, 12);
                        zipLen = BitConverter.ToInt64(trailer, 0);
                        uint marker = BitConverter.ToUInt32(trailer, 8);
                        // Only the two marker values are accepted, and the first one means the
                        // archive is encrypted. The length must be positive and must fit in front
                        // of the trailer.
                        if (marker == 1448629059u || marker == 1515734611u) {
                            if (zipLen > 0 && fs.Length >= zipLen + 12) {
                                hasEmbedded = true;
                                isEncrypted = (marker == 1448629059u);
                            }
                        }
                    }
                }
            } catch {}

            // Определяем, нужно ли распаковывать архив заново
            FileInfo fi = new FileInfo(selfPath);
            // The stamp combines file size and last-write ticks, e.g. "1000000_" followed by the
            // tick count. Replacing or touching the executable therefore forces a fresh unpack.
            string currentStamp = fi.Length.ToString() + "_" + fi.LastWriteTimeUtc.Ticks.ToString();
            string stampPath = Path.Combine(targetDir, ".installed_stamp");
            bool needsUnpacking = hasEmbedded;
            // Unpacking is skipped only when the saved stamp matches and the engine executable
            // still exists. An unreadable stamp causes a reinstall.
            if (hasEmbedded && File.Exists(stampPath) && File.Exists(godotExe)) {
                try {
                    string saved = File.ReadAllText(stampPath).Trim();
                    if (saved == currentStamp) needsUnpacking = false;
                } catch {}
            }

            // Runs on every start, including when no archive is embedded or the install is already
            // current.
            CleanObsoleteFiles(targetDir);

            if (needsUnpacking) {
                // The extraction runs on a background thread while the main STA thread runs the
                // splash message loop.
                SplashForm splash = new SplashForm();
                new Thread(delegate() {
                    try {
                        if (!Directory.Exists(targetDir)) Directory.CreateDirectory(targetDir);

                        using (FileStream selfFs = File.Open(selfPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                            // The archive ends just before the trailer. With a file length of
                            // 1,000,000 and zipLen of 900,000, it starts at offset 99,988.
                            long baseOffset = selfFs.Length - 12 - zipLen;
                            using (Stream zipStream = isEncrypted ? new DecryptedSubStream(selfFs, baseOffset, zipLen) : new SubStream(selfFs, baseOffset, zipLen))
                            using (ZipArchive archive = new ZipArchive(zipStream, ZipArchiveMode.Read)) {
                                int total = archive.Entries.Count;
                                int count = 0;
                                foreach (ZipArchiveEntry entry in archive.Entries) {
                                    count++;
                                    string outPath = Path.Combine(targetDir, entry.FullName);
                                    // An entry with an empty Name is a directory entry, so it only
                                    // creates the folder. File entries overwrite existing files.
                                    if (string.IsNullOrEmpty(entry.Name)) {
                                        Directory.CreateDirectory(outPath);
                                    } else {
                                        string dir = Path.GetDirectoryName(outPath);
                                        if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                                        entry.ExtractToFile(outPath, true);
                                        // The percentage is truncated. Entry 3 of 8 reports 37,
                                        // and directory entries advance the count without updating
                                        // the splash.
                                        int pct = (int)(count * 100d / total);
                                        splash.UpdateProgress(pct, "Voxa Pixel: Установка и распаковка (" + pct + "%)...");
                                    }
                                }
                            }
                        }

                        // Сохраняем копии прежних пакетов и удаляем их, чтобы запускалась распакованная версия
                        foreach (string tail in new[] { "", ".new", ".new.sha256" }) {
                            // With the pack file gone, the launch loop adds no --main-pack
                            // argument unless that file exists again by then.
                            string src = pckFile + tail;
                            if (File.Exists(src)) {
                                File.Copy(src, src + ".preinstall.bak", true);
                                File.Delete(src);
                            }
                        }

                        // Удаляем устаревшие и исключенные файлы
                        CleanObsoleteFiles(targetDir);
                        // Runs after extraction, so stock assets are removed even when the archive
                        // just wrote them.
                        CleanLegacyAssets(targetDir);

                        // The stamp is written only after every step above succeeds, so an
                        // interrupted install is retried on the next start.
                        File.WriteAllText(stampPath, currentStamp);
                        EnsureDesktopShortcut(File.Exists(installedLauncher) ? installedLauncher : godotExe);
                    } catch (Exception ex) {
                        // Environment.Exit ends the whole process, including the splash loop on
                        // the main thread.
                        MessageBox.Show("Ошибка запуска Voxa Pixel:\n" + ex.Message, "Voxa Pixel", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Environment.Exit(1);
                    } finally {
                        // The splash belongs to the main thread, so it is closed through
                        // BeginInvoke. That ends Application.Run and lets Main continue.
                        splash.BeginInvoke((Action)delegate() { splash.Close(); });
                    }
                }) { IsBackground = true }.Start();

                Application.Run(splash);
            }

            // This also covers an executable with no embedded archive run before any install has
            // happened.
            if (!File.Exists(godotExe)) { MessageBox.Show("Не удалось найти исполняемый файл в " + targetDir, "Voxa Pixel", MessageBoxButtons.OK, MessageBoxIcon.Error); return 1; }

            bool pendingApplied = false;
            // A failed update apply is reported, and the current version starts with
            // pendingApplied left false.
            try { pendingApplied = PackUpdates.ApplyPending(targetDir); } catch (Exception ex) { MessageBox.Show("Обновление не установлено. Будет запущена текущая версия.\n" + ex.Message, "Voxa Pixel", MessageBoxButtons.OK, MessageBoxIcon.Warning); }

            while (true) {
                string healthPath = Path.Combine(targetDir, ".update-health");
                // The old health file is removed so that only a file written by this launch counts
                // for the startup check.
                if (pendingApplied && File.Exists(healthPath)) File.Delete(healthPath);

                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = godotExe; psi.WorkingDirectory = targetDir;
                string mainPackArg = "";
                // The pack is passed explicitly only when it exists and PackUpdates.IsTrustedPack
                // accepts it.
                if (File.Exists(pckFile) && PackUpdates.IsTrustedPack(pckFile)) mainPackArg = "--main-pack \"" + pckFile + "\"";
                string defaultDriverArg = "--rendering-driver opengl3";
                System.Text.StringBuilder argsSb = new System.Text.StringBuilder(mainPackArg);
                bool hasDriverArg = false;
                // Any argument containing "--rendering-driver" suppresses the default driver. That
                // argument is still forwarded by the loop below.
                if (args != null) foreach (string a in args) if (a.Contains("--rendering-driver")) { hasDriverArg = true; }
                if (!hasDriverArg) { if (argsSb.Length > 0) argsSb.Append(" "); argsSb.Append(defaultDriverArg); }

                // Launcher-only flags are dropped: --apply-update, and --wait-pid together with
                // the value after it. Arguments containing spaces are wrapped in quotes unless
                // they already start with one.
                if (args != null && args.Length > 0) {
                    for (int i = 0; i < args.Length; i++) {
                        string a = args[i];
                        if (a == "--apply-update") continue;
                        if (a == "--wait-pid") { i++; continue; }
                        if (argsSb.Length > 0) argsSb.Append(" ");
                        if (a.Contains(" ") && !a.StartsWith("\"")) argsSb.Append("\"").Append(a).Append("\"");
                        else argsSb.Append(a);
                    }
                }
                // Together with the next line, this makes --voxa-launcher always follow a "--"
                // separator. For ["--wait-pid","12","a b"] the result is: --rendering-driver
                // opengl3 "a b" -- --voxa-launcher.
                if (args == null || Array.IndexOf(args, "--") < 0) argsSb.Append(" --");
                argsSb.Append(" --voxa-launcher");
                // The health file path is passed only while an applied update is waiting for its
                // startup check.
                if (pendingApplied) argsSb.Append(" \"--voxa-health-file=").Append(healthPath).Append("\"");
                psi.Arguments = argsSb.ToString().Trim();
                psi.UseShellExecute = false;

                using (Process p = Process.Start(psi)) {
                    // The child handle is registered with JobManager before the null check throws
                    // on a failed start.
                    if (p != null) { JobManager.AddProcess(p.Handle); }
                    if (p == null) throw new InvalidOperationException("Не удалось запустить приложение.");
                    // If the updated version fails PackUpdates.WaitForStartup, it is killed, the
                    // previous pack is restored, and the loop relaunches without an update
                    // pending.
                    if (pendingApplied && !PackUpdates.WaitForStartup(p, healthPath)) {
                        if (!p.HasExited) { p.Kill(); p.WaitForExit(); }
                        PackUpdates.RestorePrevious(targetDir);
                        pendingApplied = false;
                        MessageBox.Show("Обновлённая версия не прошла проверку запуска. Восстановлена предыдущая версия.", "Voxa Pixel", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        continue;
                    }

                    var sb = new System.Text.StringBuilder(256);
                    // For each visible window owned by the child, " (DEBUG)" or "(DEBUG)" is
                    // removed from the title and the result is trimmed.
                    EnumWindowsProc enumDelegate = delegate(IntPtr hWnd, IntPtr lParam) {
                        uint procId; GetWindowThreadProcessId(hWnd, out procId);
                        if ((int)procId == p.Id && IsWindowVisible(hWnd)) {
                            sb.Length = 0; GetWindowText(hWnd, sb, 256); string title = sb.ToString();
                            if (title.Contains("(DEBUG)")) { string newTitle = title.Replace(" (DEBUG)", "").Replace("(DEBUG)", "").Trim(); SetWindowText(hWnd, newTitle); }
                        }
                        return true;
                    };
                    // Rescans the windows every 500 ms until the child exits, because the child
                    // can set or reset its title at any time.
                    Thread watcher = new Thread(delegate() { while (!p.HasExited) { Thread.Sleep(500); if (p.HasExited) return; EnumWindows(enumDelegate, IntPtr.Zero); } }); watcher.IsBackground = true; watcher.Start();
                    // Waits at most one second for the watcher after the child exits. The watcher
                    // is a background thread, so it cannot keep the process alive.
                    p.WaitForExit(); watcher.Join(1000);

                    // Exit code 42 makes the launcher apply pending updates and start the child
                    // again. A failed apply relaunches the current version.
                    if (p.ExitCode == 42) {
                        try { pendingApplied = PackUpdates.ApplyPending(targetDir); } catch (Exception ex) { pendingApplied = false; MessageBox.Show("Не удалось установить обновление. Текущая версия будет запущена снова.\n" + ex.Message, "Voxa Pixel", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
                        continue;
                    }
                    // A non-zero exit while an update is pending restores the previous pack and
                    // relaunches. Any other exit code is returned as the launcher's own.
                    if (p.ExitCode != 0 && pendingApplied) { PackUpdates.RestorePrevious(targetDir); pendingApplied = false; continue; }
                    return p.ExitCode;
                }
            }
        } catch (Exception ex) { MessageBox.Show("Непредвиденная ошибка запуска:\n" + ex.Message, "Voxa Pixel", MessageBoxButtons.OK, MessageBoxIcon.Error); return 1;
        } finally { if (singleInstanceMutex != null) { try { singleInstanceMutex.ReleaseMutex(); } catch {} singleInstanceMutex.Dispose(); } }
    }

}
