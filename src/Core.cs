/*
 * Installs and uninstalls a Windows program from a single executable that carries a zip archive
 * appended after its own bytes. FindPayload locates the archive, and OpenPackage copies it to a
 * temp file before anything reads it, so FindPayload has to run first. Install stops processes
 * running from the target folder, brings over data from an earlier install, extracts the program
 * files, writes a payload-free copy of itself as the uninstaller, adds shortcuts and a per-user
 * Uninstall registry entry, and then deletes leftovers from the old branding. Static fields carry
 * state between calls: ExistingDir sets Legacy and Install reads it. Environment variables can
 * redirect the registry keys, the shortcut folders and the data search roots.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Win32;

internal class Core
{
    /// <summary>
    /// FindPayload compares these 8 bytes with the last 8 bytes of the executable.
    /// </summary>
    public static readonly byte[] Magic = Encoding.ASCII.GetBytes("ZBZPACK1");
    public const string Version = "2.0.21";

    public const long NeededBytes = 60L * 1024 * 1024; // a fresh install needs ~60 MB
    public static string Legacy;        // folder of the old ZAI-branded install being upgraded, if any
    public static string Migrated;      // install whose data was brought over, if any
    /// <summary>
    /// Both keys are opened under HKEY_CURRENT_USER, so setting the variable points every registry
    /// read and write at another key.
    /// </summary>
    public static string RegKey { get { return Env("ZBZAI_SETUP_REG", @"Software\Microsoft\Windows\CurrentVersion\Uninstall\ZBZAI"); } }
    public static string OldRegKey { get { return Env("ZBZAI_SETUP_OLDREG", @"Software\Microsoft\Windows\CurrentVersion\Uninstall\ZAI"); } }
    public static string DefaultDir { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Programs\ZBZAI"); } }

    /// <summary>
    /// An empty variable is treated the same as an unset one, so the fallback applies.
    /// </summary>
    public static string Env(string name, string fallback)
    {
        var v = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(v) ? fallback : v;
    }

    public static string Self { get { return Assembly.GetExecutingAssembly().Location; } }

    // Payload lives at the end of this file: the zip, then 8 bytes length, then a magic marker.
    public static long PayloadStart;
    public static long PayloadLength;

    /// <summary>
    /// The trailer is 16 bytes: a payload length in the machine's byte order, then the marker. For
    /// example, in a 1000-byte file with a length of 600, PayloadStart is 1000 - 16 - 600 = 384. If
    /// the marker is absent, nothing is set, and PayloadStart and PayloadLength stay 0.
    /// </summary>
    public static void FindPayload()
    {
        using (var fs = File.OpenRead(Self))
        {
            if (fs.Length < 16) return;
            var tail = new byte[16];
            fs.Seek(-16, SeekOrigin.End);
            fs.Read(tail, 0, 16);
            for (int i = 0; i < 8; i++) if (tail[8 + i] != Magic[i]) return;
            long len = BitConverter.ToInt64(tail, 0);
            // A length that is not positive, or that exceeds the bytes before the trailer, means
            // the file was truncated or altered.
            if (len <= 0 || len > fs.Length - 16) throw new Exception("This setup file is damaged. Please download it again from product.example.");
            PayloadLength = len;
            PayloadStart = fs.Length - 16 - len;
        }
    }

    private static string tempZip;
    /// <summary>
    /// A folder counts as an install if it holds the server script under either its new or its old
    /// name. A null folder counts as no install.
    /// </summary>
    private static bool IsInstall(string d)
    {
        return d != null && (File.Exists(Path.Combine(d, "zbzai_server.py")) || File.Exists(Path.Combine(d, "zai_server.py")));
    }
    /// <summary>
    /// Returns null when the key is missing, when it has no string InstallLocation, or when that
    /// folder fails IsInstall.
    /// </summary>
    private static string KeyDir(string key)
    {
        using (var k = Registry.CurrentUser.OpenSubKey(key))
        {
            string d = k == null ? null : k.GetValue("InstallLocation") as string;
            return IsInstall(d) ? d : null;
        }
    }
    // Finds where a previous ZBZAI install lives: the ZBZAI key first, then an install
    // that still carries the old ZAI branding, which we migrate to the new name.
    public static string ExistingDir()
    {
        string d = KeyDir(RegKey);
        if (d != null) return d;
        d = KeyDir(OldRegKey);
        if (d == null) return null;
        // Legacy is set whenever the old key names a real install, even if the folder is kept.
        // Install later compares Legacy with the destination to decide whether to move data.
        Legacy = d;
        string name = Path.GetFileName(d.TrimEnd('\\'));
        if (!name.Equals("ZAI", StringComparison.OrdinalIgnoreCase)) return d;
        // A folder literally named "ZAI" moves to a "ZBZAI" sibling, unless that sibling
        // already holds something; then the old folder is reused.
        string sib = Path.Combine(Path.GetDirectoryName(d.TrimEnd('\\')), "ZBZAI");
        if (Directory.Exists(sib) && Directory.EnumerateFileSystemEntries(sib).Any()) return d;
        return sib;
    }

    /// <summary>
    /// The first key that has a DisplayVersion wins, checking the new key before the old one. A
    /// value that is not a string yields null.
    /// </summary>
    public static string ExistingVersion()
    {
        foreach (var rk in new[] { RegKey, OldRegKey })
        {
            using (var k = Registry.CurrentUser.OpenSubKey(rk))
            {
                if (k != null && k.GetValue("DisplayVersion") != null) return k.GetValue("DisplayVersion") as string;
            }
        }
        return null;
    }

    /// <summary>
    /// Any failure here, including an executable with no payload, falls back to the fixed notice
    /// instead of blocking setup.
    /// </summary>
    public static string ReadLicense()
    {
        try
        {
            using (var z = OpenPackage())
            {
                var e = z.GetEntry("ZBZAI/LICENSE.txt");
                if (e == null) return "Copyright © PridaRo. All rights reserved.";
                using (var r = new StreamReader(e.Open(), Encoding.UTF8)) return r.ReadToEnd();
            }
        }
        catch { return "Copyright © PridaRo. All rights reserved."; }
    }

    // Copies the embedded zip to a temp file once, so it can be read without seeking back.
    private static ZipArchive OpenPackage()
    {
        // The temp copy is reused for later calls in the same process and recreated only if it has
        // been deleted. Cleanup removes it.
        if (tempZip == null || !File.Exists(tempZip))
        {
            tempZip = Path.Combine(Path.GetTempPath(), "zbzai-package-" + Guid.NewGuid().ToString("N") + ".zip");
            using (var self = File.OpenRead(Self))
            using (var outf = File.Create(tempZip))
            {
                self.Seek(PayloadStart, SeekOrigin.Begin);
                var buf = new byte[1 << 20];
                // Reads are capped by the bytes left, so the 16-byte trailer is never copied into
                // the zip.
                long left = PayloadLength;
                while (left > 0)
                {
                    int n = self.Read(buf, 0, (int)Math.Min(buf.Length, left));
                    // A read that ends before PayloadLength bytes means the file is shorter than
                    // its trailer claims.
                    if (n <= 0) throw new Exception("This setup file is incomplete. Please download it again.");
                    outf.Write(buf, 0, n);
                    left -= n;
                }
            }
        }
        return ZipFile.OpenRead(tempZip);
    }

    public static void Cleanup()
    {
        try { if (tempZip != null) File.Delete(tempZip); } catch {}
    }

    // ---------------------------------------------------------- checks

    public static bool CanWrite(string dir, out string why)
    {
        why = null;
        try
        {
            // Blank or relative paths are rejected before anything touches the disk.
            if (string.IsNullOrWhiteSpace(dir) || !Path.IsPathRooted(dir))
            {
                why = "Choose a full folder path, like D:\\ZBZAI.";
                return false;
            }
            Directory.CreateDirectory(dir);
            var t = Path.Combine(dir, ".zbzai-write-test");
            File.WriteAllText(t, "ok");
            File.Delete(t);
            return true;
        }
        catch (UnauthorizedAccessException)
        {
            why = "Windows does not allow writing there without administrator rights. Pick another folder, for example D:\\ZBZAI or the default.";
            return false;
        }
        catch (Exception ex) { why = ex.Message; return false; }
    }

    /// <summary>
    /// Returns -1 on any failure, such as an invalid path or a drive that is not ready, so callers
    /// must treat a negative value as unknown.
    /// </summary>
    public static long FreeBytes(string dir)
    {
        try { return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(dir))).AvailableFreeSpace; }
        catch { return -1; }
    }

    // Stops a running ZBZAI out of the destination folder, so its files can be replaced.
    public static void StopRunning(string dir)
    {
        // The trailing backslash keeps a process in C:\ZBZAI2 from matching C:\ZBZAI.
        string root = Path.GetFullPath(dir).TrimEnd('\\') + "\\";
        foreach (var p in Process.GetProcesses())
        {
            try
            {
                // MainModule throws for processes this user cannot inspect. The catch below skips
                // those processes.
                string file = p.MainModule.FileName;
                // This executable is excluded so setup never kills itself when it runs from inside
                // the destination.
                if (file.StartsWith(root, StringComparison.OrdinalIgnoreCase) &&
                    !file.Equals(Self, StringComparison.OrdinalIgnoreCase))
                {
                    p.Kill();
                    p.WaitForExit(5000);
                }
            }
            catch {}
            finally { p.Dispose(); }
        }
    }

    /// <summary>
    /// report receives a percentage and a status line. Extraction covers 5 to 85, and the remaining
    /// steps use fixed values.
    /// </summary>
    public static void Install(string dest, bool desktop, bool startMenu, Action<int, string> report)
    {
        report(2, "Preparing ...");
        Directory.CreateDirectory(dest);
        StopRunning(dest);
        if (Legacy != null) StopRunning(Legacy);
        // True only when the old install lives in a different folder after normalization. An
        // install in the same folder is upgraded in place.
        bool migrating = Legacy != null && !Path.GetFullPath(Legacy).TrimEnd('\\')
            .Equals(Path.GetFullPath(dest).TrimEnd('\\'), StringComparison.OrdinalIgnoreCase);
        // Data is copied only when the destination has no data folder yet, so existing data is
        // never overwritten.
        if (migrating && !Directory.Exists(Path.Combine(dest, "data")) && Directory.Exists(Path.Combine(Legacy, "data")))
        {
            report(3, "Moving what ZBZAI learned to its new folder ...");
            CopyDir(Path.Combine(Legacy, "data"), Path.Combine(dest, "data"));
        }
        // This check comes after the migration copy, so data that was just moved counts as
        // existing and no search runs.
        bool freshPersonality = !File.Exists(Path.Combine(dest, "data", "zbzai.db")) &&
                                !File.Exists(Path.Combine(dest, "data", "zai.db"));
        using (var z = OpenPackage())
        {
            // Directory entries and any packaged data/ are skipped, so shipped files never replace
            // the user's data.
            var entries = z.Entries.Where(e => e.FullName.StartsWith("ZBZAI/") && !e.FullName.EndsWith("/") &&
                                               !e.FullName.StartsWith("ZBZAI/data/")).ToList();
            // Math.Max keeps the division safe for an empty package. For example, with a 200 MB
            // total and 100 MB done, the progress is 5 + 40 = 45.
            long total = Math.Max(1, entries.Sum(e => e.Length));
            long done = 0;
            foreach (var e in entries)
            {
                // The prefix "ZBZAI/" is 6 characters long.
                string rel = e.FullName.Substring(6).Replace('/', '\\');   // strip "ZBZAI/"
                if (rel.Contains("..")) continue;
                string target = Path.Combine(dest, rel);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // Each entry is extracted beside its target and then swapped in, so a failed
                // extraction never leaves a half-written target.
                string temp = target + ".new";
                e.ExtractToFile(temp, true);
                // A locked target gets 22 tries with 250 ms pauses, about 5 seconds in all, for
                // processes that were just killed to release their files. The IOException from the
                // last try propagates.
                for (int attempt = 0; ; attempt++)
                    try { if (File.Exists(target)) File.Delete(target); File.Move(temp, target); break; }
                    catch (IOException) { if (attempt > 20) throw; System.Threading.Thread.Sleep(250); }
                done += e.Length;
                report(5 + (int)(80 * done / total), rel.StartsWith("runtime") ? "Installing ZBZAI's built-in Python ..." : "Installing " + rel);
            }
        }

        report(87, "Adding the uninstaller ...");
        string uninstaller = Path.Combine(dest, "Uninstall ZBZAI.exe");
        try
        {
            var oldUninstall = Path.Combine(dest, "Uninstall ZAI.exe");
            // The old-brand uninstaller is kept when it is the executable now running.
            if (File.Exists(oldUninstall) && !oldUninstall.Equals(Self, StringComparison.OrdinalIgnoreCase)) File.Delete(oldUninstall);
        }
        catch {}
        // When setup already runs as the installed uninstaller, it does not copy onto itself.
        if (!uninstaller.Equals(Self, StringComparison.OrdinalIgnoreCase))
            using (var src = File.OpenRead(Self))
            using (var dst = File.Create(uninstaller))
            {
                // Only the bytes before the payload are copied. Without a payload, PayloadStart is
                // 0 and the whole file is copied.
                long left = PayloadStart > 0 ? PayloadStart : src.Length;   // strip the payload off the copy
                var buf = new byte[65536];
                while (left > 0)
                {
                    int n = src.Read(buf, 0, (int)Math.Min(buf.Length, left));
                    if (n <= 0) break;
                    dst.Write(buf, 0, n);
                    left -= n;
                }
            }

        if (freshPersonality)
        {
            report(90, "Looking for an earlier ZBZAI to bring over what it learned ...");
            string found = FindEarlierData(dest);
            if (found != null)
            {
                CopyDir(found, Path.Combine(dest, "data"));               // brings its ONE personality
                // Migrated records the install folder, which is the parent of the data folder that
                // was found.
                Migrated = Path.GetDirectoryName(found);
            }
        }

        report(94, "Adding shortcuts ...");
        foreach (string dir in LinkDirs(desktop, startMenu)) MakeShortcut(dir, dest);

        report(97, "Registering ZBZAI in Apps ...");
        Register(dest);

        // Old-brand files are removed only after the new files are in place. Failures are ignored
        // so setup still finishes.
        foreach (var old in new[] { "ZAI.exe", "zai_server.py", "START-ZAI.bat", "start-zai.sh",
                                    "ZAI.ico", "Uninstall ZAI.exe", "zai_core.cp312-win_amd64.pyd" })
            try { var p = Path.Combine(dest, old); if (File.Exists(p)) File.Delete(p); } catch {}
        if (Legacy != null)
        {
            // The old registry entry is removed even for an in-place upgrade, so Apps does not
            // list the program twice.
            try { Registry.CurrentUser.DeleteSubKeyTree(OldRegKey, false); } catch {}
            if (migrating)
            {
                report(99, "Removing the old ZAI folder ...");
                // The old folder is deleted only after its data has been copied into the
                // destination.
                try { Directory.Delete(Legacy, true); }
                catch {}
            }
        }
        report(100, "Done");
    }

    private static IEnumerable<string> LinkDirs(bool desktop, bool startMenu)
    {
        string test = Environment.GetEnvironmentVariable("ZBZAI_SETUP_LINKS");     // ';' separated, for smoke tests
        // When set, this list replaces both flags, and empty segments are dropped.
        if (!string.IsNullOrEmpty(test)) return test.Split(';').Where(s => s.Length > 0);
        var dirs = new List<string>();
        if (desktop) dirs.Add(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
        if (startMenu) dirs.Add(Environment.GetFolderPath(Environment.SpecialFolder.Programs));
        return dirs;
    }

    /// <summary>
    /// Uninstall uses this to clean both folders no matter which shortcuts setup created.
    /// </summary>
    private static IEnumerable<string> AllLinkDirs()
    {
        return LinkDirs(true, true);
    }

    /// <summary>
    /// Creates the folder if needed and deletes any old-brand shortcut there before writing the new
    /// one.
    /// </summary>
    private static void MakeShortcut(string dir, string dest)
    {
        Directory.CreateDirectory(dir);
        // CreateObject does the same COM activation as GetTypeFromProgID, and on Mono finds a class
        // with this ProgId beside the exe.
        dynamic shell = Microsoft.VisualBasic.Interaction.CreateObject("WScript.Shell");
        try { File.Delete(Path.Combine(dir, "ZAI.lnk")); } catch {}
        var lnk = shell.CreateShortcut(Path.Combine(dir, "ZBZAI.lnk"));
        // The target is chosen when the shortcut is created, so a launcher executable must already
        // be extracted to be preferred.
        lnk.TargetPath = Starter(dest);
        lnk.WorkingDirectory = dest;
        lnk.IconLocation = Path.Combine(dest, "ZBZAI.ico") + ",0";
        lnk.Description = "ZBZAI™ by PridaRo: your own AI on your own network";
        lnk.Save();
    }

    /// <summary>
    /// Writing under HKEY_CURRENT_USER needs no administrator rights. The uninstall strings quote
    /// the path and pass /uninstall, and add /S for a quiet run.
    /// </summary>
    private static void Register(string dest)
    {
        using (var k = Registry.CurrentUser.CreateSubKey(RegKey))
        {
            k.SetValue("DisplayName", "ZBZAI™ by PridaRo");
            k.SetValue("DisplayVersion", Version);
            k.SetValue("Publisher", "PridaRo");
            k.SetValue("InstallLocation", dest);
            k.SetValue("DisplayIcon", Path.Combine(dest, "ZBZAI.ico"));
            k.SetValue("URLInfoAbout", "https://product.example");
            k.SetValue("HelpLink", "https://product.example/#faq");
            k.SetValue("UninstallString", "\"" + Path.Combine(dest, "Uninstall ZBZAI.exe") + "\" /uninstall");
            k.SetValue("QuietUninstallString", "\"" + Path.Combine(dest, "Uninstall ZBZAI.exe") + "\" /uninstall /S");
            k.SetValue("NoModify", 1, RegistryValueKind.DWord);
            k.SetValue("NoRepair", 1, RegistryValueKind.DWord);
            long kb = 0;
            // The size is in KB, summed over the destination after extraction. It stays 0 if
            // enumeration fails.
            try { kb = new DirectoryInfo(dest).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) / 1024; } catch {}
            k.SetValue("EstimatedSize", (int)kb, RegistryValueKind.DWord);
        }
    }

    // Looks for ANY earlier real ZBZAI personality, anywhere plausible, so that switching to a
    // new folder does not silently abandon everything the app learned.
    private static string FindEarlierData(string dest)
    {
        string extra = Environment.GetEnvironmentVariable("ZBZAI_SETUP_SEARCH");
        IEnumerable<string> probe = !string.IsNullOrEmpty(extra)
            ? extra.Split(';')
            : new[] { Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                      Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"),
                      Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                      Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "OneDrive") };
        string best = null;
        DateTime when = DateTime.MinValue;
        foreach (string root in probe.Where(x => !string.IsNullOrEmpty(x) && Directory.Exists(x)).Distinct())
            Search(root, 0, dest, ref best, ref when);
        return best;
    }

    // depth from 0; probes every directory literally called "data" that holds a real install
    private static void Search(string dir, int depth, string dest, ref string best, ref DateTime when)
    {
        // The depth count is per root, so at most five levels below each root are searched.
        if (depth > 5) return;
        try
        {
            // Symbolic links and junctions are not followed, which avoids loops and searching
            // outside the roots.
            if ((File.GetAttributes(dir) & FileAttributes.ReparsePoint) != 0) return;
            // Anything under dest is skipped so the new install's own data is never chosen. The
            // trailing separators stop a sibling such as ZBZAI2 from counting as under ZBZAI.
            if ((dir + Path.DirectorySeparatorChar).StartsWith(dest.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar,
                                                              StringComparison.OrdinalIgnoreCase)) return;
            // The new database name is preferred. Otherwise the old name's path is tested by the
            // File.Exists below.
            string db = File.Exists(Path.Combine(dir, "zbzai.db")) ? Path.Combine(dir, "zbzai.db") : Path.Combine(dir, "zai.db");
            if (Path.GetFileName(dir).Equals("data", StringComparison.OrdinalIgnoreCase) && File.Exists(db)
                && IsInstall(Path.GetDirectoryName(dir)))
            {
                var t = File.GetLastWriteTime(db);
                // The comparison is strict, so on equal times the first folder found is kept. A
                // matching data folder is not searched further.
                if (t > when) { when = t; best = dir; }
                return;
            }
            foreach (string d in Directory.EnumerateDirectories(dir)) Search(d, depth + 1, dest, ref best, ref when);
        }
        catch {}
    }

    /// <summary>
    /// Copies recursively and overwrites same-named files. Files already in dst that are not in src
    /// are kept.
    /// </summary>
    private static void CopyDir(string src, string dst)
    {
        Directory.CreateDirectory(dst);
        foreach (string f in Directory.GetFiles(src)) File.Copy(f, Path.Combine(dst, Path.GetFileName(f)), true);
        foreach (string d in Directory.GetDirectories(src)) CopyDir(d, Path.Combine(dst, Path.GetFileName(d)));
    }

    // ---------------------------------------------------------- uninstall

    public static void Uninstall(string dest, bool keepData, Action<int, string> report)
    {
        report(5, "Closing ZBZAI ...");
        StopRunning(dest);
        report(20, "Removing ZBZAI's program files ...");
        var dir = new DirectoryInfo(dest);
        // Uninstall must never be held hostage by a locked file or an unwritable subfolder:
        // remove what we can, leave what we can't, and still finish the job.
        if (dir.Exists)
        {
            var items = dir.GetFileSystemInfos();
            int i = 0;
            foreach (var item in items)
            {
                i++;
                // keepData spares only the top-level data folder. Everything else goes.
                if (keepData && item.Name.Equals("data", StringComparison.OrdinalIgnoreCase)) continue;
                if (item.FullName.Equals(Self, StringComparison.OrdinalIgnoreCase)) continue;   // removed after we exit
                try { if (item is DirectoryInfo) ((DirectoryInfo)item).Delete(true); else item.Delete(); }
                catch {}
                // Progress moves from 20 to 80 in proportion to the number of top-level items
                // handled.
                report(20 + 60 * i / Math.Max(1, items.Length), "Removing " + item.Name);
            }
        }
        report(85, "Removing shortcuts ...");
        foreach (string d in AllLinkDirs())
            try
            {
                File.Delete(Path.Combine(d, "ZAI.lnk"));
                File.Delete(Path.Combine(d, "ZBZAI.lnk"));
            }
            catch {}

        report(92, "Removing ZBZAI from Apps ...");
        // Both keys are removed so that neither brand's entry stays in Apps. A missing key is not
        // an error here.
        try { Registry.CurrentUser.DeleteSubKeyTree(RegKey, false); } catch {}
        try { Registry.CurrentUser.DeleteSubKeyTree(OldRegKey, false); } catch {}
        report(100, "Done");
    }

    // The running uninstaller cannot delete its own exe; a short-delayed cmd.exe removes it after we exit.
    public static void RemoveSelfLater(string dest, bool keepData)
    {
        // Runs only when the uninstaller lives under the destination, since that is the file left
        // behind.
        if (!Self.StartsWith(dest, StringComparison.OrdinalIgnoreCase)) return;
        // Three pings to the loopback address give roughly two seconds for this process to exit
        // before del runs. Without keepData, the whole folder is removed too.
        string args = "/c ping 127.0.0.1 -n 3 >nul & del /f /q \"" + Self + "\"" + (keepData ? "" : " & rmdir /s /q \"" + dest + "\"");
        // The temp folder is the working directory so cmd.exe does not keep the destination open.
        Process.Start(new ProcessStartInfo("cmd.exe", args) { CreateNoWindow = true, UseShellExecute = false, WorkingDirectory = Path.GetTempPath() });
    }

    // ---------------------------------------------------------- finish

    public static string Starter(string dest)
    {
        string exe = Path.Combine(dest, "ZBZAI.exe");
        return File.Exists(exe) ? exe : Path.Combine(dest, "START-ZBZAI.bat");
    }

    public static void Launch(string dest)
    {
        // UseShellExecute lets a batch file open through its file association.
        Process.Start(new ProcessStartInfo(Starter(dest)) { WorkingDirectory = dest, UseShellExecute = true });
    }
}
