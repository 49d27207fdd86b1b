using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WindowTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "zbzai-window-" + Guid.NewGuid().ToString("N"));

    public WindowTests()
    {
        // Keys of its own, so no install on this machine changes what the wizard shows.
        Environment.SetEnvironmentVariable("ZBZAI_SETUP_REG", @"Software\ZBZAI-Tests\" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("ZBZAI_SETUP_OLDREG", @"Software\ZBZAI-Tests\" + Guid.NewGuid().ToString("N"));
    }

    public void Dispose()
    {
        try { Directory.Delete(dir, true); } catch { }
    }

    [Fact]
    public void SetupAndUninstallWizardsRenderEveryPage()
    {
        using (var f = new SetupForm(false)) f.Snap(dir);
        using (var f = new SetupForm(true)) f.Snap(dir);
        foreach (var name in new[] { "setup-0", "setup-1", "setup-2", "setup-3", "uninstall-0", "uninstall-1", "uninstall-2" })
            Assert.True(new FileInfo(Path.Combine(dir, name + ".png")).Length > 0, name);
    }
}
