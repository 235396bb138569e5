/*
 * Handles a command-line request made of a mute flag and a step. If a window titled
 * "_hVolume_UI_for_Tag_" already exists, both values are posted to it. Otherwise a new volume form
 * is created, the mute state and master level scalar of its device are changed, and the form is
 * run.
 */
namespace volume {
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    internal static class Program {
        private const int WM_VOLUME_BY_MIXER = 0x430;
        /// <summary>
        /// Message number used to hand the mute flag and step to an existing window.
        /// </summary>
        private const int WM_VOLUME_BY_HOTKEY_REPEAT = 0x431;

        [STAThread]
        private static void Main(string[] args) {
            // Both arguments are parsed with int.Parse, so fewer than two arguments or a
            // non-integer value throws.
            if (args.Length != 0) {
                IntPtr hWnd = FindWindow(null, "_hVolume_UI_for_Tag_");
                // A zero handle means no such window was found. Otherwise the request is forwarded
                // as wParam and lParam, and this process ends.
                if (hWnd.ToInt32() != 0) {
                    PostMessage(hWnd, WM_VOLUME_BY_HOTKEY_REPEAT, int.Parse(args[0]), int.Parse(args[1]));
                } else {
                    int mute = int.Parse(args[0]);
                    int step = int.Parse(args[1]);
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    volume form = new volume();
                    float level;
                    float masterVolumeLevelScalar = form.device.AudioEndpointVolume.MasterVolumeLevelScalar;
                    bool muted = form.device.AudioEndpointVolume.Mute;
                    // A flag of 1 toggles the current mute state. Any other value leaves it
                    // unchanged.
                    if (mute == 1) {
                        if (muted) {
                            muted = form.device.AudioEndpointVolume.Mute = false;
                        } else {
                            muted = form.device.AudioEndpointVolume.Mute = true;
                        }
                    }
                    // Any nonzero step unmutes and moves the level by one sixteenth. For example,
                    // 0.5 becomes 0.5625 or 0.4375. Only the sign of the step matters.
                    if (step > 0) {
                        if (muted) {
                            muted = form.device.AudioEndpointVolume.Mute = false;
                        }
                        level = masterVolumeLevelScalar + 0.0625f;
                    } else if (step < 0) {
                        if (muted) {
                            muted = form.device.AudioEndpointVolume.Mute = false;
                        }
                        level = masterVolumeLevelScalar - 0.0625f;
                    } else {
                        level = masterVolumeLevelScalar;
                    }
                    // Clamps the level to the 0..1 scalar range, so 0.97 plus a step gives 1.
                    if (level > 1f) {
                        level = 1f;
                    } else if (level < 0f) {
                        level = 0f;
                    }
                    form.UpdateUI(level, muted);
                    form.ShowTicking = 0;
                    form.device.AudioEndpointVolume.MasterVolumeLevelScalar = level;
                    // Blocks until the form closes.
                    Application.Run(form);
                }
            }
        }

        /// <summary>
        /// A null class name makes the lookup match by window title only.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// Queues the message and returns without waiting for it to be handled.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        private static extern int PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
    }
}
