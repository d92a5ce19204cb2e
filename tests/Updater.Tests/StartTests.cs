/*
 * Runs the updater form twice and checks that the start-game button and the patches button follow
 * what the game folder holds. The first run uses a folder with system/L2.exe and an empty
 * patches/hd folder. The second run uses an empty folder. Each run has one step that returns true,
 * so the form closes after that step's first pass.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace UpdaterClient.Tests
{
    public class StartTests
    {
        [Fact]
        public void ShownEnablesStartGameAndPatchesOnlyWhenTheGameFolderHasThem()
        {
            string game = UpdaterRun.NewFolder();
            UpdaterRun.Write(game, "system/L2.exe", "client");
            // Only the folder is created and it stays empty, yet the first run expects the patches
            // button not to be marked disabled.
            Directory.CreateDirectory(Path.Combine(game, "patches", "hd"));
            UpdaterRun.Run(game, form =>
            {
                Assert.NotNull(form.BackgroundImage);
                Assert.True(UpdaterRun.Get<Button>(form, "FullCheckButton").Visible);
                Assert.True(UpdaterRun.Get<Button>(form, "FullCheckButton").Enabled);
                Assert.True(UpdaterRun.Get<Button>(form, "startGameBtn").Enabled);
                Assert.False(form.patchesButtonFakeDisabled);
                Assert.StartsWith("v", UpdaterRun.Get<Label>(form, "versionLabel").Text);
                ImageList checkBoxes = UpdaterRun.Get<ImageList>(form, "checkBoxImageList");
                // The two check box images must differ at pixel (8, 8), so checked and unchecked
                // look different.
                Assert.NotEqual(((Bitmap)checkBoxes.Images[0]).GetPixel(8, 8), ((Bitmap)checkBoxes.Images[1]).GetPixel(8, 8));
                return true;
            });

            // A fresh empty folder has neither the client nor patches, so both buttons read as
            // disabled.
            UpdaterRun.Run(UpdaterRun.NewFolder(), form =>
            {
                Assert.False(UpdaterRun.Get<Button>(form, "startGameBtn").Enabled);
                Assert.True(form.patchesButtonFakeDisabled);
                return true;
            });
        }
    }
}
