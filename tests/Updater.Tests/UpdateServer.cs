using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace UpdaterClient.Tests
{
    // Starts the stand-in update server (stubs/update_server.py) once for the tests that need it.
    // The saved language picks the update host: each test forgets it, and the user's is put back
    // at the end.
    public sealed class UpdateServer : IDisposable
    {
        public const string LanguageKeyPath = @"Software\Contoso Online\Updater";
        private readonly string root = UpdaterRun.NewFolder();
        private readonly Process process;
        private readonly object savedLanguage;

        public UpdateServer()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LanguageKeyPath))
                savedLanguage = key.GetValue("Language");
            string repository = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repository, "stubs", "update_server.py")))
                repository = Path.GetDirectoryName(repository.TrimEnd(Path.DirectorySeparatorChar));
            process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(repository, "stubs", "update_server.py") + "\" \"" + root + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            string line = process.StandardOutput.ReadLine();
            Assert.True(line != null && line.StartsWith("serving"), "The stand-in update server did not start.");
        }

        // Empties the served folder <root>/<name> and returns it.
        public string Folder(string name)
        {
            string folder = Path.Combine(root, name);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            return folder;
        }

        // A new game folder, and a served file large enough that a check is still downloading when a test acts.
        public string SlowCheckGame()
        {
            byte[] data = new byte[6 * 1024 * 1024];
            new Random(1).NextBytes(data);
            File.WriteAllBytes(Path.Combine(Folder("updater"), "big.dat"), data);
            return UpdaterRun.NewFolder();
        }

        public void ForgetLanguage()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LanguageKeyPath))
                key.DeleteValue("Language", false);
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            ForgetLanguage();
            if (savedLanguage != null)
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LanguageKeyPath))
                    key.SetValue("Language", savedLanguage);
            }
        }
    }

    [CollectionDefinition("update server")]
    public class UpdateServerCollection : ICollectionFixture<UpdateServer>
    {
    }
}
