// Stand-in for the Java types the Android head uses: Java.Lang.Object and Java.IO.File.
namespace Java.Lang
{
    public class Object : System.IDisposable
    {
        // Releases the Java peer; the stand-in has none.
        public void Dispose() { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child)) { }

        public string AbsolutePath { get; }

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);

        public bool Mkdirs()
        {
            if (Exists())
                return false;
            // Failure throws here; Java's mkdirs would return false instead.
            System.IO.Directory.CreateDirectory(AbsolutePath);
            return true;
        }
    }
}

namespace Java.Util
{
    // Imported by the rotation sensor; it uses no member of it.
    internal static class Namespace { }
}
