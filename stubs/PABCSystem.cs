// Stand-in for the Pascal runtime library that the unit calls as PABCSystem: no registry serves
// it, so this small replacement holds only the members that Form1.cs calls, each doing the work.
using System.Linq;

namespace PABCSystem {
    // A text file: AssignFile names it, Rewrite opens it for writing.
    public class Text {
        internal string name;
        internal System.IO.StreamWriter writer;
    }

    public static class PABCSystem {
        public static int Round(double x) {
            return (int)System.Math.Round(x, System.MidpointRounding.AwayFromZero);
        }

        public static int Ord(bool b) {
            return b ? 1 : 0;
        }

        public static int Ord(char c) {
            return c;
        }

        public static char Chr(int code) {
            return (char)code;
        }

        // The listings are sorted ordinally, so that every run and every folder sees its entries
        // in one fixed order whatever order the file system gives.
        public static System.Collections.Generic.IEnumerable<string> EnumerateFiles(string path, string mask) {
            return System.IO.Directory.EnumerateFiles(path, mask).OrderBy(s => s, System.StringComparer.Ordinal);
        }

        public static System.Collections.Generic.IEnumerable<string> EnumerateAllFiles(string path, string mask) {
            return System.IO.Directory.EnumerateFiles(path, mask, System.IO.SearchOption.AllDirectories).OrderBy(s => s, System.StringComparer.Ordinal);
        }

        public static System.Collections.Generic.IEnumerable<string> EnumerateAllDirectories(string path) {
            return System.IO.Directory.EnumerateDirectories(path, "*", System.IO.SearchOption.AllDirectories).OrderBy(s => s, System.StringComparer.Ordinal);
        }

        public static void TextFileInit(ref Text f) {
            f = new Text();
        }

        public static void AssignFile(Text f, string name) {
            f.name = name;
        }

        public static void Rewrite(Text f) {
            f.writer = new System.IO.StreamWriter(f.name, false);
        }

        public static void Writeln(Text f, string s) {
            f.writer.WriteLine(s);
        }

        public static void CloseFile(Text f) {
            f.writer.Close();
        }

        // 1-based position of sub in s, searching from position from; 0 when absent.
        public static int Pos(string sub, string s, int from) {
            return s.IndexOf(sub, from - 1, System.StringComparison.Ordinal) + 1;
        }

        public static int LastPos(string sub, string s) {
            return s.LastIndexOf(sub, System.StringComparison.Ordinal) + 1;
        }

        public static string LeftStr(string s, int n) {
            return s.Substring(0, n);
        }

        public static string RightStr(string s, int n) {
            return s.Substring(s.Length - n);
        }

        // code is 0 when s is a whole number and value takes it; else code is not 0.
        public static void Val(string s, ref int value, ref int code) {
            code = int.TryParse(s, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out var v) ? 0 : 1;
            if (code == 0) value = v;
        }

        public static T[] Arr<T>(params T[] a) {
            return a;
        }
    }
}
