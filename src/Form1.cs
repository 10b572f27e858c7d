/*
 * Finds folders whose contents are identical, at any depth below a chosen root, then lists,
 * exports or deletes the duplicates. button1_Click records the root, counts the files inside its
 * subfolders and lists every subfolder. button2_Click starts GetHashesThread on a background
 * thread. That thread hashes each folder through GetHashFolder, GetHashFile (cached in mFilesList)
 * and GetMixHashes, and hands the result to SortingFolders, which numbers and pairs the matches in
 * mMainList. The UI thread and the worker share all state through static Globals fields. Every
 * control change goes through UpdateInterface's 17-character command string, where 'x' leaves a
 * control as it is.
 */
using System;
using System.Linq;

namespace Unit1 {
    /// <summary>
    /// Layout comes from InitializeComponent, which the constructor runs. The handlers below drive
    /// a scan, pause, stop, export and delete cycle through Globals.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form {
        internal System.Windows.Forms.Button button1;
        internal System.Windows.Forms.TextBox textBox1;
        internal System.Windows.Forms.Button button2;
        internal System.Windows.Forms.Button button3;
        internal System.Windows.Forms.Button button4;
        internal System.Windows.Forms.Button button5;
        internal System.Windows.Forms.DataGridView dataGridView1;
        internal System.Windows.Forms.DataGridView dataGridView2;
        internal System.Windows.Forms.ProgressBar progressBar1;
        internal System.Windows.Forms.StatusStrip statusStrip1;
        internal System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        internal System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        internal System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        internal System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        internal System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        internal System.Windows.Forms.CheckBox checkBox1;
        internal System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        
        public void bb() {
        }
        internal void Form1_Load(System.Object sender, System.EventArgs e) {
        }
        internal void Form1_SizeChanged(System.Object sender, System.EventArgs e) {
            // The baseline matches the designer: at the 800x400 minimum size each grid is
            // Round(0)+376 = 376 wide and 400-170 = 230 high. At 1000 wide each grid becomes
            // 100+376 = 476.
            var mWidth = PABCSystem.PABCSystem.Round((Size.Width - MinimumSize.Width) / 2.0) + 376;
            var mHeight = Size.Height - 170;
            dataGridView1.Size = new System.Drawing.Size(mWidth, mHeight);
            dataGridView2.Size = new System.Drawing.Size(mWidth, mHeight);
        }
        internal void button1_Click(System.Object sender, System.EventArgs e) {
            folderBrowserDialog1.ShowDialog();
            Globals.mMainPath = folderBrowserDialog1.SelectedPath;
            // An empty SelectedPath means no folder is known, so nothing is scanned and the
            // buttons stay as they are.
            if (Globals.mMainPath != "") {
                // Counts files at every depth minus the files directly in the root. Only files
                // inside subfolders are hashed, so this is the progress denominator GetHashFile
                // divides by.
                Globals.mCountAllFiles = 
                    PABCSystem.PABCSystem.EnumerateAllFiles(Globals.mMainPath, "*.*").Count() - 
                    PABCSystem.PABCSystem.EnumerateFiles(Globals.mMainPath, "*.*").Count();
                
                // Holds every subfolder at any depth, but not the root itself. GetHashesThread
                // later turns each one into one mMainList entry.
                Globals.mFoldersList = PABCSystem.PABCSystem.EnumerateAllDirectories(Globals.mMainPath);
                
                Globals.mNameStatusLabel = 
                    "Found " + 
                    Globals.mFoldersList.Count().ToString() + 
                    " folder(s) and " + 
                    Globals.mCountAllFiles.ToString() + 
                    " file(s)";
                // Shows the path, clears and disables both grids, and disables Pause, Export and
                // Delete. Ord(count > 1) puts '1' at position 11 only when at least two folders
                // exist, so Start is enabled only when there is something to compare.
                UpdateInterface("x11x0x1x0xx" + PABCSystem.PABCSystem.Ord(Globals.mFoldersList.Count() > 1).ToString() + "x0001");
            }
        }
        
