// Replacement for the TidyCOM server's TidyDocumentClass (no COM here): the same members, done by Debian's libtidy.
namespace dotnettidy
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    public class TidyDocumentClass : ITidyDocument, TidyDocument, _ITidyDocumentEvents_Event
    {
        const string Lib = "libtidy.so.5deb1";
        [DllImport(Lib)] static extern IntPtr tidyCreate();
        [DllImport(Lib)] static extern void tidyRelease(IntPtr doc);
        [DllImport(Lib)] static extern int tidyLoadConfig(IntPtr doc, byte[] file);
        [DllImport(Lib)] static extern IntPtr tidySetErrorFile(IntPtr doc, byte[] file);
        [DllImport(Lib)] static extern int tidyParseFile(IntPtr doc, byte[] file);
        [DllImport(Lib)] static extern int tidyParseString(IntPtr doc, byte[] content);
        [DllImport(Lib)] static extern int tidySaveFile(IntPtr doc, byte[] file);
        [DllImport(Lib)] static extern int tidySaveString(IntPtr doc, byte[] buffer, ref uint length);
        [DllImport(Lib)] static extern int tidyCleanAndRepair(IntPtr doc);
        [DllImport(Lib)] static extern int tidyRunDiagnostics(IntPtr doc);

        private IntPtr doc = tidyCreate();

        ~TidyDocumentClass()
        {
            tidyRelease(doc);
        }

        // libtidy takes nul-terminated UTF-8
        private static byte[] Z(string s)
        {
            return Encoding.UTF8.GetBytes((s ?? "") + "\0");
        }

        public virtual int LoadConfig(string configFilename) { return tidyLoadConfig(doc, Z(configFilename)); }

        public virtual int ParseFile(string contentFilename) { return tidyParseFile(doc, Z(contentFilename)); }

        public virtual int SaveFile(string contentFile) { return tidySaveFile(doc, Z(contentFile)); }

        public virtual int CleanAndRepair() { return tidyCleanAndRepair(doc); }

        public virtual int RunDiagnostics() { return tidyRunDiagnostics(doc); }

        public virtual int ParseString(string content) { return tidyParseString(doc, Z(content)); }

        public virtual string SaveString()
        {
            uint length = 0;
            tidySaveString(doc, new byte[1], ref length);
            byte[] buffer = new byte[length + 1];
            length = (uint)buffer.Length;
            if (tidySaveString(doc, buffer, ref length) < 0)
                return null;
            return Encoding.UTF8.GetString(buffer, 0, (int)length);
        }

        public virtual int SetErrorFile(string errorFilename)
        {
            return tidySetErrorFile(doc, Z(errorFilename)) == IntPtr.Zero ? -1 : 0;
        }
    }
}
