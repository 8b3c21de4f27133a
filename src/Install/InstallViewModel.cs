/*
 * Builds two installable entries, the base program and a patch that depends on it. Each entry
 * holds delegates that install it, uninstall it and check whether it is installed. The two
 * commands hand their work to Run, which sets the app-wide busy flag so both commands stay
 * disabled until the work ends. Installing resolves each checked entry's Dependencies first,
 * recursively. Uninstalling removes installed dependents before the entry itself. Dependencies are
 * positions in Entries, so the order of the Add calls matters.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Ms3dmm.MetroInstaller.Install
{
    public class InstallViewModel : BindableBase
    {
        /// <summary>
        /// Static, so it is shared by every instance. RunStep adds to it after awaiting with
        /// ConfigureAwait(true), which resumes on the captured context if there is one.
        /// </summary>
        public static ObservableCollection<string> Log { get; } = new ObservableCollection<string>();

        public ObservableCollection<InstallEntry> Entries { get; } = new ObservableCollection<InstallEntry>();

        public RelayCommand InstallCommand { get; }

        public RelayCommand UninstallCommand { get; }

        public InstallViewModel()
        {
            const string programKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft Kids\3D Movie Maker";
            var installerDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var kidsDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Microsoft Kids");
            var programDirectory = Path.Combine(kidsDirectory, "3D Movie Maker");
            // The patch is written to this sibling folder, with the program folder as its input.
            // This is why the program must be installed before the patch can be applied.
            var patchedDirectory = Path.Combine(kidsDirectory, "3D Movie Maker (v3dmm)");

            Entries.Add(new InstallEntry
            {
                Name = "3D Movie Maker",
                Category = "Programs",
                Install = () =>
                {
                    Helper.CopyDirectory(Path.Combine(installerDirectory, "3D Movie Maker"), programDirectory);
                    // Together the two values name programDirectory, since it is kidsDirectory
                    // combined with "3D Movie Maker". CheckInstall below treats the
                    // InstallDirectory value alone as the sign that the program is installed.
                    Helper.AddToRegistry(programKey,
                        new RegistrySetter("InstallDirectory", kidsDirectory),
                        new RegistrySetter("InstallSubDir", "3D Movie Maker"));
                    Helper.AddShortcut(Path.Combine(programDirectory, "3DMOVIE.EXE"), "3D Movie Maker", "Microsoft Kids");
                },
                CheckInstall = () => Helper.GetRegistryEntry(programKey, "InstallDirectory") != null,
                Uninstall = () =>
                {
                    Helper.DeleteDirectory(programDirectory);
                    Helper.RemoveRegistryEntries(programKey);
                    // Removes the whole Start menu folder, so the patch's shortcut goes too.
                    // UninstallWithDependents removes an installed patch before this runs.
                    Helper.DeleteShortcutFolder("Microsoft Kids");
                }
            });
            Entries.Add(new InstallEntry
            {
                Name = "v3dmm patch",
                Category = "Patches",
                Dependencies = { 0 },
                IsEnabled = NinjaPatcher.GetCanExecute(),
                Install = () =>
                {
                    // A false result is turned into an exception so that RunStep logs the step as
                    // failed rather than installed.
                    if (!NinjaPatcher.XPatchExecute(Path.Combine(installerDirectory, "v3dmm.xpatch"), programDirectory, patchedDirectory))
                    {
                        throw new InvalidOperationException("NinjaPatcher did not apply the patch.");
                    }
                    Helper.AddShortcut(Path.Combine(patchedDirectory, "3DMOVIE.EXE"), "3D Movie Maker (v3dmm)", "Microsoft Kids");
                },
                CheckInstall = () => Directory.Exists(patchedDirectory),
                Uninstall = () =>
                {
                    Helper.DeleteDirectory(patchedDirectory);
                    Helper.DeleteShortcut("3D Movie Maker (v3dmm)", "Microsoft Kids");
                }
            });
            foreach (var entry in Entries)
            {
                // Refreshes each entry's state once, before any command can run, because the
                // install and uninstall paths filter on IsInstalled.
                entry.GetIsInstalled();
            }

            // The canExecute lambdas read App.IsCurrentBusy. SetBusy raises CanExecuteChanged so
            // that bound controls ask again.
            InstallCommand = new RelayCommand(() => Run(InstallChecked), () => !App.IsCurrentBusy);
            UninstallCommand = new RelayCommand(() => Run(UninstallChecked), () => !App.IsCurrentBusy);
        }

        private async void Run(Func<Task> work)
        {
            SetBusy(true);
            try
            {
                await work().ConfigureAwait(true);
            }
            finally
            {
                // Runs even if the work throws, so the commands are always re-enabled.
                SetBusy(false);
            }
        }

        private void SetBusy(bool busy)
        {
            App.IsCurrentBusy = busy;
            InstallCommand.RaiseCanExecuteChanged();
            UninstallCommand.RaiseCanExecuteChanged();
        }

        private async Task InstallChecked()
        {
            foreach (var entry in Entries.Where(e => e.IsChecked))
            {
                await InstallWithDependencies(entry).ConfigureAwait(true);
            }
        }

        private async Task InstallWithDependencies(InstallEntry entry)
        {
            // For example, with only the patch checked and the program not installed, the program
            // is installed first and the patch after it.
            foreach (var index in entry.Dependencies.Where(i => !Entries[i].IsInstalled))
            {
                await InstallWithDependencies(Entries[index]).ConfigureAwait(true);
            }
            // Skips an entry that is already installed, for example one already handled as another
            // entry's dependency.
            if (entry.IsInstalled)
            {
                return;
            }
            // A dependency can still be reported as not installed if its own step threw, since
            // RunStep catches the exception and only logs it.
            if (entry.Dependencies.Any(i => !Entries[i].IsInstalled))
            {
                Log.Add($"{entry.Name} skipped: a component it needs is not installed.");
                return;
            }
            await RunStep(entry, "Installing", entry.Install, "installed").ConfigureAwait(true);
        }

        private async Task UninstallChecked()
        {
            foreach (var entry in Entries.Where(e => e.IsChecked && e.IsInstalled))
            {
                await UninstallWithDependents(entry).ConfigureAwait(true);
            }
        }

        private async Task UninstallWithDependents(InstallEntry entry)
        {
            var index = Entries.IndexOf(entry);
            // Any installed entry that lists this entry's index goes first. Uninstalling the
            // program with the patch installed removes the patch, then the program.
            foreach (var dependent in Entries.Where(e => e.IsInstalled && e.Dependencies.Contains(index)))
            {
                await UninstallWithDependents(dependent).ConfigureAwait(true);
            }
            // Runs whether or not the dependents' steps succeeded, because RunStep reports
            // failures only through Log.
            await RunStep(entry, "Uninstalling", entry.Uninstall, "uninstalled").ConfigureAwait(true);
        }

        private static async Task RunStep(InstallEntry entry, string verb, Action action, string done)
        {
            Log.Add($"{verb} {entry.Name}...");
            try
            {
                // The file and registry work runs on the thread pool. Resuming on the captured
                // context keeps the Log and entry updates off that thread.
                await Task.Run(action).ConfigureAwait(true);
                entry.GetIsInstalled();
                Log.Add($"{entry.Name} {done}.");
            }
            catch (Exception exception)
            {
                // A failed step may have done part of its work, so the state is checked again
                // rather than assumed unchanged.
                entry.GetIsInstalled();
                Log.Add($"{entry.Name} failed: {exception.Message}");
            }
        }
    }
}
