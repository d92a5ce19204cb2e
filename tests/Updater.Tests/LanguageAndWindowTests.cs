using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace UpdaterClient.Tests
{
    [Collection("update server")]
    public class LanguageAndWindowTests
    {
        private readonly UpdateServer server;

        public LanguageAndWindowTests(UpdateServer server)
        {
            this.server = server;
            server.ForgetLanguage();
        }

        private static void Pick(Updater form, string language)
        {
            UpdaterRun.Click(form, "languageButton");
            UpdaterRun.Get<ContextMenuStrip>(form, "languageMenu").Items.Cast<ToolStripItem>().Single(item => item.Text == language).PerformClick();
        }

        private static string LanguageCode(Updater form)
        {
            return UpdaterRun.Get<LanguageDropDownButton>(form, "languageButton").LanguageCode;
        }

        [Fact]
        public void PickedLanguageChangesTheWindowIsSavedAndUsedAtTheNextStart()
        {
            string game = UpdaterRun.NewFolder();
            UpdaterRun.Run(game, form =>
            {
                Image background = form.BackgroundImage;
                Pick(form, "Polski");
                Assert.NotSame(background, form.BackgroundImage);
                Assert.Equal("PL", LanguageCode(form));
                return true;
            });
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(UpdateServer.LanguageKeyPath))
                Assert.Equal("pl", key.GetValue("Language"));

            UpdaterRun.Run(game, form =>
            {
                Assert.Equal("PL", LanguageCode(form));
                return true;
            });
        }

        [Fact]
        public void ChineseUsesTheChinaUpdateHost()
        {
            server.Folder("updater");
            UpdaterRun.Write(server.Folder("updater_cn"), "system/l2.ini", "cn");
            string game = UpdaterRun.NewFolder();

            UpdaterRun.Run(game,
                form =>
                {
                    Pick(form, "Chinese");
                    Assert.Same(UpdaterRun.Get<Dictionary<string, Image>>(form, "localizedImages")["cn_full-check-enabled.png"],
                        UpdaterRun.Get<Button>(form, "FullCheckButton").BackgroundImage);
                    UpdaterRun.Click(form, "FullCheckButton");
                    return true;
                },
                form => UpdaterRun.Status(form) == "All files are up to date. Have fun in game!");

            Assert.Equal("cn", File.ReadAllText(Path.Combine(game, "system", "l2.ini")));
        }

        [Fact]
        public void LanguageIsKeptWhileAnUpdateRuns()
        {
            UpdaterRun run = UpdaterRun.Run(server.SlowCheckGame(),
                form => { UpdaterRun.Click(form, "FullCheckButton"); return true; },
                form => UpdaterRun.Status(form).StartsWith("Downloading"),
                form =>
                {
                    string before = LanguageCode(form);
                    Pick(form, "Chinese");
                    Assert.Equal(before, LanguageCode(form));
                    return true;
                });

            Assert.Equal(new[] { "Stop the current update before switching language." }, run.Messages);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(UpdateServer.LanguageKeyPath))
                Assert.Null(key.GetValue("Language"));
        }

        [Fact]
        public void CloseDuringACheckStopsItAndDeletesTheUpdatesFolder()
        {
            string game = server.SlowCheckGame();

            UpdaterRun run = UpdaterRun.Run(game,
                form => { UpdaterRun.Click(form, "FullCheckButton"); return true; },
                form => UpdaterRun.Status(form).StartsWith("Downloading"),
                form => { UpdaterRun.Click(form, "CloseButton"); return true; });

            Assert.True(run.ClosedByUpdater);
            Assert.False(Directory.Exists(Path.Combine(game, "updates")));
        }
    }
}
