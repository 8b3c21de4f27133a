/*
 * Runs a patcher executable, found through a directory stored in the current user's registry. It
 * runs hidden, is given an input directory, an output directory and a patch file, and reports
 * success from its exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Ms3dmm.MetroInstaller
{
    public static class NinjaPatcher
    {
        static string ninjaPatcherPath;
        /// <summary>
        /// Looks for the patcher in the System subfolder of that directory and stores its path for
        /// XPatchExecute. The field is cleared first so that a missing registry value leaves no
        /// stale path.
        /// </summary>
        public static bool GetCanExecute()
        {
            ninjaPatcherPath = null;
            var managerDir = Helper.GetRegistryValue(@"HKEY_CURRENT_USER\SOFTWARE\BelraTia\v3dmmManager\paths", "v3dmmdir") as string;
            if (!string.IsNullOrWhiteSpace(managerDir))
            {
                return File.Exists(ninjaPatcherPath = Path.Combine(managerDir, "System", "NinjaPatcher.exe"));
            }
            return false;
        }

        public static bool XPatchExecute(string xPatch, string inDir, string outDir)
        {
            if (GetCanExecute())
            {
                using (var process = new Process())
                {
                    process.StartInfo = new ProcessStartInfo(ninjaPatcherPath, string.Join(" ", QuoteArgument(inDir), QuoteArgument(outDir), QuoteArgument(xPatch)))
                    { WindowStyle = ProcessWindowStyle.Hidden, CreateNoWindow = true };
                    process.Start();
                    // A patcher still running after five seconds is killed and counted as a
                    // failure, as is a nonzero exit code.
                    process.WaitForExit(5000);
                    if (process.HasExited)
                    {
                        return process.ExitCode == 0;
                    }
                    else
                    {
                        process.Kill();
                        process.Close();
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Quotes an argument so that backslashes before a quote or at the end survive command-line
        /// parsing: C:\dir\ becomes "C:\dir\\".
        /// </summary>
        static string QuoteArgument(string value)
        {
            var escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", "$1$1\\\"");
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

    }
}
