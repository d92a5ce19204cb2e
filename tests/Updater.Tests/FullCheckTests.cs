using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace UpdaterClient.Tests
{
    [Collection("update server")]
    public class FullCheckTests
    {
        private const string UpToDate = "All files are up to date. Have fun in game!";
        private readonly UpdateServer server;

        public FullCheckTests(UpdateServer server)
        {
            this.server = server;
            server.ForgetLanguage();
        }

        [Fact]
        public void FullCheckInstallsStaleAndMissingFilesAndCleansUp()
        {
            string served = server.Folder("updater");
            UpdaterRun.Write(served, "system/right.dat", "right");
            UpdaterRun.Write(served, "system/stale.dat", "new");
            UpdaterRun.Write(served, "data/sub/missing.dat", "missing");
            string game = UpdaterRun.NewFolder();
            UpdaterRun.Write(game, "system/right.dat", "right");
            UpdaterRun.Write(game, "system/stale.dat", "old");
            UpdaterRun.Write(game, "patches/patches.ini", "hd;1|");
            UpdaterRun.Write(game, "updates/leftover.7z", "x");

            UpdaterRun.Run(game,
                form => { UpdaterRun.Click(form, "FullCheckButton"); return true; },
                form => UpdaterRun.Status(form) == UpToDate,
                form => Directory.GetFileSystemEntries(Path.Combine(game, "updates")).Length == 0);

            Assert.Equal("right", File.ReadAllText(Path.Combine(game, "system/right.dat")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(game, "system/stale.dat")));
            Assert.Equal("missing", File.ReadAllText(Path.Combine(game, "data/sub/missing.dat")));
            Assert.False(File.Exists(Path.Combine(game, "patches/patches.ini")));
        }

        [Fact]
        public void FileThatChangesAfterTheManifestFailsTheIntegrityCheckAndIsLeftAsItWas()
        {
            // Each read of the kernel's uuid file differs, as a file that changes on the server between
            // its patch.ini entry and its download.
            string served = server.Folder("updater");
            Process.Start("ln", "-s /proc/sys/kernel/random/uuid \"" + Path.Combine(served, "changing.dat") + "\"").WaitForExit();
            string game = UpdaterRun.NewFolder();
            UpdaterRun.Write(game, "changing.dat", "old");
            string message = "Downloaded file failed its integrity check: changing.dat";

            UpdaterRun run = UpdaterRun.Run(game,
                form => { UpdaterRun.Click(form, "FullCheckButton"); return true; },
                form => UpdaterRun.Status(form) == message && UpdaterRun.Get<Button>(form, "FullCheckButton").Enabled);

            Assert.Equal(new[] { message }, run.Messages);
            Assert.Equal("old", File.ReadAllText(Path.Combine(game, "changing.dat")));
        }

        [Fact]
        public void StopCancelsARunningCheckAndBringsTheControlsBack()
        {
            string game = server.SlowCheckGame();

            UpdaterRun.Run(game,
                form => { UpdaterRun.Click(form, "FullCheckButton"); return true; },
                form => UpdaterRun.Status(form).StartsWith("Downloading"),
                form => { UpdaterRun.Click(form, "StopButton"); return true; },
                form => UpdaterRun.Status(form) == "File check was manually stopped");

            Assert.False(File.Exists(Path.Combine(game, "big.dat")));
        }

        [Fact]
        public void ProtectionUpdateReplacesTheGamesProtectionDll()
        {
            UpdaterRun.Write(server.Folder("updater"), "System/Protection.dll", "new protection");
            string game = UpdaterRun.NewFolder();
            UpdaterRun.Write(game, "system/Protection.dll", "old protection");
            UpdaterRun.Write(game, "patches/hd/files/data/textures.dat", "hd");
            CheckBox patchBoxBefore = null;

            UpdaterRun.Run(game,
                form => { patchBoxBefore = PatchesTests.PatchBox(form, "hd"); UpdaterRun.Click(form, "protectionButton"); return true; },
                form => UpdaterRun.Status(form) == "Protection.dll updated");

            Assert.Equal("new protection", File.ReadAllText(Path.Combine(game, "system/Protection.dll")));
            Assert.False(File.Exists(Path.Combine(game, "system/Protection.dll.updater-backup")));
            // The patch list is built anew afterwards; the check box it replaced is released.
            Assert.True(patchBoxBefore.IsDisposed);
        }
    }
}