        internal void button2_Click(System.Object sender, System.EventArgs e) {
            if (Globals.mMainPath != "") {
                if (Globals.mThreadOn) {
                    // A suspended thread cannot reach its end, so Join would wait on it forever.
                    // It is resumed first so the abort can finish it.
                    if (Globals.mThreadSuspend) Globals.mThr.Resume();
                    Globals.mThr.Abort();
                    Globals.mThr.Join();
                    Globals.mThreadOn = false;
                    Globals.mThreadSuspend = false;
                    Globals.mNameStatusLabel = "Process aborted!";
                    // Chr(50) is '2', and UpdateInterface subtracts 50 from it, so the progress
                    // bar returns to 0. The rest re-enables the root button and checkbox, relabels
                    // button2 "Start Compare" and disables Pause, Export and Delete.
                    UpdateInterface("" + PABCSystem.PABCSystem.Chr(50).ToString() + "xxxxxxxxx1x10001");
                } else {
                    // Clearing the cache makes each file be read again. It also restarts the
                    // progress count, which GetHashFile takes from mFilesList.Length.
                    Array.Resize(ref Globals.mFilesList, 0);
                    Globals.mThr = new System.Threading.Thread(GetHashesThread);
                    // A background worker ends with the program when the window is closed, even
                    // while paused.
                    Globals.mThr.IsBackground = true;
                    Globals.mThr.Start();
                    Globals.mThreadOn = true;
                    Globals.mThreadSuspend = false;
                    Globals.mNameStatusLabel = "Processed...";
                    // Clears and disables both grids, locks the root button and checkbox, turns
                    // button2 into "Stop Compare", and enables Pause while disabling Export and
                    // Delete.
                    UpdateInterface("xx1x0x1x0x0x01001");
                }
            }
        }
        
        internal void button3_Click(System.Object sender, System.EventArgs e) {
            // Pause and continue toggle on mThreadSuspend. Writing the label directly leaves
            // mNameStatusLabel untouched, so the next update with position 16 set shows the stored
            // status again.
            if (Globals.mThreadOn & Globals.mThreadSuspend) {
                Globals.mThreadSuspend = false;
                toolStripStatusLabel1.Text = "Process continued...";
                Globals.mThr.Resume();
            } else {
                Globals.mThreadSuspend = true;
                toolStripStatusLabel1.Text = "Process paused...";
                Globals.mThr.Suspend();
            }
        }
        
        internal void button4_Click(System.Object sender, System.EventArgs e) {
            PABCSystem.Text mFile = default(PABCSystem.Text);
            PABCSystem.PABCSystem.TextFileInit(ref mFile);
            var mDateNow = System.DateTime.Now;
            // The name carries the current time as two-digit fields: 14:05:09 gives
            // list_double_folders_14-05-09.txt. The path is relative, so the file lands in the
            // process's working directory.
            var mFilename = "list_double_folders_" + mDateNow.Hour.ToString("00") + "-" + mDateNow.Minute.ToString("00") + "-" + mDateNow.Second.ToString("00") + ".txt";
            PABCSystem.PABCSystem.AssignFile(mFile, mFilename);
            PABCSystem.PABCSystem.Rewrite(mFile);
            {
                int stop = Globals.mMainList.Length - 1;
                for (int i = 0; i <= stop; i++) {
                    // Index 0 marks a folder with no match, or one already handled by a delete.
                    // Only matched folders are written, one "hash - path" line each, in mMainList
                    // order.
                    if (Globals.mMainList[i].index > 0) {
                        PABCSystem.PABCSystem.Writeln(mFile, Globals.mMainList[i].hash + " - " + Globals.mMainList[i].fullpath);
                    }
                }
            }
            PABCSystem.PABCSystem.CloseFile(mFile);
            System.Diagnostics.Process.Start("notepad", mFilename);
        }
        
