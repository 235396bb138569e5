/*
 * Drives the built volume.exe as a separate Mono process against a temporary devices file and
 * checks the results three ways: by reading that file back, by looking for the picture's window
 * title and by sampling the pixel at the screen's centre. The constructor gives each test a fresh
 * file holding three outputs, and Dispose kills any process that is still running and deletes the
 * file. Write swaps the file whole, Run waits for a short launch to end, and StartPicture waits
 * until the picture window exists. One test builds the form in process to call UpdateUI directly.
 */
namespace volume.Tests {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Xunit;

    /// <summary>
    /// Runs the built volume.exe under Mono on a temp devices file, one picture at a time: a
    /// second start while a picture is up would be handed to it.
    /// </summary>
    public class VolumeTests : IDisposable {
        /// <summary>
        /// CodeBase is a file URI, so it is turned into a plain path through Uri.LocalPath;
        /// volume.exe and QuickSettingBar.exe are looked up in the same folder as the test
        /// assembly.
        /// </summary>
        private static readonly string Folder = Path.GetDirectoryName(new Uri(typeof(VolumeTests).Assembly.CodeBase).LocalPath);
        private readonly string devices = Path.GetTempFileName();
        private readonly List<Process> started = new List<Process>();

        public VolumeTests() {
            // The variable is set on the test process, so every child started with UseShellExecute
            // false inherits it and reads this test's file.
            Environment.SetEnvironmentVariable("COREAUDIO_DEVICES", devices);
            // Two active outputs at different levels and one inactive output, so a test can show
            // that only active outputs follow a change.
            Write("speakers 0.5 unmuted active", "headphones 0.25 unmuted active", "hdmi 0.75 unmuted inactive");
        }

        public void Dispose() {
            foreach (Process process in started) {
                if (!process.HasExited) {
                    process.Kill();
                }
            }
            File.Delete(devices);
        }

        [Fact]
        public void StepUpAddsASixteenthAndStopsAtOne() {
            // A step from 0.5 gives 0.5 + 0.0625 = 0.5625; from 0.97 the sum would be 1.0325,
            // which is held at 1.
            Run("0", "1");
            Assert.Equal("0.5625 unmuted", Output("speakers"));
            Write("speakers 0.97 unmuted active");
            Run("0", "1");
            Assert.Equal("1 unmuted", Output("speakers"));
        }

        [Fact]
        public void StepDownTakesASixteenthClearsMuteAndStopsAtZero() {
            Write("speakers 0.5 muted active");
            // A step down from 0.5 gives 0.4375 and also clears the mute; from 0.03 the result
            // would be 0.03 - 0.0625 = -0.0325, which is held at 0.
            Run("0", "-1");
            Assert.Equal("0.4375 unmuted", Output("speakers"));
            Write("speakers 0.03 unmuted active");
            Run("0", "-1");
            Assert.Equal("0 unmuted", Output("speakers"));
        }

        [Fact]
        public void MuteTogglesAndAStepAfterItUnmutes() {
            Run("1", "0");
            Assert.Equal("0.5 muted", Output("speakers"));
            Run("1", "0");
            Assert.Equal("0.5 unmuted", Output("speakers"));
            Run("1", "1");
            Assert.Equal("0.5625 unmuted", Output("speakers"));
        }

        [Fact]
        public void PictureShowsTheLevelThenClosesByItself() {
            Process picture = StartPicture("0", "0");
            WaitUntil(() => ScreenCentre() == Pixel(Properties.Resources.volume05000));
            // The picture must close within six seconds of its only update, and then no window
            // with the title may remain.
            Assert.True(picture.WaitForExit(6000), "the picture did not close by itself");
            Assert.Equal(IntPtr.Zero, FindWindow(null, Title));
        }

        [Fact]
        public void NoArgumentsStartsNothing() {
            string before = File.ReadAllText(devices);
            Process process = Start();
            Assert.True(process.WaitForExit(2500), "volume.exe with no arguments did not exit at once");
            Assert.Equal(0, process.ExitCode);
            Assert.Equal(before, File.ReadAllText(devices));
        }

        /// <summary>Each threshold lies halfway between two sixteenths; muted levels take the b2 pictures.</summary>
        [Fact]
        public void UpdateUIPicksTheNearestSixteenthAndTheMutedPicture() {
            using (volume form = new volume()) {
                // 0.03124 is just under the first threshold and 0.03125 exactly on it, so the pair
                // straddles that boundary.
                form.UpdateUI(0.03124f, false);
                AssertPicture(Properties.Resources.volume00000, form);
                form.UpdateUI(0.03125f, false);
                AssertPicture(Properties.Resources.volume00625, form);
                form.UpdateUI(0.30f, false);
                AssertPicture(Properties.Resources.volume03125, form);
                form.UpdateUI(0.30f, true);
                AssertPicture(Properties.Resources.volume03125b2, form);
                form.UpdateUI(0.96875f, true);
                AssertPicture(Properties.Resources.volume10000b2, form);
            }
        }

