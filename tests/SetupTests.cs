using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Xunit;

/// <summary>Runs the built setup and the installed uninstaller as a user does, each test in a
/// sandbox folder with registry keys, link folder and search root of its own.</summary>
public class SetupTests : IDisposable
{
    static readonly string Repo = FindRepo(AppDomain.CurrentDomain.BaseDirectory);
    static readonly string Setup = Path.Combine(Repo, "out", "ZBZAI-Setup.exe");
    readonly string box = Path.Combine(Path.GetTempPath(), "zbzai-test-" + Guid.NewGuid().ToString("N"));
    readonly string reg = @"Software\ZBZAI-Tests\" + Guid.NewGuid().ToString("N");
    readonly string oldReg = @"Software\ZBZAI-Tests\" + Guid.NewGuid().ToString("N");
    string Log { get { return Path.Combine(box, "setup.log"); } }
    string Links { get { return Path.Combine(box, "links"); } }

    public SetupTests()
    {
        Directory.CreateDirectory(Path.Combine(box, "search"));
    }

    public void Dispose()
    {
        try { Directory.Delete(box, true); } catch { }
        Registry.CurrentUser.DeleteSubKeyTree(reg, false);
        Registry.CurrentUser.DeleteSubKeyTree(oldReg, false);
    }

    static string FindRepo(string dir)
    {
        return Directory.Exists(Path.Combine(dir, "stubs")) ? dir : FindRepo(Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar)));
    }

    // Runs an exe of the setup through mono with the stand-ins on PATH; ZBZAI_SETUP_NOSTART is set
    // unless start is true.
    int Run(string exe, string args, bool start = false)
    {
        var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false, WorkingDirectory = box };
        var env = psi.EnvironmentVariables;
        env["MONO_IOMAP"] = "all";
        env["PATH"] = Path.Combine(Repo, "stubs") + Path.PathSeparator + env["PATH"];
        env["ZBZAI_SETUP_REG"] = reg;
        env["ZBZAI_SETUP_OLDREG"] = oldReg;
        env["ZBZAI_SETUP_LINKS"] = Links;
        env["ZBZAI_SETUP_SEARCH"] = Path.Combine(box, "search");
        env.Remove("ZBZAI_SETUP_NOSTART");
        if (!start) env["ZBZAI_SETUP_NOSTART"] = "1";
        using (var p = Process.Start(psi))
        {
            Assert.True(p.WaitForExit(60000), "timed out: " + args);
            return p.ExitCode;
        }
    }

    int Install(string dest, bool start = false)
    {
        return Run(Setup, "/S \"/D=" + dest + "\" \"/LOG=" + Log + "\"", start);
    }

    static void Eventually(Func<bool> done, string what)
    {
        for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
        Assert.True(done(), what);
    }

    static string Value(string key, string name)
    {
        using (var k = Registry.CurrentUser.OpenSubKey(key)) return k == null ? null : k.GetValue(name) as string;
    }

    static void WriteData(string install)
    {
        Directory.CreateDirectory(Path.Combine(install, "data"));
        File.WriteAllText(Path.Combine(install, "data", "zbzai.db"), "learned");
    }

    // An install of the old ZAI branding, in a folder named ZAI, with its data and its key.
    string MakeZaiInstall()
    {
        string zai = Path.Combine(box, "apps", "ZAI");
        Directory.CreateDirectory(Path.Combine(zai, "data"));
        File.WriteAllText(Path.Combine(zai, "zai_server.py"), "");
        File.WriteAllText(Path.Combine(zai, "data", "zai.db"), "learned");
        using (var k = Registry.CurrentUser.CreateSubKey(oldReg))
        {
            k.SetValue("InstallLocation", zai);
            k.SetValue("DisplayVersion", "1.9");
        }
        return zai;
    }

    [Fact]
    public void SilentInstallPlacesProgramAndStartsIt()
    {
        string dest = Path.Combine(box, "ZBZAI");
        Assert.Equal(0, Install(dest, true));

        foreach (var f in new[] { "zbzai_server.py", "LICENSE.txt", "ZBZAI.exe", "runtime" })
            Assert.True(File.Exists(Path.Combine(dest, f)) || Directory.Exists(Path.Combine(dest, f)), f);
        Assert.False(Directory.Exists(Path.Combine(dest, "data")));
        // The uninstaller is the setup without its payload and trailer.
        var setup = File.ReadAllBytes(Setup);
        long bare = setup.Length - 16 - BitConverter.ToInt64(setup, setup.Length - 16);
        Assert.Equal(bare, new FileInfo(Path.Combine(dest, "Uninstall ZBZAI.exe")).Length);
        Assert.Equal(dest, Value(reg, "InstallLocation"));
        Assert.Equal("2.0.21", Value(reg, "DisplayVersion"));
        Assert.Equal("\"" + Path.Combine(dest, "Uninstall ZBZAI.exe") + "\" /uninstall /S", Value(reg, "QuietUninstallString"));
        Assert.Contains("TargetPath=" + Path.Combine(dest, "ZBZAI.exe"), File.ReadAllLines(Path.Combine(Links, "ZBZAI.lnk")));
        Assert.EndsWith("100% Done\r\n100% migrated: none\r\n", File.ReadAllText(Log));
        Eventually(() => File.Exists(Path.Combine(dest, "started.txt")), "ZBZAI.exe was not started");
    }

    [Fact]
    public void SilentUninstallKeepsDataAndRemovesItselfLater()
    {
        string dest = Path.Combine(box, "ZBZAI");
        Assert.Equal(0, Install(dest));
        WriteData(dest);
        string uninstaller = Path.Combine(dest, "Uninstall ZBZAI.exe");

        Assert.Equal(0, Run(uninstaller, "/uninstall /S"));

        // What is left at once: the data and the running uninstaller.
        Assert.Equal(new[] { "Uninstall ZBZAI.exe", "data" },
                     Directory.GetFileSystemEntries(dest).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        Assert.False(File.Exists(Path.Combine(Links, "ZBZAI.lnk")));
        Assert.Null(Registry.CurrentUser.OpenSubKey(reg));
        Eventually(() => !File.Exists(uninstaller), "the uninstaller was not removed");
        Assert.Equal("learned", File.ReadAllText(Path.Combine(dest, "data", "zbzai.db")));
    }

    [Fact]
    public void SilentUninstallWithPurgeRemovesTheFolder()
    {
        string dest = Path.Combine(box, "ZBZAI");
        Assert.Equal(0, Install(dest));
        WriteData(dest);

        Assert.Equal(0, Run(Path.Combine(dest, "Uninstall ZBZAI.exe"), "/uninstall /S /purge"));

        Eventually(() => !Directory.Exists(dest), "the install folder was not removed");
    }

    [Fact]
    public void UpdateMovesZaiFolderToZbzaiSibling()
    {
        string zai = MakeZaiInstall();
        string zbzai = Path.Combine(box, "apps", "ZBZAI");

        Assert.Equal(0, Run(Setup, "/S \"/LOG=" + Log + "\""));

        Assert.True(File.Exists(Path.Combine(zbzai, "zbzai_server.py")));
        Assert.Equal("learned", File.ReadAllText(Path.Combine(zbzai, "data", "zai.db")));
        Assert.False(Directory.Exists(zai));
        Assert.Null(Registry.CurrentUser.OpenSubKey(oldReg));
        Assert.Equal(zbzai, Value(reg, "InstallLocation"));
        // ZBZAI_SETUP_NOSTART keeps the program from starting.
        Thread.Sleep(1000);
        Assert.False(File.Exists(Path.Combine(zbzai, "started.txt")));
    }

    [Fact]
    public void NonEmptyZbzaiSiblingKeepsZaiFolder()
    {
        string zai = MakeZaiInstall();
        string zbzai = Path.Combine(box, "apps", "ZBZAI");
        Directory.CreateDirectory(zbzai);
        File.WriteAllText(Path.Combine(zbzai, "notes.txt"), "mine");

        Assert.Equal(0, Run(Setup, "/S \"/LOG=" + Log + "\""));

        Assert.True(File.Exists(Path.Combine(zai, "zbzai_server.py")));
        Assert.False(File.Exists(Path.Combine(zai, "zai_server.py")));
        Assert.Equal("learned", File.ReadAllText(Path.Combine(zai, "data", "zai.db")));
        Assert.Equal(new[] { Path.Combine(zbzai, "notes.txt") }, Directory.GetFileSystemEntries(zbzai));
        Assert.Equal(zai, Value(reg, "InstallLocation"));
    }

    [Fact]
    public void SnapRendersTheInstallPages()
    {
        Assert.Equal(0, Run(Setup, "\"/SNAP=" + Path.Combine(box, "snap") + "\""));

        Assert.Equal(new[] { "setup-0.png", "setup-1.png", "setup-2.png", "setup-3.png" },
                     Directory.GetFiles(Path.Combine(box, "snap")).Select(Path.GetFileName).OrderBy(n => n));
    }

    [Fact]
    public void DamagedPayloadIsReported()
    {
        // The marker is there, but the length it gives does not fit in the file.
        var setup = File.ReadAllBytes(Setup);
        var bad = setup.Take(setup.Length - 16).Concat(BitConverter.GetBytes((long)setup.Length)).Concat(setup.Skip(setup.Length - 8));
        string exe = Path.Combine(box, "bad.exe");
        File.WriteAllBytes(exe, bad.ToArray());

        Assert.Equal(1, Run(exe, "/S \"/D=" + Path.Combine(box, "ZBZAI") + "\" \"/LOG=" + Log + "\""));

        Assert.StartsWith("0% ERROR This setup file is damaged.", File.ReadAllText(Log));
        Assert.False(Directory.Exists(Path.Combine(box, "ZBZAI")));
    }

    [Fact]
    public void RelativeFolderIsRefusedWithItsReason()
    {
        Assert.Equal(1, Install("ZBZAI"));

        Assert.Equal("0% ERROR Choose a full folder path, like D:\\ZBZAI.\r\n", File.ReadAllText(Log));
        Assert.False(Directory.Exists(Path.Combine(box, "ZBZAI")));
    }

    [Fact]
    public void NewestEarlierDataOutsideTheDestinationIsBroughtOver()
    {
        string search = Path.Combine(box, "search"), dest = Path.Combine(search, "new", "ZBZAI");
        var now = DateTime.Now;
        // An older and a newer install in the search root, and the newest of all under the destination.
        foreach (var t in new[] { Tuple.Create("older", -2), Tuple.Create("newer", -1), Tuple.Create(Path.Combine("new", "ZBZAI", "backup"), 0) })
        {
            string install = Path.Combine(search, t.Item1);
            Directory.CreateDirectory(Path.Combine(install, "data"));
            File.WriteAllText(Path.Combine(install, "zbzai_server.py"), "");
            File.WriteAllText(Path.Combine(install, "data", "zbzai.db"), t.Item1);
            File.SetLastWriteTime(Path.Combine(install, "data", "zbzai.db"), now.AddHours(t.Item2));
        }

        Assert.Equal(0, Install(dest));

        Assert.Equal("newer", File.ReadAllText(Path.Combine(dest, "data", "zbzai.db")));
        Assert.EndsWith("100% migrated: " + Path.Combine(search, "newer") + "\r\n", File.ReadAllText(Log));
    }
}