        internal void button5_Click(System.Object sender, System.EventArgs e) {
            // mSelectDD4Delete is -1 until a row in the left grid has been chosen through
            // UpdateInterface position 7.
            if (Globals.mSelectDD4Delete == -1 || Globals.mMainList[Globals.mSelectDD4Delete].index == 0) return;
            var mI = Globals.mSelectDD4Delete;
            // Set when any duplicate fails to delete. In that case the list is left as it was and
            // only a warning is shown.
            var mDDX = false;
            {
                int stop = Globals.mMainList[mI].ddir.Length - 1;
                for (int i = 0; i <= stop; i++) {
                    var mH = Globals.mMainList[mI].ddir[i];
                    try {
                        // Deletes every listed duplicate recursively. IOException and
                        // UnauthorizedAccessException are caught and reported. The selected folder
                        // itself is kept.
                        if (System.IO.Directory.Exists(mH)) System.IO.Directory.Delete(mH, true);
                    } catch (System.IO.IOException) {
                        mDDX = true;
                    } catch (System.UnauthorizedAccessException) {
                        mDDX = true;
                    }
                }
            }
            // Both grids are cleared and disabled before the outcome is known, so a stale partner
            // list is never left on screen.
            UpdateInterface("xx1x0x1x0xxxxxxxx");
            if (mDDX) Globals.MessageBox(Handle.ToInt32(), "Double folder(s) are NOT available for deleting!", "Warning", 0); else {
                string[] mArr = null;
                // The kept folder and every entry whose path is one of the handled paths or lies
                // inside one, meaning the folder itself, its duplicates and anything nested inside
                // them, lose their index and hash. That takes them out of the grid and out of the
                // recount below.
                Globals.mMainList[mI].index = 0;
                Globals.mMainList[mI].hash = "";
                var mIMax = Globals.mMainList.Length - 1;
                var mJMax = Globals.mMainList[mI].ddir.Length;
                // mArr holds the kept folder at slot 0 followed by its partners. With two
                // partners, mJMax is 2 and mArr has 3 slots.
                Array.Resize(ref mArr, mJMax + 1);
                mArr[0] = Globals.mMainList[mI].fullpath;
                {
                    int stop3 = mJMax;
                    for (int j = 1; j <= stop3; j++) {
                        mArr[j] = Globals.mMainList[mI].ddir[j - 1];
                    }
                }
                {
                    int stop2 = mIMax;
                    for (int i = 0; i <= stop2; i++) {
                        {
                            int stop4 = mJMax;
                            for (int j = 0; j <= stop4; j++) {
                                // Both sides get a trailing separator before the prefix test.
                                // "C:\a\b\" then matches "C:\a\b\c\" but not "C:\a\bc\", so only
                                // the folder itself and what lies inside it are caught.
                                if (Globals.mMainList[i].index > 0 && 
                                        PABCSystem.PABCSystem.Pos(mArr[j] + System.IO.Path.DirectorySeparatorChar, Globals.mMainList[i].fullpath + System.IO.Path.DirectorySeparatorChar, 1) == 1) {
                                    Globals.mMainList[i].index = 0;
                                    Globals.mMainList[i].hash = "";
                                }
                            }
                        }
                    }
                }
                // The false argument only counts folders that still have a match among entries
                // with a hash. Indexes and partner lists stay as they are.
                var mGF = SortingFolders(false);
                var mS = "0";
                Globals.mNameStatusLabel = "Compare is finished, ";
                if (mGF == 0) Globals.mNameStatusLabel += "double folders not found!"; else {
                    mS = "1";
                    Globals.mNameStatusLabel = Globals.mNameStatusLabel + "found " + mGF.ToString() + " double folders!";
                }
                // When matches remain (mS = '1'), the left grid is refilled, enabled and
                // unselected, and Export is enabled. Delete stays off until a new row is chosen.
                UpdateInterface("xx1" + mS + mS + mS + "1x0xxxxx" + mS + "01");
            }
        }
        
        internal void checkBox1_CheckedChanged(System.Object sender, System.EventArgs e) {
            // Read by SortingFolders and GetHashFile. The checkbox is disabled while a compare
            // runs, so the flag cannot change in the middle of a scan.
            Globals.mCheckNames = checkBox1.Checked;
        }
        
        internal void dataGridView1_KeyUp(System.Object sender, System.Windows.Forms.KeyEventArgs e) {
            // Keyboard navigation moves the current row, so position 7 rebuilds the partner grid
            // for the new row.
            UpdateInterface("xxxxxxx1xxxxxxxxx");
        }
        
        internal void dataGridView1_KeyDown(System.Object sender, System.Windows.Forms.KeyEventArgs e) {
            UpdateInterface("xxxxxxx1xxxxxxxxx");
        }
        
        internal void dataGridView1_CellMouseUp(System.Object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            // RowIndex -1 is the column header row, which has no folder behind it.
            if (e.RowIndex == -1) return;
            UpdateInterface("xxxxxxx1xxxxxxxxx");
        }
        
        internal void dataGridView1_CellMouseDoubleClick(System.Object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            if (e.RowIndex == -1) return;
            // Cells[1] is the path column. Starting a process on a folder path asks the shell to
            // open it.
            var mY = dataGridView1.CurrentRow.Cells[1].Value.ToString();
            if (System.IO.Directory.Exists(mY)) System.Diagnostics.Process.Start(mY);
        }
        
        internal void dataGridView2_CellMouseDoubleClick(System.Object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            if (e.RowIndex == -1) return;
            var mY = dataGridView2.CurrentRow.Cells[1].Value.ToString();
            if (System.IO.Directory.Exists(mY)) System.Diagnostics.Process.Start(mY);
        }
        
