using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace UpdaterClient.Tests
{
    public class StartGameTests
    {
        [Fact]
        public void StartGameRunsTheClientInSystemAndClosesTheUpdater()
        {
            string game = UpdaterRun.NewFolder();
            Directory.CreateDirectory(Path.Combine(game, "system"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "L2.exe"), Path.Combine(game, "system", "L2.exe"));

            UpdaterRun run = UpdaterRun.Run(game, form => { UpdaterRun.Click(form, "startGameBtn"); return true; });

            Assert.True(run.ClosedByUpdater);
            string started = Path.Combine(game, "system", "L2-started.txt");
            Stopwatch watch = Stopwatch.StartNew();
            while (!File.Exists(started) && watch.Elapsed < TimeSpan.FromSeconds(30))
                Thread.Sleep(100);
            Assert.True(File.Exists(started), "The game client did not start in system/.");
        }

        [Fact]
        public void StartGameWithTheClientGoneShowsTheMessageAndStaysOpen()
        {
            string game = UpdaterRun.NewFolder();
            string client = UpdaterRun.Write(game, "system/L2.exe", "client");

            UpdaterRun run = UpdaterRun.Run(game,
                form => { File.Delete(client); UpdaterRun.Click(form, "startGameBtn"); return true; },
                form => form.Visible);

            Assert.Equal(new[] { "Game client was not found. Please do a full check to fix." }, run.Messages);
            Assert.False(run.ClosedByUpdater);
        }
    }
}
