/*
 * Drives the duplicate-folder window end to end through its handlers. Each test builds a throwaway
 * folder tree under the temp path, opens it as the main folder, and often runs a compare on the
 * worker thread. The message loop is pumped until the shared thread flag drops, so the worker's
 * updates to the window can run. The tests then read the grids, status text, button states and
 * files on disk. Helpers create the trees, compute the expected MD5 hashes, and simulate row
 * selection.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using U = Unit1.Globals;

// One class, so that xunit runs the tests one after another: the unit's state is static.
public class Form1Tests {
    /// <summary>
    /// xunit makes a new instance for each test, so this resets the static flags that earlier tests
    /// may leave set.
    /// </summary>
    public Form1Tests() {
        U.mCheckNames = false;
        U.mSelectDD4Delete = -1;
    }

    // Makes a main folder from "folder/file=content" entries; "folder/" alone makes an empty folder.
    static string Tree(params string[] entries) {
        // A fresh GUID name keeps each test's tree apart from every other run.
        var main = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        foreach (var e in entries) {
            var parts = e.Split('=');
            var path = Path.Combine(main, parts[0]);
            // An entry without "=" is itself a folder path, while a file entry only needs its
            // parent folder created.
            Directory.CreateDirectory(parts.Length == 1 ? path : Path.GetDirectoryName(path));
            if (parts.Length == 2) File.WriteAllText(path, parts[1]);
        }
        return main;
    }

    /// <summary>
    /// Runs the message loop until the condition holds or the time runs out, and returns the
    /// condition's final value. A compare blocks on the window until these messages are processed.
    /// </summary>
    static bool Pump(Func<bool> until, int ms = 30000) {
        var end = DateTime.Now.AddMilliseconds(ms);
        while (!until() && DateTime.Now < end) {
            // Without DoEvents, the worker's calls into the window wait forever because the test
            // holds the UI thread.
            Application.DoEvents();
            System.Threading.Thread.Sleep(1);
        }
        return until();
    }

    static string Md5(string s) {
        // Encoding.Default and lowercase two-digit hex give the expected form of the window's
        // hashes, for example "hello" becomes 32 hex characters.
        var hash = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.Default.GetBytes(s));
        return string.Concat(hash.Select(b => b.ToString("x2")));
    }

    // Opens the main folder through Open Main Folder, closing the dialog from a timer.
    static Unit1.Form1 Opened(string main) {
        var f = new Unit1.Form1();
        f.Show();
        f.folderBrowserDialog1.SelectedPath = main;
        using (var t = new Timer { Interval = 100 }) {
            // The dialog is modal, so the click handler only returns once this tick closes every
            // form other than the main window.
            t.Tick += (s, e) => { foreach (var d in Application.OpenForms.Cast<Form>().Where(d => d != f).ToArray()) d.Close(); };
            t.Start();
            f.button1_Click(f.button1, EventArgs.Empty);
        }
        return f;
    }

    static Unit1.Form1 Compared(string main) {
        var f = Opened(main);
        f.button2_Click(f.button2, EventArgs.Empty);
        // The compare runs on a worker thread, so results are read only after mThreadOn falls back
        // to false.
        Assert.True(Pump(() => !U.mThreadOn));
        return f;
    }

    static object[][] Rows(DataGridView grid) {
        return grid.Rows.Cast<DataGridViewRow>().Select(r => new[] { r.Cells[0].Value, r.Cells[1].Value }).ToArray();
    }

    static void Select(Unit1.Form1 f, int row) {
        f.dataGridView1.CurrentCell = f.dataGridView1.Rows[row].Cells[0];
        // Setting CurrentCell alone lists no partners; the KeyUp handler reads the current row,
        // and it is called here with null arguments.
        f.dataGridView1_KeyUp(f.dataGridView1, null);
    }

    static string[] Pairs = { "A/f1.txt=hello", "A/f2.txt=world", "B/f1.txt=hello", "B/f2.txt=world" };

    [Fact]
    public void StartOpensTheReadyWindow() {
        Unit1.Form1 seen = null;
        string status = null;
        bool[] enabled = null;
        using (var t = new Timer { Interval = 200 }) {
            t.Tick += (s, e) => {
                seen = Application.OpenForms.OfType<Unit1.Form1>().FirstOrDefault(w => w.Visible);
                if (seen == null) return;
                status = seen.toolStripStatusLabel1.Text;
                // The values are read inside the tick, while the window still exists, because
                // closing it ends Application.Run.
                enabled = new Control[] { seen.button1, seen.checkBox1, seen.button2, seen.button3, seen.button4, seen.button5, seen.dataGridView1, seen.dataGridView2 }.Select(c => c.Enabled).ToArray();
                seen.Close();
            };
            t.Start();
            // Invoking the entry point runs Main, and this call only returns once the tick has
            // closed the window.
            typeof(Unit1.Form1).Assembly.EntryPoint.Invoke(null, null);
        }
        Assert.NotNull(seen);
        Assert.NotEqual("", seen.Text);
        Assert.Equal("Ready", status);
        // At start only Open Main Folder and the name checkbox are usable.
        Assert.Equal(new[] { true, true, false, false, false, false, false, false }, enabled);
    }

    [Fact]
    public void OpenMainFolderCountsFoldersAndFilesBelowTheTop() {
        // top.txt sits directly in the main folder and is left out of the count of four files.
        var main = Tree(Pairs.Concat(new[] { "top.txt=x" }).ToArray());
        var f = Opened(main);
        Assert.Equal(main, f.textBox1.Text);
        Assert.Equal("Found 2 folder(s) and 4 file(s)", f.toolStripStatusLabel1.Text);
        Assert.True(f.button2.Enabled);
        f.Dispose();
        f = Opened(Tree("A/f1.txt=hello"));
        Assert.Equal("Found 1 folder(s) and 1 file(s)", f.toolStripStatusLabel1.Text);
        // With a single folder there is nothing to compare, so Start Compare stays disabled.
        Assert.False(f.button2.Enabled);
        f.Dispose();
    }

    [Fact]
    public void CompareListsTheDuplicateFolders() {
        // C has different content and D has no files, so neither appears among the doubles.
        var main = Tree(Pairs.Concat(new[] { "C/f1.txt=other", "D/" }).ToArray());
        var f = Compared(main);
        Assert.Equal(new[] { new object[] { 1, Path.Combine(main, "A") }, new object[] { 2, Path.Combine(main, "B") } }, Rows(f.dataGridView1));
        Assert.Equal("Compare is finished, found 2 double folders!", f.toolStripStatusLabel1.Text);
        Assert.Equal(0, f.progressBar1.Value);
        f.Dispose();
        // Files that can't be read give their folders no hash, so such folders never match.
        main = Tree("G/a.txt=1", "G/b.txt=2", "H/a.txt=3", "H/b.txt=4");
        // FileShare.None keeps the compare from reading these files until the locks are closed
        // after it.
        var locks = Directory.GetFiles(main, "*", SearchOption.AllDirectories).Select(p => new FileStream(p, FileMode.Open, FileAccess.ReadWrite, FileShare.None)).ToArray();
        f = Compared(main);
        foreach (var l in locks) l.Close();
        Assert.Empty(Rows(f.dataGridView1));
        f.Dispose();
    }

    [Fact]
    public void MustMatchAllNamesNeedsEqualFolderNames() {
        var main = Tree("a/x/f1.txt=same", "b/x/f1.txt=same", "c/y/f1.txt=same");
        var f = Opened(main);
        f.checkBox1.Checked = true;
        f.button2_Click(f.button2, EventArgs.Empty);
        Assert.True(Pump(() => !U.mThreadOn));
        // c/y has the same file content as the other two, but its folder name differs, so checking
        // the box leaves it out.
        Assert.Equal(new[] { new object[] { 1, Path.Combine(main, "a", "x") }, new object[] { 2, Path.Combine(main, "b", "x") } }, Rows(f.dataGridView1));
        f.Dispose();
    }

    [Fact]
    public void StopAbortsTheWorkerAndRestoresTheControls() {
        var f = Opened(Tree(Pairs));
        f.button2_Click(f.button2, EventArgs.Empty);
        // The second click on the same button acts as Stop while a compare is running.
        System.Threading.Thread.Sleep(300); // the worker now waits in Invoke for its first update
        f.button2_Click(f.button2, EventArgs.Empty);
        // The thread must already be dead when the click returns, before any further message
        // pumping.
        Assert.False(U.mThr.IsAlive);
        // The condition never holds, so this only pumps messages for 300 ms to let any queued
        // updates to the window run.
        Pump(() => false, 300);
        Assert.Equal("Process aborted!", f.toolStripStatusLabel1.Text);
        Assert.Equal(0, f.progressBar1.Value);
        Assert.Equal("Start Compare", f.button2.Text);
        Assert.True(f.button1.Enabled && f.button2.Enabled && !f.button3.Enabled);
        Assert.Empty(Rows(f.dataGridView1));
        f.Dispose();
    }

    [Fact]
    public void PauseHoldsTheWorkerUntilContinued() {
        var f = Opened(Tree(Pairs));
        f.button2_Click(f.button2, EventArgs.Empty);
        f.button3_Click(f.button3, EventArgs.Empty);
        Assert.Equal("Process paused...", f.toolStripStatusLabel1.Text);
        Pump(() => false, 300);
        Assert.True(U.mThreadOn);
        // Because the worker is a background thread, a paused compare cannot keep the process
        // alive.
        Assert.True(U.mThr.IsBackground); // closing the window while paused ends the program
        f.button3_Click(f.button3, EventArgs.Empty);
        Assert.Equal("Process continued...", f.toolStripStatusLabel1.Text);
        Assert.True(Pump(() => !U.mThreadOn));
        Assert.Equal("Compare is finished, found 2 double folders!", f.toolStripStatusLabel1.Text);
        // Closing the window during a compare lets the worker run out without touching it.
        f.button2_Click(f.button2, EventArgs.Empty);
        // The worker is still running when the window closes, and the test passes only if it then
        // finishes without throwing.
        f.Close();
        Assert.True(Pump(() => !U.mThreadOn));
    }

    [Fact]
    public void SelectingARowListsItsPartners() {
        var main = Tree(Pairs);
        var f = Compared(main);
        Select(f, 1);
        Assert.Equal(new[] { new object[] { 1, Path.Combine(main, "A") } }, Rows(f.dataGridView2));
        Assert.True(f.button5.Enabled);
        f.Dispose();
    }

    [Fact]
    public void DoubleClickOnAFolderThatIsGoneOpensNothing() {
        var main = Tree(Pairs);
        var f = Compared(main);
        Select(f, 0);
        f.dataGridView2.CurrentCell = f.dataGridView2.Rows[0].Cells[0];
        Directory.Delete(main, true);
        // A left-button double click with a click count of 2 on row 0, column 0. It is sent to
        // both grids after the whole tree is deleted, and the test passes if neither handler
        // throws.
        var click = new DataGridViewCellMouseEventArgs(0, 0, 0, 0, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
        f.dataGridView1_CellMouseDoubleClick(f.dataGridView1, click);
        f.dataGridView2_CellMouseDoubleClick(f.dataGridView2, click);
        f.Dispose();
    }

    [Fact]
    public void ExportWritesHashAndPathOfEveryListedFolder() {
        var main = Tree(Pairs.Concat(new[] { "C/f1.txt=other" }).ToArray());
        var f = Compared(main);
        var here = Environment.CurrentDirectory;
        // Export writes into the current directory, so the test switches to an empty folder and
        // restores the original in finally.
        Environment.CurrentDirectory = Tree("out/");
        try {
            f.button4_Click(f.button4, EventArgs.Empty);
            var file = Assert.Single(Directory.GetFiles("."));
            Assert.Matches(@"^list_double_folders_\d\d-\d\d-\d\d\.txt$", Path.GetFileName(file));
            // For a folder holding f1 with "hello" and f2 with "world", the folder hash is the MD5
            // of the two file hashes joined in that order.
            var hash = Md5(Md5("hello") + Md5("world"));
            Assert.Equal(new[] { hash + " - " + Path.Combine(main, "A"), hash + " - " + Path.Combine(main, "B") }, File.ReadAllLines(file));
        } finally {
            Environment.CurrentDirectory = here;
        }
        f.Dispose();
    }

    [Fact]
    public void DeleteRemovesThePartnersAndRecounts() {
        var main = Tree(Pairs.Concat(new[] { "AE/g.txt=e", "F/g.txt=e" }).ToArray());
        var f = Compared(main);
        // Nothing is selected yet, since mSelectDD4Delete is -1, so this click must delete
        // nothing.
        f.button5_Click(f.button5, EventArgs.Empty);
        Assert.True(Directory.Exists(Path.Combine(main, "B")));
        Select(f, 0);
        f.button5_Click(f.button5, EventArgs.Empty);
        // Deleting removes the selected row's partners, B, and keeps the selected folder A.
        Assert.False(Directory.Exists(Path.Combine(main, "B")));
        Assert.True(Directory.Exists(Path.Combine(main, "A")));
        // After the recount only the AE and F pair is left, listed with the numbers shown.
        Assert.Equal(new[] { new object[] { 2, Path.Combine(main, "AE") }, new object[] { 4, Path.Combine(main, "F") } }, Rows(f.dataGridView1));
        Assert.Equal("Compare is finished, found 2 double folders!", f.toolStripStatusLabel1.Text);
        f.Dispose();
    }

    [Fact]
    public void ResizeSharesTheExtraSpaceBetweenTheGrids() {
        var f = new Unit1.Form1();
        f.Show();
        f.Size = new System.Drawing.Size(1000, 500);
        // At 1000 by 500, both grids grow by the same amount and reach the same size.
        Assert.Equal(new System.Drawing.Size(476, 330), f.dataGridView1.Size);
        Assert.Equal(new System.Drawing.Size(476, 330), f.dataGridView2.Size);
        f.Dispose();
    }

    [Fact]
    public void MixHashesPassesOneEntryAndKeepsOrder() {
        var f = new Unit1.Form1();
        // A single hash comes back unchanged, while two hashes are joined and hashed, so "a" and
        // "b" give the MD5 of "ab".
        Assert.Equal("abc", f.GetMixHashes(new[] { "abc" }));
        Assert.Equal(Md5("ab"), f.GetMixHashes(new[] { "a", "b" }));
        Assert.NotEqual(f.GetMixHashes(new[] { "b", "a" }), f.GetMixHashes(new[] { "a", "b" }));
        f.Dispose();
    }

    [Fact]
    public void HashFileIsCachedByPathAndMixesTheNameWhenAsked() {
        var f = new Unit1.Form1();
        var file = Path.Combine(Tree("d/F.TXT=x"), "d", "F.TXT");
        U.mFilesList = new Unit1.mObjectData[0];
        // With two files to read, hashing one moves the progress bar to 50, one of two.
        U.mCountAllFiles = 2;
        Assert.Equal(Md5("x"), f.GetHashFile(file));
        Assert.Equal(50, f.progressBar1.Value);
        File.WriteAllText(file, "y");
        // The file's content has changed, but the hash from the first read is returned because
        // results are cached by path.
        Assert.Equal(Md5("x"), f.GetHashFile(file));
        U.mCheckNames = true;
        // With name checking on, the file name is lowercased and appended to the content hash, and
        // the result is hashed again.
        Assert.Equal(Md5(Md5("x") + "f.txt"), f.GetHashFile(file));
        var locked = Path.Combine(Tree("e/g.txt=z"), "e", "g.txt");
        // A file that cannot be opened yields an empty hash.
        using (new FileStream(locked, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) Assert.Equal("", f.GetHashFile(locked));
        f.Dispose();
    }

    [Fact]
    public void SortingFoldersSkipsEmptyFoldersAndTheRecountKeepsIndexes() {
        var f = new Unit1.Form1();
        U.mMainList = new[] { "", "", "h", "h" }.Select((h, i) => new Unit1.mFolderData { fullpath = "p" + i, hash = h }).ToArray();
        // The two empty hashes are skipped. The two entries with hash "h" make a pair, so the
        // count is 2, and only p3 is listed as p2's partner, with index 2.
        Assert.Equal(2, f.SortingFolders(true));
        Assert.Equal(new[] { 0, 0, 1, 2 }, U.mMainList.Select(m => m.index));
        Assert.Equal(new[] { "p3" }, U.mMainList[2].ddir);
        Assert.Equal(new[] { 2 }, U.mMainList[2].ddix);
        U.mMainList[3].hash = "";
        // The recount with false finds no pair once p3's hash is empty, but it leaves the indexes
        // from the first pass unchanged.
        Assert.Equal(0, f.SortingFolders(false));
        Assert.Equal(new[] { 0, 0, 1, 2 }, U.mMainList.Select(m => m.index));
        f.Dispose();
    }
}
