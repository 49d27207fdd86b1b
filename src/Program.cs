/*
 * Parses command-line switches, then runs setup either silently or through a form, returning 1 on
 * any exception and 0 otherwise. A payload is located first, and when none is found only uninstall
 * can run. With /SNAP= the form is handed that path and disposed without starting a message loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        // Switches match case-insensitively. For /D=, /LOG= and /SNAP=, only the first occurrence
        // counts, and the text after the prefix is used as given, so "/D=C:\App" yields "C:\App".
        var silent = args.Any(a => a.Equals("/S", StringComparison.OrdinalIgnoreCase));
        var uninstall = args.Any(a => a.Equals("/uninstall", StringComparison.OrdinalIgnoreCase));
        var dir = args.Where(a => a.StartsWith("/D=", StringComparison.OrdinalIgnoreCase))
                      .Select(a => a.Substring(3)).FirstOrDefault();
        var log = args.Where(a => a.StartsWith("/LOG=", StringComparison.OrdinalIgnoreCase))
                      .Select(a => a.Substring(5)).FirstOrDefault();

        // Each call appends one line to the /LOG= file only, such as "100% migrated: none". Write
        // failures are swallowed so logging cannot abort setup.
        Action<int, string> progress = (p, t) =>
        {
            if (log != null) { try { File.AppendAllText(log, p + "% " + t + "\r\n"); } catch { } }
        };

        try
        {
            Core.FindPayload();
            if (Core.PayloadLength == 0)
            {
                // without payload only uninstall is possible
                uninstall = true;
            }

            if (silent)
            {
                if (uninstall)
                {
                    var existing = Core.ExistingDir() ?? Path.GetDirectoryName(Core.Self);
                    var keepData = !args.Any(a => a.Equals("/purge", StringComparison.OrdinalIgnoreCase));
                    Core.Uninstall(existing, keepData, progress);
                    Core.RemoveSelfLater(existing, keepData);
                }
                else
                {
                    // The /D= path wins, then an existing install directory, then the default.
                    var target = dir ?? Core.ExistingDir() ?? Core.DefaultDir;
                    string reason;
                    if (!Core.CanWrite(target, out reason)) throw new Exception(reason);
                    Core.Install(target, true, true, progress);
                    progress(100, "migrated: " + (Core.Migrated ?? "none"));
                    // Any value in this variable, even an empty one, skips the launch.
                    if (Environment.GetEnvironmentVariable("ZBZAI_SETUP_NOSTART") == null)
                        Core.Launch(target);
                    Core.Cleanup();
                }
                return 0;
            }

            var snapPath = args.Where(a => a.StartsWith("/SNAP=", StringComparison.OrdinalIgnoreCase))
                               .Select(a => a.Substring(6)).FirstOrDefault();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (snapPath != null)
            {
                using (var f = new SetupForm(uninstall)) { f.Snap(snapPath); }
                return 0;
            }
            Application.Run(new SetupForm(uninstall));
            return 0;
        }
        catch (Exception ex)
        {
            progress(0, "ERROR " + ex.Message);
            // Silent runs report failures only through the log and the exit code.
            if (!silent) MessageBox.Show(ex.Message, "ZBZAI Setup", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return 1;
        }
    }
}
