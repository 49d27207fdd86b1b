/*
 * A setup and uninstall wizard that works in one of two modes, chosen by the constructor flag.
 * ShowPage empties the body panel and calls the install or uninstall builder for the current page
 * index, and OnPaint reads that same index to draw the header's step marks. Next moves between
 * pages, and on a fresh install it checks that the chosen folder can be written. On the progress
 * page, Run does the Core work on a background thread, sends progress back through BeginInvoke and
 * then moves to the final page. While that work runs, the working flag blocks Cancel, Back, Next
 * and closing the window. Snap draws every page off screen to PNG files without starting any work.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

/// <summary>The stub's only window: a ZBZAI setup and uninstall assistant, gold and navy like the
/// program, glowing logo and all.</summary>
class SetupForm : Form
{
    readonly bool uninstall;
    /// <summary>
    /// Folder of an earlier install, or for uninstall the running executable's folder; on the
    /// install path a non-null value turns the wizard into update or repair.
    /// </summary>
    readonly string existing;
    readonly string existingVer;
    /// <summary>
    /// While set, the progress pages are built but Run is never called, so nothing is installed or
    /// removed.
    /// </summary>
    public bool Snapping;
    Image logo;
    Panel body;
    GoldButton next, back, cancel;
    /// <summary>
    /// Current page index, shared by the page builders, the step marks in OnPaint and Next.
    /// </summary>
    int page;
    /// <summary>
    /// Target folder; on the location page it always follows the trimmed path box text.
    /// </summary>
    string dest;
    CheckBox accept, desktop, startMenu, launch, keep;
    TextBox pathBox;
    Label pathNote, status;
    GoldBar bar;
    FlowLayoutPanel drives;
    /// <summary>
    /// working is true only while Run's thread is busy; finished makes the next Next click close
    /// the window; failed tells the final page to leave its body to Run's error labels.
    /// </summary>
    bool working, finished, failed;

    /// <summary>
    /// Renders each page of the current mode into dir as setup-N.png or uninstall-N.png, where N is
    /// the page index.
    /// </summary>
    public void Snap(string dir)
    {
        Snapping = true; Opacity = 0; ShowInTaskbar = false;
        // Places the transparent window far off screen, so it can lay out and paint without being
        // seen.
        StartPosition = FormStartPosition.Manual; Location = new Point(-3000, -3000);
        Show(); Application.DoEvents(); Directory.CreateDirectory(dir);
        // Page counts match the step lists in OnPaint: Confirm, Removing and Done, or Welcome,
        // Location, Installing and Done.
        int n = uninstall ? 3 : 4;
        for (int i = 0; i < n; i++)
        {
            ShowPage(i); Application.DoEvents();
            // Once a progress page has been built, this gives the bar and status a mid-run look
            // for the picture, because Snapping kept Run from filling them.
            if (bar != null) { bar.Value = 64; status.Text = "Installing ZBZAI's built-in Python ..."; }
            using (var bmp = new Bitmap(Width, Height))
            {
                DrawToBitmap(bmp, new Rectangle(0, 0, Width, Height));
                // The first capture is drawn over by this second one, which is taken after pending
                // window messages have been handled.
                Application.DoEvents(); DrawToBitmap(bmp, new Rectangle(0, 0, Width, Height));
                bmp.Save(Path.Combine(dir, (uninstall ? "uninstall-" : "setup-") + i + ".png"));
            }
        }
    }

    public SetupForm(bool uninstall)
    {
        this.uninstall = uninstall;
        existing = Core.ExistingDir();
        existingVer = Core.ExistingVersion();
        // Uninstall with no recorded install falls back to the folder that holds the running
        // executable.
        if (uninstall && existing == null) existing = Path.GetDirectoryName(Core.Self);
        dest = existing ?? Core.DefaultDir;
        Text = uninstall ? "Uninstall ZBZAI™" : "ZBZAI™ Setup";
        // If the icon or logo cannot be loaded it stays unset, and OnPaint then skips the logo.
        try { Icon = Icon.ExtractAssociatedIcon(Core.Self); } catch { }
        try { using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("ZBZAI.logo.png")) logo = Image.FromStream(s); }
        catch { }
        FormBorderStyle = FormBorderStyle.FixedSingle; MaximizeBox = false;
        StartPosition = FormStartPosition.CenterScreen; AutoScaleMode = AutoScaleMode.None;
        MinimizeBox = true; ClientSize = new Size(760, 520);
        BackColor = Theme.Bg; ForeColor = Theme.Ink; Font = Theme.Font(10);
        DoubleBuffered = true;

        // Only this panel is rebuilt per page; the 112-pixel header above it is painted by
        // OnPaint.
        body = new Panel { Location = new Point(40, 132), Size = new Size(680, 300), BackColor = Theme.Bg };
        Controls.Add(body);
        cancel = new GoldButton("Cancel", false) { Location = new Point(40, 456) };
        back = new GoldButton("Back", false) { Location = new Point(448, 456) };
        next = new GoldButton("Next", true) { Location = new Point(588, 456) };
        cancel.Click += (s, e) => { if (!working) Close(); };
        // Back and Cancel do nothing while work is running.
        back.Click += (s, e) => { if (!working && page > 0) ShowPage(page - 1); };
        next.Click += (s, e) => Next();
        Controls.AddRange(new Control[] { cancel, back, next });
        AcceptButton = null;
        ShowPage(0);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias;
        g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
        // Header band behind the logo, title and step marks, with a gold rule along its last row.
        var top = new Rectangle(0, 0, ClientSize.Width, 112);
        using (var lb = new LinearGradientBrush(top, Color.FromArgb(12, 17, 40), Color.FromArgb(24, 32, 70), 0f))
            g.FillRectangle(lb, top);
        using (var pen = new Pen(Theme.GoldDeep)) g.DrawLine(pen, 0, 111, ClientSize.Width, 111);
        using (var path = new GraphicsPath())
        {
            // The ellipse starts above the window, so the radial fade from alpha 70 to 0 shows as
            // a glow behind the logo.
            path.AddEllipse(10, -20, 150, 150);
            using (var pb = new PathGradientBrush(path))
            { pb.CenterColor = Color.FromArgb(70, 226, 185, 92); pb.SurroundColors = new[] { Color.FromArgb(0, 226, 185, 92) }; g.FillPath(pb, path); }
        }
        if (logo != null) g.DrawImage(logo, new Rectangle(40, 22, 68, 68));
        var tr = new RectangleF(124, 22, 300, 44);
        using (var titleF = Theme.Font(24, FontStyle.Bold))
        using (var tb = Theme.GoldBrush(tr)) g.DrawString("ZBZAI™", titleF, tb, tr.X, tr.Y);
        using (var subF = Theme.Font(10)) TextRenderer.DrawText(g, "Your own AI on your own network", subF, new Point(128, 66), Theme.Ink2);
        using (var smallF = Theme.Font(8.5f)) TextRenderer.DrawText(g, "Version " + Core.Version + "  ·  Copyright © PridaRo", smallF, new Point(128, 86), Theme.Ink3);

        // Step names line up with page indices, so the step at index page is the one that is
        // highlighted.
        string[] steps = uninstall ? new[] { "Confirm", "Removing", "Done" } : new[] { "Welcome", "Location", "Installing", "Done" };
        // Steps are laid out right to left from 40 pixels inside the right edge. Each step moves x
        // left by its text width, then 18 more for its dot, drawn at x+6 with a width of 7, then 6
        // more as a gap.
        int x = ClientSize.Width - 40;
        using (var stepF = Theme.Font(8.5f, FontStyle.Bold))
        for (int i = steps.Length - 1; i >= 0; i--)
        {
            var sz = TextRenderer.MeasureText(steps[i], stepF);
            x -= sz.Width;
            TextRenderer.DrawText(g, steps[i], stepF, new Point(x, 48),
                i == page ? Theme.Gold : i < page ? Theme.Ink2 : Theme.Ink3);
            x -= 18;
            using (var db = new SolidBrush(i <= page ? Theme.Gold : Theme.Line))
                g.FillEllipse(db, x + 6, 53, 7, 7);
            x -= 6;
        }
        base.OnPaint(e);
    }

    /// <summary>
    /// Adds a full-width label to the body at the given vertical offset and returns it, so callers
    /// can update it later.
    /// </summary>
    Label AddLabel(string text, float size, FontStyle st, Color c, int y, int h)
    {
        var l = new Label { Text = text, Font = Theme.Font(size, st), ForeColor = c, BackColor = Theme.Bg,
            Location = new Point(0, y), Size = new Size(680, h), AutoSize = false };
        body.Controls.Add(l); return l;
    }
    CheckBox AddCheckBox(string text, bool on, int x, int y, int w)
    {
        var cb = new CheckBox { Text = text, Checked = on, ForeColor = Theme.Ink, BackColor = Theme.Bg,
            Location = new Point(x, y), Size = new Size(w, 26), FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand };
        cb.FlatAppearance.BorderColor = Theme.Gold; cb.FlatAppearance.CheckedBackColor = Theme.GoldDeep;
        body.Controls.Add(cb); return cb;
    }

    void ShowPage(int p)
    {
        // Clearing drops every control of the last page, but fields such as accept, pathBox or
        // launch still point to the old controls and keep their values.
        page = p; body.Controls.Clear();
        // Resets the shared buttons; each page builder shows Back or disables Next as it needs.
        back.Visible = false; next.Enabled = true;
        if (uninstall) ShowUninstall(); else ShowInstall();
        // Repaints the header so the step marks follow the new page.
        Invalidate();
    }

    void ShowInstall()
    {
        if (page == 0)
        {
            bool upd = existing != null;
            // With no earlier install the heading says Install. With the same version it says
            // Repair, otherwise Update from old to new; an unknown old version shows as empty text
            // before the arrow.
            string heading = !upd ? "Install ZBZAI " + Core.Version : existingVer == Core.Version ? "Repair ZBZAI " + Core.Version : "Update ZBZAI " + (existingVer ?? "") + "  →  " + Core.Version;
            AddLabel(heading, 20, FontStyle.Bold, Theme.Ink, 0, 40);
            AddLabel((upd ? "ZBZAI is already on this PC. Setup replaces its program files and keeps everything ZBZAI has "
                + "learned: knowledge, chats, formats, coworkers, pictures and backups." :
                "A private AI for your whole network: chat, Studio for documents, pictures and songs, coworkers for office work, "
                + "and a knowledge vault that grows every day. Python is built in, nothing else to install."), 10.5f, FontStyle.Regular, Theme.Ink2, 48, 66);
            AddLabel(upd ? "✓  Your data folder is never touched\n✓  ZBZAI closes for a moment and starts again\n✓  Takes a few seconds"
                  : "✓  No administrator rights needed\n✓  Choose where to install, on any drive\n✓  Brings over what an earlier ZBZAI on this PC learned",
                10.5f, FontStyle.Regular, Theme.Gold, 124, 84);
            // The licence box starts checked, so Next starts enabled; unchecking it disables Next.
            accept = AddCheckBox("I accept the ZBZAI licence", true, 0, 224, 230);
            var lic = new LinkLabel { Text = "Read the licence", Location = new Point(240, 228), AutoSize = true,
                LinkColor = Theme.Gold, ActiveLinkColor = Theme.GoldLight, BackColor = Theme.Bg };
            lic.LinkClicked += (s, e) => ShowLicense();
            body.Controls.Add(lic);
            accept.CheckedChanged += (s, e) => next.Enabled = accept.Checked;
            next.Text = upd ? (existingVer == Core.Version ? "Repair" : "Update") : "Next";
        }
        else if (page == 1)
        {
            back.Visible = true; next.Text = "Install";
            AddLabel("Where should ZBZAI live?", 16, FontStyle.Bold, Theme.Ink, 0, 32);
            AddLabel("Pick a drive, or browse to any folder. ZBZAI needs about 60 MB, plus room for what it learns.", 10, FontStyle.Regular, Theme.Ink2, 36, 24);
            drives = new FlowLayoutPanel { Location = new Point(0, 66), Size = new Size(680, 84), BackColor = Theme.Bg, WrapContents = false, AutoScroll = true };
            // Only drives that are ready and fixed or removable get a card. A drive whose status
            // query throws is skipped.
            foreach (var d in DriveInfo.GetDrives())
            {
                bool ok = false; try { ok = d.IsReady && (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable); } catch { }
                if (!ok) continue;
                var card = new DriveCard(d) { Margin = new Padding(0, 0, 10, 0) };
                card.Click += (s, e) => PickDrive(card);
                drives.Controls.Add(card);
            }
            body.Controls.Add(drives);
            pathBox = new TextBox { Text = dest, Location = new Point(0, 162), Size = new Size(540, 28), BackColor = Theme.Panel,
                ForeColor = Theme.Ink, BorderStyle = BorderStyle.FixedSingle, Font = Theme.Font(10.5f) };
            // Every edit updates dest and checks it again, so drive cards, the note and Next stay
            // in step with the text.
            pathBox.TextChanged += (s, e) => { dest = pathBox.Text.Trim(); CheckPath(); };
            body.Controls.Add(pathBox);
            var browse = new GoldButton("Browse ...", false) { Location = new Point(552, 157), Size = new Size(128, 36) };
            browse.Click += (s, e) =>
            {
                using (var fb = new FolderBrowserDialog { Description = "Choose the folder for ZBZAI (a ZBZAI folder is created inside it)", ShowNewFolderButton = true })
                    if (fb.ShowDialog(this) == DialogResult.OK)
                        pathBox.Text = Path.GetFileName(fb.SelectedPath.TrimEnd('\\')).Equals("ZBZAI", StringComparison.OrdinalIgnoreCase) ? fb.SelectedPath : Path.Combine(fb.SelectedPath, "ZBZAI");
            };
            body.Controls.Add(browse);
            pathNote = AddLabel("", 9, FontStyle.Regular, Theme.Ink3, 198, 22);
            desktop = AddCheckBox("Desktop shortcut", true, 0, 230, 200);
            startMenu = AddCheckBox("Start menu shortcut", true, 210, 230, 220);
            launch = AddCheckBox("Start ZBZAI when setup finishes", true, 0, 262, 300);
            // Sets the note, drive selection and Next for the starting path before any edit.
            CheckPath();
        }
        else if (page == 2)
        {
            // Next and Cancel stay disabled until Run's completion step enables Cancel and changes
            // page.
            next.Enabled = false; cancel.Enabled = false; next.Text = "Installing";
            AddLabel(existing != null ? "Updating ZBZAI ..." : "Installing ZBZAI ...", 16, FontStyle.Bold, Theme.Ink, 0, 32);
            AddLabel(dest, 9.5f, FontStyle.Regular, Theme.Ink3, 36, 22);
            bar = new GoldBar { Location = new Point(0, 92), Size = new Size(680, 14) };
            body.Controls.Add(bar);
            status = AddLabel("Starting ...", 10, FontStyle.Regular, Theme.Ink2, 116, 44);
            if (!Snapping)
                Run(rep => Core.Install(dest, desktop == null || desktop.Checked, startMenu == null || startMenu.Checked, rep));
        }
        else
        {
            cancel.Visible = false;
            next.Text = failed ? "Close" : "Finish";
            // On failure Run adds the error labels after this page is built, so the body stays
            // empty here.
            if (failed) return;
            AddLabel(existing != null ? "ZBZAI is updated" : "ZBZAI is ready", 20, FontStyle.Bold, Theme.Ink, 0, 40);
            string info = existing != null
                ? "Version " + Core.Version + " is installed, and everything ZBZAI learned is just as it was."
                : "Find ZBZAI on your desktop and in the Start menu. When it starts, it shows the address everyone on your network can open, and your admin PIN.";
            // Core.Migrated is non-null only when the install brought data over from an earlier
            // folder.
            if (Core.Migrated != null) info += "\n\nBrought over what your earlier ZBZAI learned, from " + Core.Migrated + ". That folder is untouched; delete it when you are happy.";
            AddLabel(info, 10.5f, FontStyle.Regular, Theme.Ink2, 50, 110);
            AddLabel("Installed in " + dest, 9, FontStyle.Regular, Theme.Ink3, 170, 22);
            // A fresh install keeps the location page's launch box and its value; the new box
            // appears only if that page was never built. Updates leave launch null, so Next does
            // not start the program.
            if (existing == null) launch = launch ?? AddCheckBox("Start ZBZAI now", true, 0, 200, 300);
        }
    }

    void ShowUninstall()
    {
        if (page == 0)
        {
            AddLabel("Uninstall ZBZAI", 20, FontStyle.Bold, Theme.Ink, 0, 40);
            AddLabel("This removes ZBZAI's program files, shortcuts and its entry in Apps.", 10.5f, FontStyle.Regular, Theme.Ink2, 48, 26);
            // Keeping data is the default; this box's value picks what Core.Uninstall removes and
            // what the final page says.
            keep = AddCheckBox("Keep what ZBZAI has learned (knowledge, chats, formats, coworkers, backups), so a later install picks it up again", true, 0, 92, 680);
            keep.Height = 48;
            AddLabel("Folder: " + existing, 9, FontStyle.Regular, Theme.Ink3, 156, 22);
            next.Text = "Uninstall";
        }
        else if (page == 1)
        {
            next.Enabled = false; cancel.Enabled = false;
            AddLabel("Removing ZBZAI ...", 16, FontStyle.Bold, Theme.Ink, 0, 32);
            bar = new GoldBar { Location = new Point(0, 70), Size = new Size(680, 14) };
            body.Controls.Add(bar);
            status = AddLabel("Starting ...", 10, FontStyle.Regular, Theme.Ink2, 94, 44);
            // The box is read here on the UI thread, and the work thread only gets the copied
            // bool.
            bool keepData = keep.Checked;
            if (!Snapping) Run(rep => Core.Uninstall(existing, keepData, rep));
        }
        else
        {
            cancel.Visible = false; next.Text = "Close";
            if (failed) return;
            AddLabel("ZBZAI is removed", 20, FontStyle.Bold, Theme.Ink, 0, 40);
            // The kept-data message assumes the data sits in the data subfolder of existing.
            AddLabel(keep != null && keep.Checked
                ? "What ZBZAI learned is kept in " + Path.Combine(existing, "data") + ". Install ZBZAI again any time and it picks it up."
                : "ZBZAI and everything it learned are removed.",
                10.5f, FontStyle.Regular, Theme.Ink2, 50, 70);
            AddLabel("Thank you for using ZBZAI™ by PridaRo.", 10.5f, FontStyle.Regular, Theme.Gold, 130, 26);
        }
    }

    void PickDrive(DriveCard c)
    {
        // Marks only the clicked card as selected and repaints every card.
        foreach (var dc in drives.Controls.OfType<DriveCard>()) { dc.Selected = dc == c; dc.Invalidate(); }
        var sysRoot = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
        // The drive that holds the local app data folder gets Core.DefaultDir, and any other drive
        // gets a ZBZAI folder at its root, E:\ becoming E:\ZBZAI. Setting the text fires
        // TextChanged, which updates dest.
        pathBox.Text = c.Root.Equals(sysRoot, StringComparison.OrdinalIgnoreCase)
            ? Core.DefaultDir : Path.Combine(c.Root, "ZBZAI");
    }

    void CheckPath()
    {
        // Returns early until the location page has built the path box.
        if (pathBox == null) return;
        // An invalid path leaves root empty, so no drive card matches it.
        string root = ""; try { root = Path.GetPathRoot(Path.GetFullPath(dest)); } catch { }
        if (drives != null)
            foreach (var dc in drives.Controls.OfType<DriveCard>())
            {
                bool sel = dc.Root.Equals(root, StringComparison.OrdinalIgnoreCase);
                // Repaints only the cards whose selection changed.
                if (sel != dc.Selected) { dc.Selected = sel; dc.Invalidate(); }
            }
        string msg = null; bool ok = true;
        // A relative path is rejected; a path that makes the check throw is reported as an invalid
        // name.
        try { if (!Path.IsPathRooted(dest)) { ok = false; msg = "Choose a full folder path, like D:\\ZBZAI."; } }
        catch { ok = false; msg = "That folder name is not valid."; }
        long free = ok ? Core.FreeBytes(dest) : -1;
        // NeededBytes is the 60 MB the page shows. A negative free value means it is unknown and
        // does not block.
        if (ok && free >= 0 && free < Core.NeededBytes) { ok = false; msg = "Not enough free space on that drive."; }
        // A path inside Program Files is only a warning: ok stays true and Next stays enabled.
        if (ok && dest.IndexOf(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), StringComparison.OrdinalIgnoreCase) == 0)
            msg = "Program Files needs administrator rights; the default folder or another drive works without them.";
        // Free bytes are divided by 2^30 to give GB with one decimal, so 53687091200 bytes shows
        // as 50.
        pathNote.Text = msg ?? (free >= 0 ? (free / 1073741824.0).ToString("0.#") + " GB free on this drive. A ZBZAI folder is used as shown." : "");
        // Note colour: plain for no message, gold for a warning that still allows Next, red for an
        // error.
        pathNote.ForeColor = ok && msg == null ? Theme.Ink3 : ok ? Theme.Gold : Theme.Bad;
        next.Enabled = ok;
    }

    void ShowLicense()
    {
        var f = new Form { Text = "ZBZAI licence", ClientSize = new Size(560, 420), StartPosition = FormStartPosition.CenterParent,
            BackColor = Theme.Bg, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, Icon = Icon };
        // Line endings are first turned into LF and then into CRLF, so mixed endings all break
        // lines in the multiline box.
        var tb = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Text = Core.ReadLicense().Replace("\r\n", "\n").Replace("\n", "\r\n"),
            Location = new Point(16, 16), Size = new Size(528, 340), BackColor = Theme.Panel, ForeColor = Theme.Ink, BorderStyle = BorderStyle.None, Font = Theme.Font(10) };
        var b = new GoldButton("OK", true) { Location = new Point(412, 368) };
        b.Click += (s, e) => f.Close();
        f.Controls.Add(tb); f.Controls.Add(b);
        // The dialog is modal over the wizard and disposed once it is closed.
        using (f) f.ShowDialog(this);
    }

    /// <summary>
    /// Runs work on a background thread and passes it a callback that reports progress as a
    /// percentage and a status text.
    /// </summary>
    void Run(Action<Action<int, string>> work)
    {
        working = true;
        Action<int, string> rep = (pct, text) =>
        {
            // Reports that arrive after the window has been disposed are dropped instead of being
            // invoked.
            if (IsDisposed) return;
            BeginInvoke((MethodInvoker)(() => { if (bar != null) bar.Value = pct; if (status != null) status.Text = text; }));
        };
        // A background thread does not keep the process alive once the window is gone.
        new Thread(() =>
        {
            string err = null;
            // Any exception ends the work, and only its message is kept for the error page.
            try { work(rep); } catch (Exception ex) { err = ex.Message; }
            BeginInvoke((MethodInvoker)(() =>
            {
                working = false; cancel.Enabled = true;
                // On failure the page moves on with failed set, so the final page builds empty and
                // these error labels fill it.
                if (err != null) { failed = true; ShowPage(page + 1); AddLabel("Something went wrong", 20, FontStyle.Bold, Theme.Bad, 0, 40);
                    AddLabel(err + "\n\nNothing ZBZAI learned was touched. Close any ZBZAI window and run setup again, or choose another folder.", 10.5f, FontStyle.Regular, Theme.Ink2, 50, 140); }
                else ShowPage(page + 1);
            }));
        }) { IsBackground = true }.Start();
    }

    void Next()
    {
        if (working) return;
        // After the last page's actions have run, any further Next only closes the window.
        if (finished) { Close(); return; }
        int lastPage = uninstall ? 2 : 3;
        if (page == lastPage)
        {
            finished = true;
            // Starts the installed program only after a successful install with the launch box
            // checked, and only when ZBZAI_SETUP_NOSTART is unset. A failing launch is ignored.
            if (!uninstall && !failed && launch != null && launch.Checked && Environment.GetEnvironmentVariable("ZBZAI_SETUP_NOSTART") == null)
                try { Core.Launch(dest); } catch { }
            // After a successful uninstall, removal of the remaining files is handed to Core
            // together with the keep-data choice.
            if (uninstall && !failed) Core.RemoveSelfLater(existing, keep != null && keep.Checked);
            Close(); return;
        }
        // An update or repair goes from the welcome page straight to the progress page, without
        // the location page.
        if (!uninstall && page == 0 && existing != null) { ShowPage(2); return; }
        // Leaving the location page needs a writable folder; otherwise the reason is shown in red
        // and the page stays.
        if (!uninstall && page == 1) { string err; if (!Core.CanWrite(dest, out err)) { pathNote.Text = err; pathNote.ForeColor = Theme.Bad; return; } }
        ShowPage(page + 1);
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Closing is refused while work runs, including through the title bar button.
        if (working) { e.Cancel = true; return; }
        // Core.Cleanup runs on every close that is not cancelled here.
        Core.Cleanup(); base.OnFormClosing(e);
    }
}
