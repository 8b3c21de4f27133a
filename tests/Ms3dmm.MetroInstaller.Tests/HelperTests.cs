/*
 * Exercises Helper's registry, shortcut and directory functions. Registry values are written under
 * a test key in HKEY_CURRENT_USER and under one key in HKEY_CLASSES_ROOT. Shortcut files are read
 * back as text, which is what the WshShell stub writes. Folders live in each test's temporary
 * folder.
 */
using Microsoft.Win32;
using System.IO;
using Xunit;

namespace Ms3dmm.MetroInstaller.Tests
{
    public class HelperTests : TemporaryFolderTest
    {
        /// <summary>
        /// Each registry test writes below this key, and the finally block removes it whether or
        /// not the assertions pass.
        /// </summary>
        private const string testKey = @"HKEY_CURRENT_USER\SOFTWARE\Ms3dmmMetroInstallerTests";

        [Fact]
        public void RegistryValuesAreWrittenReadAndRemoved()
        {
            var path = testKey + @"\Values";
            try
            {
                Helper.AddToRegistry(path, new RegistrySetter("Text", "a"), new RegistrySetter("Number", 7));
                Assert.Equal("a", Helper.GetRegistryEntry(path, "Text"));
                Assert.Equal(7, Helper.GetRegistryValue(path, "Number"));

                // Given a value name, only that value goes; Number still reads 7. Called with the
                // key alone, as below, it also removes Number.
                Helper.RemoveRegistryEntries(path, "Text");
                Assert.Null(Helper.GetRegistryEntry(path, "Text"));
                Assert.Equal(7, Helper.GetRegistryEntry(path, "Number"));

                Helper.RemoveRegistryEntries(path);
                Assert.Null(Helper.GetRegistryEntry(path, "Number"));
                // A key that was never created reads as null instead of throwing.
                Assert.Null(Helper.GetRegistryEntry(testKey + @"\Missing\Key", "Number"));
            }
            finally
            {
                Helper.RemoveRegistryEntries(testKey);
            }
        }

        [Fact]
        public void RemovingAKeyJustUnderTheHiveDeletesIt()
        {
            const string path = @"HKEY_CLASSES_ROOT\.3mmtest";
            Helper.AddToRegistry(path, new RegistrySetter("Content Type", "video/3mm"));
            Assert.Equal("video/3mm", Helper.GetRegistryValue(path, "Content Type"));

            Helper.RemoveRegistryEntries(path);
            Assert.Null(Helper.GetRegistryValue(path, "Content Type"));
        }

        [Fact]
        public void RegistrySetterInfersTheKindFromTheValue()
        {
            Assert.Equal(RegistryValueKind.String, new RegistrySetter("a", "text").ValueKind);
            Assert.Equal(RegistryValueKind.MultiString, new RegistrySetter("a", new[] { "x", "y" }).ValueKind);
            Assert.Equal(RegistryValueKind.Binary, new RegistrySetter("a", new byte[] { 1 }).ValueKind);
            Assert.Equal(RegistryValueKind.DWord, new RegistrySetter("a", 1).ValueKind);
            Assert.Equal(RegistryValueKind.QWord, new RegistrySetter("a", 1L).ValueKind);
            // A double matches none of the inferred kinds, so it gets None.
            Assert.Equal(RegistryValueKind.None, new RegistrySetter("a", 1.5).ValueKind);
            // An explicit kind wins over inference; this string would otherwise be String.
            Assert.Equal(RegistryValueKind.ExpandString, new RegistrySetter("a", "%x%", RegistryValueKind.ExpandString).ValueKind);
        }

        [Fact]
        public void StringToByteArrayReadsCommaSeparatedHex()
        {
            // Each comma-separated pair is read as one hex byte: "0a" gives 10 and "ff" gives 255.
            Assert.Equal(new byte[] { 0x0a, 0xff }, Helper.StringToByteArray("0a,ff"));
        }

        [Fact]
        public void ShortcutsAreAddedAndDeletedInTheStartMenu()
        {
            // A relative path, because the Start menu folder resolves to "" here, so the shortcuts
            // land under the test's current folder.
            var kids = Path.Combine("Programs", "Kids");
            Helper.AddShortcut("/games/3DMOVIE.EXE", "Movie", "Kids");
            Helper.AddShortcut("/games/OTHER.EXE", "Other", "Kids");
            Assert.Equal("/games/3DMOVIE.EXE", File.ReadAllText(Path.Combine(kids, "Movie.lnk")));

            Helper.DeleteShortcut("Movie", "Kids");
            Assert.False(File.Exists(Path.Combine(kids, "Movie.lnk")));
            // DeleteShortcut removes only the named link. DeleteShortcutFolder below removes the
            // folder with the link still inside it.
            Assert.True(File.Exists(Path.Combine(kids, "Other.lnk")));

            Helper.DeleteShortcutFolder("Kids");
            Assert.False(Directory.Exists(kids));
        }

        [Fact]
        public void DeleteDirectoryRemovesATreeWithAReadOnlyFile()
        {
            var file = Path.Combine(folder, "tree", "sub", "locked.dat");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "x");
            // The read-only attribute is what this test is about: the tree must still be gone
            // afterwards.
            File.SetAttributes(file, FileAttributes.ReadOnly);

            Helper.DeleteDirectory(Path.Combine(folder, "tree"));
            Assert.False(Directory.Exists(Path.Combine(folder, "tree")));
        }
    }
}
