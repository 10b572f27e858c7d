namespace Unit1 {
    // The unit's global state, shared by the form and the worker thread.
    public static class Globals {
        public static string mMainPath = "";
        public static int mCountAllFiles;
        public static System.Collections.Generic.IEnumerable<string> mFoldersList;
        public static string mNameStatusLabel = "";
        public static bool mThreadOn;
        public static bool mThreadSuspend;
        public static bool mCheckNames;
        public static System.Threading.Thread mThr;
        public static mObjectData[] mFilesList = new mObjectData[0];
        public static mFolderData[] mMainList = new mFolderData[0];
        public static int mSelectDD4Delete = -1;

        public static int MessageBox(int hWnd, string text, string caption, int type) {
            return (int)System.Windows.Forms.MessageBox.Show(text, caption, (System.Windows.Forms.MessageBoxButtons)type);
        }
    }

    // A file read during a compare, with its plain and its name-mixed hash.
    public struct mObjectData {
        public string fullpath;
        public string namefile;
        public string hashpath;
        public string hashfile;
    }

    // A folder below the main folder, its duplicate index and its partners.
    public struct mFolderData {
        public int index;
        public string fullpath;
        public string namefolder;
        public string hash;
        public string[] ddir;
        public int[] ddix;
    }
}
