// Stand-in for the "QuickSetting Bar" window of another program, which the volume program tells
// the level with message 0x500. This window has that title and writes each 0x500 message it gets
// to standard output as one line: its wParam and its lParam.
namespace QuickSettingBar {
    using System;
    using System.Windows.Forms;

    internal class QuickSettingBar : Form {
        private const int WM_QSMENU = 0x0500;

        private QuickSettingBar() {
            Text = "QuickSetting Bar";
        }

        protected override void WndProc(ref Message m) {
            if (m.Msg == WM_QSMENU) {
                Console.WriteLine(m.WParam.ToInt32() + " " + m.LParam.ToInt32());
                Console.Out.Flush();
                return;
            }
            base.WndProc(ref m);
        }

        [STAThread]
        private static void Main() {
            Application.Run(new QuickSettingBar());
        }
    }
}