        /// <summary>
        /// Runs on the worker thread. It fills mMainList, compares, then posts one final interface
        /// update before clearing mThreadOn.
        /// </summary>
        internal void GetHashesThread() {
            Globals.mThreadOn = true;
            var mT = -1;
            // Array.Resize keeps existing elements up to the new length. Each field that matters
            // is therefore overwritten below; ddir and ddix are rebuilt by SortingFolders.
            Array.Resize(ref Globals.mMainList, Globals.mFoldersList.Count());
            foreach (var mH in Globals.mFoldersList) {
                mT += 1;
                Globals.mMainList[mT].index = 0;
                Globals.mMainList[mT].fullpath = mH;
                Globals.mMainList[mT].namefolder = GetFileFolderName(mH);
                Globals.mMainList[mT].hash = GetHashFolder(mH);
            }
            // The true argument assigns fresh indexes and partner lists. This relies on every
            // index having been reset to 0 in the loop above.
            var mGF = SortingFolders(true);
            var mS = "0";
            Globals.mNameStatusLabel = "Compare is finished, ";
            if (mGF == 0) Globals.mNameStatusLabel += "double folders not found!"; else {
                mS = "1";
                Globals.mNameStatusLabel = Globals.mNameStatusLabel + "found " + mGF.ToString() + " double folders!";
            }
            // Resets progress to 0, redraws the left grid only when matches exist, unlocks the
            // root button, checkbox and Start, and disables Pause. Export is enabled only when
            // matches exist.
            UpdateInterface("" + PABCSystem.PABCSystem.Chr(50).ToString() + "x1" + mS + mS + mS + "1x0x1110" + mS + "01");
            // Cleared after the final update. UpdateInterface's marshalled call checks mThreadOn,
            // so clearing it earlier would drop that update.
            Globals.mThreadOn = false;
        }
        
        /// <summary>
        /// Each of the 17 positions controls one thing: 0 sets progress, 1 path text, 2–5 clear,
        /// fill, enable and unselect the left grid, 6–9 the same for the right grid, 10–15 buttons
        /// and the checkbox, 16 the status label. 'x' means no change.
        /// </summary>
        internal void UpdateInterface(string mString) {
            // The worker thread hands its updates to the form's thread and waits for them; one
            // still queued when Stop has ended the worker, or sent after the window has closed,
            // is dropped.
            if (InvokeRequired) {
                if (IsHandleCreated) Invoke(new Action(() => { if (Globals.mThreadOn) UpdateInterface(mString); }));
                return;
            }
            // The character code minus 50 is the percentage. GetHashFile sends 37% as char 87, and
            // the stop path sends '2' for 0.
            if (mString[0] != 'x') progressBar1.Value = PABCSystem.PABCSystem.Ord(mString[0]) - 50;
            if (mString[1] == '1') textBox1.Text = Globals.mMainPath;
            if (mString[2] == '1') dataGridView1.Rows.Clear();
            if (mString[3] == '1') {
                var stop = Globals.mMainList.Length - 1;
                for (var i = 0; i <= stop; i++) {
                    if (Globals.mMainList[i].index > 0) dataGridView1.Rows.Add(Globals.mMainList[i].index, Globals.mMainList[i].fullpath);
                }
            }
            switch (mString[4]) {
                case '0':
                    dataGridView1.Enabled = false;
                    break;
                case '1':
                    dataGridView1.Enabled = true;
                    break;
            }
            if (mString[5] == '1') dataGridView1.ClearSelection();
            if (mString[6] == '1') dataGridView2.Rows.Clear();
            // Parses the Index cell of the current left row. Val reports a parse error in mLZ, so
            // only a clean positive number selects an entry.
            if (mString[7] == '1') {
                var mX = 0;
                var mLZ = 0;
                Globals.mSelectDD4Delete = -1;
                PABCSystem.PABCSystem.Val(dataGridView1.CurrentRow.Cells[0].Value.ToString(), ref mX, ref mLZ);
                if (mLZ == 0 & mX > 0) {
                    {
                        int stop = Globals.mMainList.Length - 1;
                        for (int i = 0; i <= stop; i++) {
                            // Indexes are unique among matched folders, so the first hit is the
                            // selected folder.
                            if (Globals.mMainList[i].index == mX) {
                                Globals.mSelectDD4Delete = i;
                                break;
                            }
                        }
                    }
                    dataGridView2.Rows.Clear();
                    if (Globals.mMainList[Globals.mSelectDD4Delete].ddir.Length > 0) {
                        int stop = Globals.mMainList[Globals.mSelectDD4Delete].ddir.Length - 1;
                        for (int i = 0; i <= stop; i++) {
                            dataGridView2.Rows.Add(Globals.mMainList[Globals.mSelectDD4Delete].ddix[i], Globals.mMainList[Globals.mSelectDD4Delete].ddir[i]);
                        }
                        // Enables the right grid, clears its selection and enables Delete. This
                        // happens only when the selected folder has partners to show.
                        UpdateInterface("xxxxxxxx11xxxxx1x");
                    }
                }
            }
            switch (mString[8]) {
                case '0':
                    dataGridView2.Enabled = false;
                    break;
                case '1':
                    dataGridView2.Enabled = true;
                    break;
            }
            if (mString[9] == '1') dataGridView2.ClearSelection();
            switch (mString[10]) {
                case '0':
                    button1.Enabled = false;
                    checkBox1.Enabled = false;
                    break;
                case '1':
                    button1.Enabled = true;
                    checkBox1.Enabled = true;
                    break;
            }
            switch (mString[11]) {
                case '0':
                    button2.Enabled = false;
                    break;
                case '1':
                    button2.Enabled = true;
                    break;
            }
            switch (mString[12]) {
                case '0':
                    button2.Text = "Stop Compare";
                    break;
                case '1':
                    button2.Text = "Start Compare";
                    break;
            }
            switch (mString[13]) {
                case '0':
                    button3.Enabled = false;
                    break;
                case '1':
                    button3.Enabled = true;
                    break;
            }
            switch (mString[14]) {
                case '0':
                    button4.Enabled = false;
                    break;
                case '1':
                    button4.Enabled = true;
                    break;
            }
            switch (mString[15]) {
                case '0':
                    button5.Enabled = false;
                    break;
                case '1':
                    button5.Enabled = true;
                    break;
            }
            if (mString[16] == '1') toolStripStatusLabel1.Text = Globals.mNameStatusLabel;
        }
        
