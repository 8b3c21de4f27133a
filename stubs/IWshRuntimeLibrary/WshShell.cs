// Stand-in for the Windows Script Host COM library, which has no COM here. Save writes the
// shortcut file with the target path as plain text; it is not the .lnk format.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink) => new Shortcut(pathLink);

        class Shortcut : IWshShortcut
        {
            private readonly string path;

            public Shortcut(string path)
            {
                this.path = path;
            }

            public string TargetPath { get; set; }

            public void Save() => File.WriteAllText(path, TargetPath);
        }
    }
}
