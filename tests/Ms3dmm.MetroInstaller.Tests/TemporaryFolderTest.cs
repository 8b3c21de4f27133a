using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ms3dmm.MetroInstaller.Tests
{
    /// <summary>
    /// Under Mono the Start menu and Program Files folders are "", so the paths the installer
    /// writes fall under the current directory, which each test sets to a folder of its own.
    /// </summary>
    public abstract class TemporaryFolderTest : IDisposable
    {
        private readonly string previousDirectory = Environment.CurrentDirectory;
        protected readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        protected TemporaryFolderTest()
        {
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
        }

        public virtual void Dispose()
        {
            Environment.CurrentDirectory = previousDirectory;
            Helper.DeleteDirectory(folder);
        }
    }
}