        /// <summary>
        /// Returns the last path segment in lower case, with one trailing directory separator
        /// removed first. Example: "C:\a\bcd" has its last separator at 1-based position 5, so
        /// 8 - 5 = 3 characters give "bcd". Paths of 3 characters or fewer, such as a bare drive
        /// root, are rejected with a message, return "", and stop a running compare.
        /// </summary>
        internal string GetFileFolderName(string mStr) {
            var mR = "";
            if (!(mStr.Length > 3)) {
                Globals.MessageBox(Handle.ToInt32(), "Error file/folder name!", "Warning", 0);
                if (Globals.mThreadOn) button2_Click(this, null);
            } else {
                if (mStr[mStr.Length - 1] == System.IO.Path.DirectorySeparatorChar) mStr = PABCSystem.PABCSystem.LeftStr(mStr, mStr.Length - 1);
                mR = PABCSystem.PABCSystem.RightStr(mStr, mStr.Length - PABCSystem.PABCSystem.LastPos(System.IO.Path.DirectorySeparatorChar.ToString(), mStr)).ToLower();
            }
            return mR;
        }
        
        /// <summary>
        /// Compares every pair of folders by content hash and, when mCheckNames is set, by
        /// lower-case folder name as well. Folders with an empty hash, which are folders with
        /// nothing inside or with a file that can't be read, never match. With mFirstCall it
        /// numbers each matching folder 1, 2, 3 in list order and then builds its ddir and ddix
        /// lists of partners. Otherwise it only counts folders that still have a partner and leaves
        /// indexes alone. Either way the result is the number of folders that have at least one
        /// match, so two identical folders give 2.
        /// </summary>
        internal int SortingFolders(bool mFirstCall) {
            var mMaxIndex = Globals.mMainList.Length - 1;
            var mD = 0;
            {
                int stop2 = mMaxIndex;
                for (int i = 0; i <= stop2; i++) {
                    var mSame = false;
                    {
                        int stop = mMaxIndex;
                        for (int j = 0; j <= stop; j++) {
                            var mB = true;
                            if (Globals.mCheckNames & Globals.mMainList[i].namefolder != Globals.mMainList[j].namefolder) mB = false;
                            if (i != j & mB & Globals.mMainList[i].hash != "" & 
                                    Globals.mMainList[i].hash == Globals.mMainList[j].hash) {
                                if (mFirstCall) {
                                    if (Globals.mMainList[i].index == 0) {
                                        mD = mD + 1;
                                        Globals.mMainList[i].index = mD;
                                    }
                                } else mSame = true;
                            }
                        }
                    }
                    if (!mFirstCall & mSame) mD = mD + 1;
                }
            }
            if (mFirstCall) {
                {
                    int stop2 = mMaxIndex;
                    for (int i = 0; i <= stop2; i++) {
                        Array.Resize(ref Globals.mMainList[i].ddir, 0);
                        Array.Resize(ref Globals.mMainList[i].ddix, 0);
                        var mDD = 0;
                        {
                            int stop = mMaxIndex;
                            for (int j = 0; j <= stop; j++) {
                                var mB = true;
                                if (Globals.mCheckNames & Globals.mMainList[i].namefolder != Globals.mMainList[j].namefolder) mB = false;
                                if (i != j & mB & Globals.mMainList[i].hash != "" & 
                                        Globals.mMainList[i].hash == Globals.mMainList[j].hash) {
                                    mDD = mDD + 1;
                                    Array.Resize(ref Globals.mMainList[i].ddir, mDD);
                                    Globals.mMainList[i].ddir[mDD - 1] = Globals.mMainList[j].fullpath;
                                    Array.Resize(ref Globals.mMainList[i].ddix, mDD);
                                    Globals.mMainList[i].ddix[mDD - 1] = Globals.mMainList[j].index;
                                }
                            }
                        }
                    }
                }
            }
            return mD;
        }
        
