using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace UpdaterClient.Tests
{
    public class PatchesTests
    {
        internal static CheckBox PatchBox(Updater form, string name)
        {
            return UpdaterRun.Get<Panel>(form, "patchesPanel").Controls.OfType<CheckBox>().Single(box => box.Text == name);
        }

        [Fact]
        public void TickingAPatchInstallsItsFilesSavesTheChoiceAndUntickingRestoresTheOriginal()
        {
            string game = UpdaterRun.NewFolder();
            UpdaterRun.Write(game, "data/textures.dat", "original");
            UpdaterRun.Write(game, "patches/hd/files/data/textures.dat", "hd");
            UpdaterRun.Write(game, "patches/hd/orig/data/textures.dat", "original");
            UpdaterRun.Write(game, "patches/sound/files/data/sound.dat", "sound");
            string textures = Path.Combine(game, "data", "textures.dat");
            string ini = Path.Combine(game, "patches", "patches.ini");

            UpdaterRun.Run(game, form =>
            {
                UpdaterRun.Click(form, "patchesBtn");
                Assert.True(UpdaterRun.Get<Panel>(form, "patchesPanel").Visible);
                UpdaterRun.Click(PatchBox(form, "hd"));
                return true;
            });
            Assert.Equal("hd", File.ReadAllText(textures));
            Assert.Equal(new[] { "hd;1", "sound;0" }, File.ReadAllText(ini).Split('|').Where(part => part.Length > 0).OrderBy(part => part));
            Assert.False(File.Exists(Path.Combine(game, "data", "sound.dat")));

            UpdaterRun.Run(game, form =>
            {
                UpdaterRun.Click(form, "patchesBtn");
                Assert.True(PatchBox(form, "hd").Checked);
                Assert.False(PatchBox(form, "sound").Checked);
                UpdaterRun.Click(PatchBox(form, "hd"));
                return true;
            });
            Assert.Equal("original", File.ReadAllText(textures));
            Assert.Contains("hd;0|", File.ReadAllText(ini));
        }

        [Fact]
        public void PatchesWithoutAPatchesFolderShowsItsMessage()
        {
            UpdaterRun run = UpdaterRun.Run(UpdaterRun.NewFolder(), form => { UpdaterRun.Click(form, "patchesBtn"); return true; });

            Assert.Equal(new[] { "/patches directory not found in root! Please, do full check." }, run.Messages);
        }
    }
}
