/*
 * Runs the view model's two real entries end to end, calling Install and Uninstall directly rather
 * than through the commands. The constructor fakes the installer's source folder next to the test
 * assembly, including a read-only file. It also fakes a v3dmm manager install: a registry value
 * points at a folder holding a copy of NinjaPatcher.exe. Dispose removes these again. The path
 * fields repeat the view model's own paths, so both must change together.
 */
using Ms3dmm.MetroInstaller.Install;
using System;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace Ms3dmm.MetroInstaller.Tests
{
    public class InstallViewModelTests : TemporaryFolderTest
    {
        private const string programKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft Kids\3D Movie Maker";
        /// <summary>
        /// The value GetCanExecute depends on. The last test shows that removing v3dmmdir makes it
        /// false.
        /// </summary>
        private const string managerKey = @"HKEY_CURRENT_USER\SOFTWARE\BelraTia\v3dmmManager\paths";
        /// <summary>
        /// The same base directory the view model reads, so the source folder written here is the
        /// one Install copies from.
        /// </summary>
        private static readonly string installerDirectory = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string kidsDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Microsoft Kids");
        private static readonly string programDirectory = Path.Combine(kidsDirectory, "3D Movie Maker");
        private static readonly string patchedDirectory = Path.Combine(kidsDirectory, "3D Movie Maker (v3dmm)");
        /// <summary>
        /// These static paths are built once. Because the special folders resolve to "", they are
        /// relative and land in whichever temporary folder is current when they are used.
        /// </summary>
        private static readonly string shortcutFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Programs", "Microsoft Kids");

        public InstallViewModelTests()
        {
            var source = Path.Combine(installerDirectory, "3D Movie Maker");
            Directory.CreateDirectory(Path.Combine(source, "MSKIDS"));
            File.WriteAllText(Path.Combine(source, "3DMOVIE.EXE"), "program");
            var readOnlyFile = Path.Combine(source, "MSKIDS", "3DMOVIE.CHK");
            File.WriteAllText(readOnlyFile, "content");
            // Read-only, so the copy must carry the file over and the cleanup in Dispose must
            // still delete it.
            File.SetAttributes(readOnlyFile, FileAttributes.ReadOnly);

            var managerSystem = Path.Combine(folder, "v3dmm", "System");
            Directory.CreateDirectory(managerSystem);
            File.Copy(Path.Combine(installerDirectory, "NinjaPatcher.exe"), Path.Combine(managerSystem, "NinjaPatcher.exe"));
            Helper.AddToRegistry(managerKey, new RegistrySetter("v3dmmdir", Path.Combine(folder, "v3dmm")));
        }

        public override void Dispose()
        {
            Helper.RemoveRegistryEntries(managerKey, "v3dmmdir");
            Helper.DeleteDirectory(Path.Combine(installerDirectory, "3D Movie Maker"));
            // File.Delete does not throw when the file is missing, so tests that never write the
            // xPatch also pass cleanup.
            File.Delete(Path.Combine(installerDirectory, "v3dmm.xpatch"));
            base.Dispose();
        }

        [Fact]
        public void ProgramEntryInstallsAndUninstalls()
        {
            // Entries[0] is the program. Building the view model already ran each entry's
            // installed check.
            var program = new InstallViewModel().Entries[0];
            program.Install();
            Assert.Equal("program", File.ReadAllText(Path.Combine(programDirectory, "3DMOVIE.EXE")));
            Assert.Equal("content", File.ReadAllText(Path.Combine(programDirectory, "MSKIDS", "3DMOVIE.CHK")));
            Assert.Equal(kidsDirectory, Helper.GetRegistryEntry(programKey, "InstallDirectory"));
            Assert.Equal("3D Movie Maker", Helper.GetRegistryEntry(programKey, "InstallSubDir"));
            Assert.Equal(Path.Combine(programDirectory, "3DMOVIE.EXE"), File.ReadAllText(Path.Combine(shortcutFolder, "3D Movie Maker.lnk")));
            Assert.True(program.GetIsInstalled());

            program.Uninstall();
            Assert.False(Directory.Exists(programDirectory));
            Assert.Null(Helper.GetRegistryEntry(programKey, "InstallSubDir"));
            // The shortcut folder is gone because the program's Uninstall deletes the whole
            // folder.
            Assert.False(Directory.Exists(shortcutFolder));
            Assert.False(program.GetIsInstalled());
        }

        [Fact]
        public void PatchEntryAppliesTheXPatchWithNinjaPatcher()
        {
            // The archive must be disposed before the patch runs, so the zip is complete on disk.
            // Its single entry is what the NinjaPatcher stub extracts over the copied folder.
            using (var archive = ZipFile.Open(Path.Combine(installerDirectory, "v3dmm.xpatch"), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("MSKIDS/V3DMM.DAT").Open()))
            {
                writer.Write("patched");
            }
            var viewModel = new InstallViewModel();
            var patch = viewModel.Entries[1];
            try
            {
                // The program goes first because the patch reads the program folder as its input.
                viewModel.Entries[0].Install();
                Assert.True(patch.IsEnabled);
                // The patched folder does not exist yet, so the state read at construction is
                // false.
                Assert.False(patch.IsInstalled);

                patch.Install();
                Assert.Equal("patched", File.ReadAllText(Path.Combine(patchedDirectory, "MSKIDS", "V3DMM.DAT")));
                // 3DMOVIE.EXE is not in the xPatch, so its presence shows the input folder was
                // copied before extraction.
                Assert.True(File.Exists(Path.Combine(patchedDirectory, "3DMOVIE.EXE")));
                Assert.Equal(Path.Combine(patchedDirectory, "3DMOVIE.EXE"), File.ReadAllText(Path.Combine(shortcutFolder, "3D Movie Maker (v3dmm).lnk")));
                Assert.True(patch.GetIsInstalled());

                patch.Uninstall();
                Assert.False(Directory.Exists(patchedDirectory));
                Assert.False(File.Exists(Path.Combine(shortcutFolder, "3D Movie Maker (v3dmm).lnk")));
                Assert.False(patch.GetIsInstalled());
            }
            finally
            {
                // Removes the program's HKEY_LOCAL_MACHINE key and shortcut folder even when an
                // assertion above fails.
                viewModel.Entries[0].Uninstall();
            }
        }

        [Fact]
        public void NinjaPatcherRefusesAMissingXPatchOrManager()
        {
            // "in" and "out" are relative to the test's temporary folder.
            Directory.CreateDirectory("in");
            Assert.True(NinjaPatcher.GetCanExecute());
            Assert.False(NinjaPatcher.XPatchExecute(Path.Combine(folder, "missing.xpatch"), "in", "out"));
            // The stub returns 1 before creating the output folder when the xPatch is missing, so
            // no "out" appears.
            Assert.False(Directory.Exists("out"));

            Helper.RemoveRegistryEntries(managerKey, "v3dmmdir");
            Assert.False(NinjaPatcher.GetCanExecute());
        }
    }
}
