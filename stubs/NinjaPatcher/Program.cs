// Stand-in for NinjaPatcher.exe, the xPatch tool that v3dmm Manager installs. Its xPatch format
// is its own: a zip archive whose files are extracted over the copied folder.
// Usage: NinjaPatcher.exe "<inDir>" "<outDir>" "<xPatch>"
using System;
using System.IO;
using System.IO.Compression;

namespace NinjaPatcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                string inDir = args[0], outDir = args[1], xPatch = args[2];
                if (!Directory.Exists(inDir) || !File.Exists(xPatch))
                {
                    Console.Error.WriteLine("The input folder or the xPatch is missing.");
                    return 1;
                }
                string OutPath(string inPath) => Path.Combine(outDir, inPath.Substring(inDir.Length).TrimStart(Path.DirectorySeparatorChar));
                Directory.CreateDirectory(outDir);
                foreach (var dir in Directory.GetDirectories(inDir, "*", SearchOption.AllDirectories))
                {
                    Directory.CreateDirectory(OutPath(dir));
                }
                foreach (var file in Directory.GetFiles(inDir, "*", SearchOption.AllDirectories))
                {
                    File.Copy(file, OutPath(file), true);
                }
                using (var archive = ZipFile.OpenRead(xPatch))
                {
                    foreach (var entry in archive.Entries)
                    {
                        var target = Path.Combine(outDir, entry.FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        if (entry.Name.Length > 0)
                        {
                            entry.ExtractToFile(target, true);
                        }
                    }
                }
                return 0;
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception.Message);
                return 1;
            }
        }
    }
}
