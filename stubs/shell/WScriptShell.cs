// Stand-in for the Windows Script Host shell object "WScript.Shell", which Mono cannot create
// through COM: Interaction.CreateObject finds this class by its ProgId beside the setup exe. It
// holds only what Core.MakeShortcut calls, and writes a shortcut as plain "Name=value" lines.
using System.IO;
using System.Runtime.InteropServices;

[ProgId("WScript.Shell")]
public class WshShell
{
    public WshShortcut CreateShortcut(string path)
    {
        return new WshShortcut { FullName = path };
    }
}

public class WshShortcut
{
    public string FullName { get; set; }
    public string TargetPath { get; set; }
    public string WorkingDirectory { get; set; }
    public string IconLocation { get; set; }
    public string Description { get; set; }

    public void Save()
    {
        File.WriteAllLines(FullName, new[] { "TargetPath=" + TargetPath, "WorkingDirectory=" + WorkingDirectory,
                                              "IconLocation=" + IconLocation, "Description=" + Description });
    }
}
