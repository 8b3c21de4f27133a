/*
 * Static helpers for install and uninstall work: reading, writing and deleting registry data in
 * the 32-bit view, adding and removing Start Menu shortcuts for all users, parsing comma-separated
 * hex into bytes, and copying or deleting directory trees. Registry paths are backslash-separated
 * strings whose first segment names the hive, which GetBaseKey turns into an open root key.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;

namespace Ms3dmm.MetroInstaller
{
    public static class Helper
    {
        /// <summary>
        /// Opens the named hive in the 32-bit view; any other name returns null.
        /// </summary>
        public static RegistryKey GetBaseKey(string hKey)
        {
            RegistryKey result = null;
            switch (hKey)
            {
                case "HKEY_CURRENT_USER":
                    result = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                    break;
                case "HKEY_LOCAL_MACHINE":
                    result = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    break;
                case "HKEY_CLASSES_ROOT":
                    result = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry32);
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Opens the path one segment at a time from the previous key, closing each key once its
        /// child is open, so only the last key stays open for the finally block. A hive name
        /// restarts the walk from that root, and a missing subkey makes the rest of the walk and
        /// the result null. For HKEY_CURRENT_USER\Software\X it opens the hive, then Software, then
        /// X, and reads the value called name from X.
        /// </summary>
        public static object GetRegistryEntry(string path, string name)
        {
            RegistryKey key = null;
            try
            {
                foreach (string item in path.Split('\\'))
                {
                    var previousKey = key;
                    if (item == "HKEY_LOCAL_MACHINE")
                    {
                        key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    }
                    else if (item == "HKEY_CURRENT_USER")
                    {
                        key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                    }
                    else
                    {
                        key = key?.OpenSubKey(item);
                    }
                    previousKey?.Close();
                }
                return key?.GetValue(name);
            }
            finally
            {
                key?.Close();
            }
        }
        /// <summary>
        /// Uses Registry.GetValue, which reads the default registry view rather than forcing the
        /// 32-bit one.
        /// </summary>
        public static object GetRegistryValue(string path, string valueName, object defaultValue = null)
        {
            return Registry.GetValue(path, valueName, defaultValue);
        }

        /// <summary>
        /// Writes each setter into the key at path, creating that key and any missing parents. The
        /// first segment must be a hive that GetBaseKey knows. Stripping the hive turns
        /// HKEY_CURRENT_USER\Software\X into Software\X.
        /// </summary>
        public static void AddToRegistry(string path, params RegistrySetter[] setters)
        {
            var root = path.Split('\\')[0];
            using (RegistryKey key = GetBaseKey(root))
            {
                foreach (var setter in setters)
                {
                    var subKeyPath = path.Remove(0, root.Length + 1);
                    using (var subKey = key.CreateSubKey(subKeyPath))
                    {
                        subKey.SetValue(setter.Name, setter.Value, setter.ValueKind);
                    }
                }
            }
        }

        /// <summary>
        /// With no names, deletes the path's last key and all its subkeys; with names, deletes just
        /// those values. A one-segment path does nothing, and missing keys or values are ignored.
        /// </summary>
        public static void RemoveRegistryEntries(string path, params string[] names)
        {
            var parts = path.Split('\\');
            if (parts.Length > 1)
            {
                var rootKeyName = parts[0];
                parts = parts.Skip(1).ToArray();
                var baseKey = GetBaseKey(rootKeyName);
                if (baseKey == null)
                {
                    throw new ArgumentNullException($"The hKEY argument could not be found: {rootKeyName}");
                }
                try
                {
                    if (names.Length == 0)
                    {
                        // For HKEY_CURRENT_USER\Software\X, parts is now Software, X, so X is
                        // deleted from the writable Software key.
                        var subkeyName = parts[parts.Length - 1];
                        parts = parts.Take(parts.Length - 1).ToArray();
                        var newPath = string.Join("\\", parts);
                        using (var parentKey = baseKey.OpenSubKey(newPath, true))
                        {
                            parentKey?.DeleteSubKeyTree(subkeyName, false);
                        }
                    }
                    else
                    {
                        var newPath = parts.Aggregate((a, b) => a + "\\" + b);
                        using (var key = baseKey.OpenSubKey(newPath, true))
                        {
                            foreach (var name in names)
                            {
                                key?.DeleteValue(name,false);
                            }
                        }
                    }
                }
                finally
                {
                    baseKey.Close();
                }
            }
        }

        /// <summary>
        /// Creates name.lnk pointing at pathToExe in the all-users Start Menu Programs folder,
        /// under folderName when one is given, and creates that folder first if needed. The
        /// shortcut is made through the Windows Script Host COM object.
        /// </summary>
        public static void AddShortcut(string pathToExe, string shortcutName, string folderName = "")
        {
            string shortcutFolderPath = Path.Combine(
                   Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Programs", folderName);
            if (!Directory.Exists(shortcutFolderPath))
            {
                Directory.CreateDirectory(shortcutFolderPath);
            }
            string shortcutPath = Path.Combine(shortcutFolderPath, shortcutName + ".lnk");

            IWshRuntimeLibrary.WshShell WshShell = new IWshRuntimeLibrary.WshShell();
            IWshRuntimeLibrary.IWshShortcut Shortcut = (IWshRuntimeLibrary.IWshShortcut)WshShell.CreateShortcut(shortcutPath);

            Shortcut.TargetPath = pathToExe;
            Shortcut.Save();

        }

        /// <summary>
        /// Removes the folder, with every shortcut in it, if it exists.
        /// </summary>
        public static void DeleteShortcutFolder(string folderName)
        {
            string folder = Path.Combine(
                   Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Programs", folderName);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
        public static void DeleteShortcut(string shortcutName, string folderName)
        {
            string folder = Path.Combine(
                 Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Programs", folderName);
            string shortcutPath = Path.Combine(folder, shortcutName + ".lnk");
            if (Directory.Exists(folder))
            {
                if (File.Exists(shortcutPath))
                {
                    File.Delete(shortcutPath);
                }
            }
        }

        /// <summary>
        /// Strips commas and converts each pair of hex digits to a byte: 0a,ff becomes 0aff, giving
        /// 10 and 255. The remaining text must have an even length.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            hex = hex.Replace(",", "");
            return Enumerable.Range(0, hex.Length)
                      .Where(x => x % 2 == 0)
                      .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                      .ToArray();
        }

        /// <summary>
        /// Recursively copies all files and subdirectories, creating target directories and
        /// overwriting existing files.
        /// </summary>
        public static void CopyDirectory(string source_dir, string target_dir)
        {
            Directory.CreateDirectory(target_dir);
            foreach (string file in Directory.GetFiles(source_dir))
            {
                File.Copy(file, Path.Combine(target_dir, Path.GetFileName(file)), true);
            }

            foreach (string dir in Directory.GetDirectories(source_dir))
            {
                CopyDirectory(dir, Path.Combine(target_dir, Path.GetFileName(dir)));
            }
        }

        /// <summary>
        /// Deletes bottom-up: files are reset to Normal so read-only ones can be removed,
        /// subdirectories are emptied recursively, then the empty directory is removed.
        /// </summary>
        public static void DeleteDirectory(string target_dir)
        {
            if (!Directory.Exists(target_dir))
                return;
            string[] files = Directory.GetFiles(target_dir);
            string[] dirs = Directory.GetDirectories(target_dir);

            foreach (string file in files)
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            Directory.Delete(target_dir, false);
        }
    }
}
