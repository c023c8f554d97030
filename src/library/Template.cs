using System.IO;

namespace elrenor.library
{
    /// <summary>
    /// One template of the library, in its own folder. Its index.xml stays open for reading as the
    /// template's lock until release() is called.
    /// </summary>
    public class Template
    {
        public string name;
        public string path;
        public string description;

        private FileStream _lock;

        public Template(string n, string p)
        {
            name = n;
            path = p;
            _lock = new FileStream(Path.Combine(path, "index.xml"), FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public void release()
        {
            _lock.Close();
        }
    }
}