        [Fact]
        public void RepeatPressStepsTheRunningPictureAndAllActiveOutputsFollow() {
            // The second launch is handed to the running picture, so Run returns while the first
            // process is still alive, and the level steps twice: 0.5 + 2 × 0.0625 = 0.625.
            // Headphones start at 0.25 but also end at 0.625, while the inactive hdmi stays at
            // 0.75.
            Process first = StartPicture("0", "1");
            Run("0", "1");
            Assert.False(first.HasExited);
            Assert.True(first.WaitForExit(10000));
            Assert.Equal("0.625 unmuted", Output("speakers"));
            Assert.Equal("0.625 unmuted", Output("headphones"));
            Assert.Equal("0.75 unmuted", Output("hdmi"));
        }

        [Fact]
        public void MixerChangeIsCopiedToTheOtherActiveOutputs() {
            Process picture = StartPicture("0", "0");
            // Only speakers changes, to 0.875; the running picture should copy that level to
            // headphones but leave the inactive hdmi alone.
            Write("speakers 0.875 unmuted active", "headphones 0.25 unmuted active", "hdmi 0.75 unmuted inactive");
            WaitUntil(() => Output("headphones") == "0.875 unmuted");
            Assert.Equal("0.75 unmuted", Output("hdmi"));
            // A mute made in the mixer keeps the muted picture when the picture redraws.
            Write("speakers 0.875 muted active", "headphones 0.875 unmuted active", "hdmi 0.75 unmuted inactive");
            // 0.875 lies in [0.84375, 0.90625), so the expected pixel comes from volume08750b2.
            WaitUntil(() => ScreenCentre() == Pixel(Properties.Resources.volume08750b2));
            Assert.True(picture.WaitForExit(10000));
        }

        [Fact]
        public void QuickSettingBarIsToldThePercentage() {
            Process bar = Mono(Path.Combine(Folder, "QuickSettingBar.exe"));
            WaitUntil(() => FindWindow(null, "QuickSetting Bar") != IntPtr.Zero);
            Process first = StartPicture("0", "1");
            Run("0", "1");
            Assert.True(first.WaitForExit(10000));
            bar.Kill();
            // After two steps the level is 0.625, and the expected line pairs 7 with 62, which is
            // that level as a percentage with the half dropped; stdout is read only after Kill,
            // once the stream has ended.
            Assert.Contains("7 62", bar.StandardOutput.ReadToEnd().Split('\n'));
        }

        /// <summary>
        /// FindWindow is called with a null class name, so it matches any top-level window whose
        /// title is exactly this string.
        /// </summary>
        private const string Title = "_hVolume_UI_for_Tag_";

        [DllImport("User32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        private static void AssertPicture(Bitmap expected, volume form) {
            // Pictures are compared only by the ARGB value of their top-left pixel.
            Assert.Equal(Pixel(expected), Pixel((Bitmap)form.BackgroundImage));
        }

        private static int Pixel(Bitmap picture) {
            return picture.GetPixel(0, 0).ToArgb();
        }

        /// <summary>The pixel at the screen's centre, where the picture stands.</summary>
        private static int ScreenCentre() {
            Rectangle screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            using (Bitmap shot = new Bitmap(1, 1)) {
                using (Graphics graphics = Graphics.FromImage(shot)) {
                    graphics.CopyFromScreen(screen.Width / 2, screen.Height / 2, 0, 0, new Size(1, 1));
                }
                return Pixel(shot);
            }
        }

        private static void WaitUntil(Func<bool> condition) {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition()) {
                Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
                Thread.Sleep(50);
            }
        }

        /// <summary>Replaces the devices file whole, as a mixer would.</summary>
        private void Write(params string[] lines) {
            // The lines go to a side file first, and File.Replace then puts that file in place, so
            // the new contents arrive as a whole file and are not written into the old one piece
            // by piece.
            File.WriteAllLines(devices + ".edit", lines);
            File.Replace(devices + ".edit", devices, null);
        }

        /// <summary>The output's level and mute, as the devices file holds them.</summary>
        private string Output(string id) {
            foreach (string line in File.ReadAllLines(devices)) {
                string[] words = line.Split(' ');
                if (words[0] == id) {
                    // Parsing and reprinting the level normalises its text, so "0.6250" and
                    // "0.625" both come out as "0.625"; the invariant culture keeps the decimal
                    // point the same on every machine.
                    return float.Parse(words[1], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + " " + words[2];
                }
            }
            return null;
        }

        private Process Mono(string arguments) {
            // Standard output is redirected so a test can read what a launched program printed, as
            // the bar test does.
            ProcessStartInfo info = new ProcessStartInfo("mono", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            Process process = Process.Start(info);
            started.Add(process);
            return process;
        }

        private Process Start(params string[] args) {
            return Mono(Path.Combine(Folder, "volume.exe") + " " + string.Join(" ", args));
        }

        /// <summary>Starts volume.exe and waits until its picture is up.</summary>
        private Process StartPicture(params string[] args) {
            Process picture = Start(args);
            WaitUntil(() => FindWindow(null, Title) != IntPtr.Zero);
            return picture;
        }

        private void Run(params string[] args) {
            // Ten seconds covers a launch under Mono, including one that hands its work to a
            // picture already running.
            Assert.True(Start(args).WaitForExit(10000), "volume.exe " + string.Join(" ", args) + " did not end");
        }
    }
}
