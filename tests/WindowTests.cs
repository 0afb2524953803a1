/*
 * Drives the launcher's windows through their controls: the options dialog and its binary options
 * file, the saved user name, the homepage button, dragging by the title and the disabled button
 * image. Control work runs inside Ui.Run or Ui.Post, and Harness.Field reaches private controls by
 * name. Tests that change the options or config file write known contents back, so later tests see
 * the same files.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelroLia.Methods;
using MelroLia.OptionsForm;
using MelroLia.Properties;
using Xunit;

namespace MelroLia.Tests
{
    public class WindowTests : LauncherTest
    {
        /// <summary>
        /// Binary options file whose bytes are checked against Game.Options.
        /// </summary>
        private static readonly string OptionsFile = Path.Combine(Game.Dir, "ressystem", "Option.mco");

        [Fact]
        public void Options_ShowsSizes_ConfirmWritesTheChosenOne()
        {
            Game.Launcher();
            try
            {
                Ui.Run(() =>
                {
                    var options = new frmOptions();
                    options.Show();
                    var sizes = Harness.Field<ComboBox>(options, "cbSizes");
                    Rectangle screen = Screen.PrimaryScreen.Bounds;

                    // The first size entry is the primary screen's own size marked with <, and
                    // 800x600 is selected when the dialog opens.
                    Assert.Equal("v" + Settings.In.LocalVersion, Harness.Field<Label>(options, "lblVersion").Text);
                    Assert.Equal(screen.Width + "x" + screen.Height + " <", sizes.Items[0]);
                    Assert.Equal("800x600", sizes.Text);

                    // Choosing 1280x720 and confirming hides the dialog and writes the file.
                    sizes.SelectedItem = "1280x720";
                    Harness.Field<Button>(options, "btnConfirm").PerformClick();
                    Assert.False(options.Visible);
                });
                byte[] written = File.ReadAllBytes(OptionsFile);

                // Only bytes 39 to 46 change: the width at 39 and the height at 43 as four-byte
                // unsigned integers, so 1280x720 reads back as 1280 and 720 while every other byte
                // matches Game.Options.
                Assert.Equal(Game.Options.Take(39), written.Take(39));
                Assert.Equal(1280u, BitConverter.ToUInt32(written, 39));
                Assert.Equal(720u, BitConverter.ToUInt32(written, 43));
                Assert.Equal(Game.Options.Skip(47), written.Skip(47));
            }
            finally { File.WriteAllBytes(OptionsFile, Game.Options); }
        }

        [Fact]
        public void Options_MissingOrShortFile_FailsToRead()
        {
            try
            {
                // A twenty-byte file and a missing file both end in the same read failure, and
                // Boxes.Next returns the message shown.
                File.WriteAllBytes(OptionsFile, new byte[20]);
                Ui.Post(() => new frmOptions().Show());
                Assert.Equal("Failed to read options.", Boxes.Next());

                File.Delete(OptionsFile);
                Ui.Post(() => new frmOptions().Show());
                Assert.Equal("Failed to read options.", Boxes.Next());
            }
            finally { File.WriteAllBytes(OptionsFile, Game.Options); }
        }

        [Fact]
        public void Exit_SavesTheUser_NextStartReadsItBack()
        {
            string config = Path.Combine(Game.Dir, "data", "Config.fcf");
            // Emptying the user first shows that the saved name comes from the exit step run with
            // player; Load.User then reads it back into Settings.
            File.WriteAllText(config, "USER=");

            Game.Child(Game.Dir, "player", "MelroLia.Program.Exit");
            Load.User();

            Assert.Equal("USER=player", File.ReadAllText(config));
            Assert.Equal("player", Settings.In.User);
        }

        [Fact]
        public void LinkButton_HandsItsUrlToTheUrlOpener()
        {
            var main = Game.Launcher();
            string bin = Game.NewDir(), opened = Path.Combine(bin, "opened");
            // A shell script named xdg-open writes its first argument to opened; once made
            // executable and placed first on PATH, it receives the URL the button hands off.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\nprintf '%s' \"$1\" > " + opened + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));

            Game.Click(Harness.Field<PictureBox>(main, "btnHomepage"));

            // WaitFor polls because the opener finishes separately from the click.
            Game.WaitFor(() => File.Exists(opened) && File.ReadAllText(opened) == GLB.HomeURL, "the URL opener did not get " + GLB.HomeURL);
        }

        [Fact]
        public void TitleLabel_DragsTheWindow()
        {
            var main = Game.Launcher();
            Ui.Run(() =>
            {
                var title = Harness.Field<Label>(main, "lblTitle");
                Point start = main.Location;

                // Pressing at (10,5) and moving to (70,35) shifts the window by the same offset,
                // 60 to the right and 30 down.
                Game.Raise(title, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 5, 0));
                Game.Raise(title, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 70, 35, 0));
                Game.Raise(title, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 70, 35, 0));

                Assert.Equal(new Point(start.X + 60, start.Y + 30), main.Location);
            });
        }

        [Fact]
        public void Disabling_SwapsTheButtonImage()
        {
            var main = Game.Launcher();
            Ui.Run(() =>
            {
                var repatch = Harness.Field<PictureBox>(main, "btnRepatch");
                // Only the top-left pixel of each image is compared with the resource images.
                repatch.Enabled = false;
                Assert.Equal(Resources.Repatch_Disabled.GetPixel(0, 0), ((Bitmap)repatch.BackgroundImage).GetPixel(0, 0));
                repatch.Enabled = true;
                Assert.Equal(Resources.Repatch_Def.GetPixel(0, 0), ((Bitmap)repatch.BackgroundImage).GetPixel(0, 0));
            });
        }
    }
}