        /// <summary>
        /// Concatenates the hashes in order and returns the lowercase hex MD5 of that text. Order
        /// matters: the same hashes in another order give a different result. A single hash is
        /// returned unchanged, and any exception while hashing yields "".
        /// </summary>
        internal string GetMixHashes(string[] mArray) {
            var mR = "";
            if (mArray.Length == 1) {
                mR = mArray[0];
            } else {
                var mStr = "";
                {
                    int stop = mArray.Length - 1;
                    for (int i = 0; i <= stop; i++) {
                        mStr = mStr + mArray[i];
                    }
                }
                var mHS = "";
                try {
                    var mCr = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    var mCBuf = mCr.ComputeHash(System.Text.Encoding.Default.GetBytes(mStr));
                    var mSB = new System.Text.StringBuilder();
                    {
                        int stop = mCBuf.Length - 1;
                        for (int i = 0; i <= stop; i++) {
                            mSB.Append(mCBuf[i].ToString("x2"));
                        }
                    }
                    mHS = mSB.ToString();
                } catch (System.Exception) {
                }
                mR = mHS;
            }
            return mR;
        }
        
        /// <summary>
        /// Looks the path up in the mFilesList cache first, with a linear search. The cached entry
        /// holds both the content hash and the name-mixed hash, so toggling mCheckNames between
        /// runs needs no reread.
        /// </summary>
        internal string GetHashFile(string mPath) {
            var mR = "";
            if (Globals.mFilesList.Length > 0) {
                foreach (var mO in Globals.mFilesList) {
                    if (mO.fullpath == mPath) {
                        if (Globals.mCheckNames) mR = mO.hashpath; else mR = mO.hashfile;
                        return mR;
                    }
                }
            }
            var mHF = "";
            // If the file cannot be opened or read, mHF stays "" and that empty hash is cached for
            // both variants, so GetHashFolder gives the folders that hold the file no hash.
            try {
                var mFS = new System.IO.FileStream(mPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                var mCr = new System.Security.Cryptography.MD5CryptoServiceProvider();
                var mCBuf = mCr.ComputeHash(mFS);
                mFS.Close();
                var mSB = new System.Text.StringBuilder();
                {
                    int stop = mCBuf.Length - 1;
                    for (int i = 0; i <= stop; i++) {
                        mSB.Append(mCBuf[i].ToString("x2"));
                    }
                }
                mHF = mSB.ToString();
            } catch (System.Exception) {
            }
            Array.Resize(ref Globals.mFilesList, Globals.mFilesList.Length + 1);
            Globals.mFilesList[Globals.mFilesList.Length - 1].fullpath = mPath;
            Globals.mFilesList[Globals.mFilesList.Length - 1].namefile = GetFileFolderName(mPath);
            // When names must match, the content hash is mixed with the lowercase file name. Two
            // files with equal bytes but different names then get different hashes. An unreadable
            // file keeps "" in both slots.
            Globals.mFilesList[Globals.mFilesList.Length - 1].hashpath = mHF == "" ? "" : GetMixHashes(PABCSystem.PABCSystem.Arr(mHF, Globals.mFilesList[Globals.mFilesList.Length - 1].namefile));
            Globals.mFilesList[Globals.mFilesList.Length - 1].hashfile = mHF;
            if (Globals.mCheckNames) mR = Globals.mFilesList[Globals.mFilesList.Length - 1].hashpath; else mR = mHF;
            // The percentage comes from how many files are cached so far. For example, the 37th of
            // 100 files gives Round(37.0) + 50 = 87.
            var mP = (char)(PABCSystem.PABCSystem.Round(Globals.mFilesList.Length * 100 / (double)Globals.mCountAllFiles) + 50);
            UpdateInterface("" + mP.ToString() + "xxxxxxxxxxxxxxxx");
            return mR;
        }
        
        /// <summary>
        /// Hashes a folder as the mix of the hashes of all its subfolders, listed first, followed
        /// by all its files at every depth. A folder with nothing in it, or with a file that can't
        /// be read, hashes to "". A folder with a single entry takes that entry's hash unchanged.
        /// Nested folders are hashed again on every visit, but file results come from the
        /// mFilesList cache after the first read.
        /// </summary>
        internal string GetHashFolder(string mPath) {
            var mR = "";
            var mArr = new string[0];
            System.Collections.Generic.IEnumerable<string> mF1 = PABCSystem.PABCSystem.EnumerateAllDirectories(mPath);
            System.Collections.Generic.IEnumerable<string> mF2 = PABCSystem.PABCSystem.EnumerateAllFiles(mPath, "*.*");
            // Subfolder hashes take the first mF1C slots and file hashes follow. Both lists are
            // taken at all depths, so a folder's hash covers every nested file directly.
            Array.Resize(ref mArr, mF1.Count() + mF2.Count());
            var mF1C = 0;
            if (mF1.Count() > 0) {
                foreach (var mFI in mF1) {
                    mF1C += 1;
                    mArr[mF1C - 1] = GetHashFolder(mFI);
                }
            }
            var mF2C = 0;
            if (mF2.Count() > 0) {
                foreach (var mFI in mF2) {
                    mF2C += 1;
                    mArr[mF1C + mF2C - 1] = GetHashFile(mFI);
                }
            }
            // The search for "" starts at the first file slot, so an empty nested folder does not
            // blank its parent. A folder holding one empty subfolder and one file with hash h
            // mixes "" + h and gets MD5 of h.
            if (mArr.Length == 0 || Array.IndexOf(mArr, "", mF1C) >= 0) mR = ""; else mR = GetMixHashes(mArr);
            return mR;
        }
        
        /// <summary>
        /// Builds the designer layout. The 376x230 grid sizes and the 800x400 minimum are the
        /// baseline Form1_SizeChanged scales from.
        /// </summary>
        internal void InitializeComponent() {
            button1 = new System.Windows.Forms.Button();
            textBox1 = new System.Windows.Forms.TextBox();
            button2 = new System.Windows.Forms.Button();
            button3 = new System.Windows.Forms.Button();
            button4 = new System.Windows.Forms.Button();
            button5 = new System.Windows.Forms.Button();
            dataGridView1 = new System.Windows.Forms.DataGridView();
            Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dataGridView2 = new System.Windows.Forms.DataGridView();
            Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            progressBar1 = new System.Windows.Forms.ProgressBar();
            statusStrip1 = new System.Windows.Forms.StatusStrip();
            toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            checkBox1 = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(dataGridView2)).BeginInit();
            statusStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(12, 12);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(185, 23);
            button1.TabIndex = 0;
            button1.Text = "Open Main Folder";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new System.EventHandler(button1_Click);
            // 
            // textBox1
            // 
            textBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            textBox1.Enabled = false;
            textBox1.Location = new System.Drawing.Point(203, 12);
            textBox1.Name = "textBox1";
            textBox1.ReadOnly = true;
            textBox1.Size = new System.Drawing.Size(567, 22);
            textBox1.TabIndex = 1;
            // 
            // button2
            // 
            button2.Enabled = false;
            button2.Location = new System.Drawing.Point(12, 41);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(185, 23);
            button2.TabIndex = 2;
            button2.Text = "Start Compare";
            button2.UseVisualStyleBackColor = true;
            button2.Click += new System.EventHandler(button2_Click);
            // 
            // button3
            // 
            button3.Enabled = false;
            button3.Location = new System.Drawing.Point(12, 70);
            button3.Name = "button3";
            button3.Size = new System.Drawing.Size(185, 23);
            button3.TabIndex = 3;
            button3.Text = "Pause";
            button3.UseVisualStyleBackColor = true;
            button3.Click += new System.EventHandler(button3_Click);
            // 
            // button4
            // 
            button4.Anchor = System.Windows.Forms.AnchorStyles.Top;
            button4.Enabled = false;
            button4.Location = new System.Drawing.Point(585, 70);
            button4.Name = "button4";
            button4.Size = new System.Drawing.Size(185, 23);
            button4.TabIndex = 4;
            button4.Text = "Export To TXT-File";
            button4.UseVisualStyleBackColor = true;
            button4.Click += new System.EventHandler(button4_Click);
            // 
            // button5
            // 
            button5.Anchor = System.Windows.Forms.AnchorStyles.Top;
            button5.Enabled = false;
            button5.Location = new System.Drawing.Point(394, 70);
            button5.Name = "button5";
            button5.Size = new System.Drawing.Size(185, 23);
            button5.TabIndex = 5;
            button5.Text = "Delete Double Folders";
            button5.UseVisualStyleBackColor = true;
            button5.Click += new System.EventHandler(button5_Click);
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToResizeColumns = false;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridView1.BackgroundColor = System.Drawing.SystemColors.Control;
            dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[2] { Column1, Column2 });
            dataGridView1.Enabled = false;
            dataGridView1.Location = new System.Drawing.Point(12, 98);
            dataGridView1.MultiSelect = false;
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.RowHeadersWidth = 51;
            dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridView1.RowTemplate.Height = 24;
            dataGridView1.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            dataGridView1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.Size = new System.Drawing.Size(376, 230);
            dataGridView1.TabIndex = 6;
            dataGridView1.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(dataGridView1_CellMouseDoubleClick);
            dataGridView1.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(dataGridView1_CellMouseUp);
            dataGridView1.KeyDown += new System.Windows.Forms.KeyEventHandler(dataGridView1_KeyDown);
            dataGridView1.KeyUp += new System.Windows.Forms.KeyEventHandler(dataGridView1_KeyUp);
            // 
            // Column1
            // 
            Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            Column1.FillWeight = 32f;
            Column1.HeaderText = "Index";
            Column1.MinimumWidth = 6;
            Column1.Name = "Column1";
            Column1.ReadOnly = true;
            Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            Column1.Width = 66;
            // 
            // Column2
            // 
            Column2.FillWeight = 150f;
            Column2.HeaderText = "Paths all folders -- double click to open";
            Column2.MinimumWidth = 6;
            Column2.Name = "Column2";
            Column2.ReadOnly = true;
            Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridView2
            // 
            dataGridView2.AllowUserToAddRows = false;
            dataGridView2.AllowUserToDeleteRows = false;
            dataGridView2.AllowUserToResizeColumns = false;
            dataGridView2.AllowUserToResizeRows = false;
            dataGridView2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom;
            dataGridView2.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridView2.BackgroundColor = System.Drawing.SystemColors.Control;
            dataGridView2.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView2.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[2] { Column3, Column4 });
            dataGridView2.Enabled = false;
            dataGridView2.Location = new System.Drawing.Point(394, 98);
            dataGridView2.MultiSelect = false;
            dataGridView2.Name = "dataGridView2";
            dataGridView2.ReadOnly = true;
            dataGridView2.RowHeadersVisible = false;
            dataGridView2.RowHeadersWidth = 51;
            dataGridView2.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridView2.RowTemplate.Height = 24;
            dataGridView2.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            dataGridView2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            dataGridView2.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dataGridView2.Size = new System.Drawing.Size(376, 230);
            dataGridView2.TabIndex = 7;
            dataGridView2.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(dataGridView2_CellMouseDoubleClick);
            // 
            // Column3
            // 
            Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            Column3.FillWeight = 32f;
            Column3.HeaderText = "Index";
            Column3.MinimumWidth = 6;
            Column3.Name = "Column3";
            Column3.ReadOnly = true;
            Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            Column3.Width = 60;
            // 
            // Column4
            // 
            Column4.FillWeight = 167.91446f;
            Column4.HeaderText = "Path(s) double folder(s) -- double click to open";
            Column4.MinimumWidth = 6;
            Column4.Name = "Column4";
            Column4.ReadOnly = true;
            Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // progressBar1
            // 
            progressBar1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            progressBar1.Location = new System.Drawing.Point(203, 40);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new System.Drawing.Size(567, 23);
            progressBar1.TabIndex = 8;
            // 
            // statusStrip1
            // 
            statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[1] { toolStripStatusLabel1 });
            statusStrip1.Location = new System.Drawing.Point(0, 327);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new System.Drawing.Size(782, 26);
            statusStrip1.TabIndex = 9;
            statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            toolStripStatusLabel1.Size = new System.Drawing.Size(50, 20);
            toolStripStatusLabel1.Text = "Ready";
            // 
            // checkBox1
            // 
            checkBox1.Location = new System.Drawing.Point(203, 70);
            checkBox1.Name = "checkBox1";
            checkBox1.Size = new System.Drawing.Size(185, 23);
            checkBox1.TabIndex = 10;
            checkBox1.Text = "Must Match All Name(s)";
            checkBox1.UseVisualStyleBackColor = true;
            checkBox1.CheckedChanged += new System.EventHandler(checkBox1_CheckedChanged);
            // 
            // Form1
            // 
            ClientSize = new System.Drawing.Size(782, 353);
            Controls.Add(checkBox1);
            Controls.Add(statusStrip1);
            Controls.Add(progressBar1);
            Controls.Add(dataGridView2);
            Controls.Add(dataGridView1);
            Controls.Add(button5);
            Controls.Add(button4);
            Controls.Add(button3);
            Controls.Add(button2);
            Controls.Add(textBox1);
            Controls.Add(button1);
            MinimumSize = new System.Drawing.Size(800, 400);
            Name = "Form1";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Find Double Directories 1.0 (2023)";
            Load += new System.EventHandler(Form1_Load);
            SizeChanged += new System.EventHandler(Form1_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(dataGridView2)).EndInit();
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        
        public Form1() {
            // bb runs before any control exists. It is empty, so the controls come entirely from
            // InitializeComponent.
            bb();
            InitializeComponent();
        }
        
        static Form1() {
        }
    }
}
