namespace volume {
    using CoreAudioApi;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// Borderless, topmost level picture that closes itself shortly after its last update. Its
    /// window title is how later launches and the mixer callback find the running instance.
    /// </summary>
    public class volume : Form {
        private const int WM_SHOW_VOLUME = 0x421;
        private const int WM_VOLUME_BY_MIXER = 0x430;
        private const int WM_VOLUME_BY_HOTKEY_REPEAT = 0x431;
        private IContainer components = null;
        public MMDevice device;
        public MMDevice device2;
        private MMDeviceCollection devcollet;
        private int getindex;
        private const int ShowTicks = 0xbb8;
        private int showticking = 0;
        private Timer timer1;

        /// <summary>
        /// Remember the default multimedia output and where it sits among the active outputs;
        /// getindex stays 0 if it is not listed.
        /// </summary>
        public volume() {
            this.InitializeComponent();
            MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
            this.device = enumerator.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia);
            // Only this endpoint's changes are watched; the other outputs follow by having its
            // level copied onto them.
            this.device.AudioEndpointVolume.OnVolumeNotification += new AudioEndpointVolumeNotificationDelegate(this.AudioEndpointVolume_OnVolumeNotification);
            this.devcollet = enumerator.EnumerateAudioEndPoints(EDataFlow.eRender, EDeviceState.DEVICE_STATE_ACTIVE);
            for (int i = 0; i < this.devcollet.Count; i++) {
                this.device2 = this.devcollet[i];
                if (this.device2.ID == this.device.ID) {
                    this.getindex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Posts 0x430 with a step of 0 instead of touching the form here, so the resync runs on
        /// the window's own message loop. Nothing is sent while no window carries the tag title.
        /// </summary>
        private void AudioEndpointVolume_OnVolumeNotification(AudioVolumeNotificationData data) {
            IntPtr hWnd = FindWindow(null, "_hVolume_UI_for_Tag_");
            if (hWnd.ToInt32() != 0) {
                PostMessage(hWnd, 0x430, 0, 0);
            }
        }

        [DllImport("User32.dll", EntryPoint="FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        private static extern int PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// A magenta background with a magenta transparency key leaves only the picture's
        /// non-magenta pixels visible. The title must match the string passed to FindWindow here
        /// and in Program.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new Timer(this.components);
            base.SuspendLayout();
            this.timer1.Enabled = true;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            base.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.Magenta;
            this.BackgroundImageLayout = ImageLayout.None;
            base.ClientSize = new Size(0x11f, 0xa5);
            this.Cursor = Cursors.Default;
            this.DoubleBuffered = true;
            base.FormBorderStyle = FormBorderStyle.None;
            base.Name = "volume";
            base.ShowInTaskbar = false;
            base.SizeGripStyle = SizeGripStyle.Hide;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "_hVolume_UI_for_Tag_";
            base.TopMost = true;
            base.TransparencyKey = Color.Magenta;
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Applies one step to the default output and copies the result to every other active
        /// output. A positive step adds 1/16 and a negative one subtracts it, both clearing mute; 0
        /// keeps level and mute and only resyncs and redraws.
        /// </summary>
        private void ReEntryUIAgain(int NewVolume) {
            float f = 0f;
            int num2 = NewVolume;
            float masterVolumeLevelScalar = this.device.AudioEndpointVolume.MasterVolumeLevelScalar;
            bool mute = this.device.AudioEndpointVolume.Mute;
            if (num2 > 0) {
                if (mute) {
                    mute = this.device.AudioEndpointVolume.Mute = false;
                }
                f = masterVolumeLevelScalar + 0.0625f;
            } else if (num2 < 0) {
                if (mute) {
                    mute = this.device.AudioEndpointVolume.Mute = false;
                }
                f = masterVolumeLevelScalar - 0.0625f;
            } else {
                f = masterVolumeLevelScalar;
            }
            // Clamp to 0..1, the range of the scalar level; e.g. 0.97 + 0.0625 = 1.0325 becomes 1.
            if (f > 1f) {
                f = 1f;
            } else if (f < 0f) {
                f = 0f;
            }
            this.UpdateUI(f, mute);
            this.device.AudioEndpointVolume.MasterVolumeLevelScalar = f;
            // The default endpoint is looked up again on every call, so a default changed while
            // this instance runs is picked up on the next press or mixer change.
            MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
            this.device = enumerator.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia);
            this.devcollet = enumerator.EnumerateAudioEndPoints(EDataFlow.eRender, EDeviceState.DEVICE_STATE_ACTIVE);
            int index = 0;
            // If the default is not in the active list, getindex keeps its previous value.
            while (index < this.devcollet.Count) {
                this.device2 = this.devcollet[index];
                if (this.device2.ID == this.device.ID) {
                    this.getindex = index;
                    break;
                }
                index++;
            }
            // Every active output except the one at getindex gets the same level, so all outputs
            // move together.
            for (index = 0; index < this.devcollet.Count; index++) {
                if (index != this.getindex) {
                    this.devcollet[index].AudioEndpointVolume.MasterVolumeLevelScalar = f;
                }
            }
        }

        /// <summary>
        /// Each threshold is the midpoint between two sixteenths, so the level snaps to the nearest
        /// one: 0.30 falls in [0.28125, 0.34375) and shows volume03125. Muted levels use the b2
        /// pictures with the same thresholds.
        /// </summary>
        public void UpdateUI(float RealVolume, bool muted) {
            if (muted) {
                if (RealVolume < 0.03125f) {
                    this.BackgroundImage = Properties.Resources.volume00000b2;
                } else if (RealVolume < 0.09375f) {
                    this.BackgroundImage = Properties.Resources.volume00625b2;
                } else if (RealVolume < 0.15625f) {
                    this.BackgroundImage = Properties.Resources.volume01250b2;
                } else if (RealVolume < 0.21875f) {
                    this.BackgroundImage = Properties.Resources.volume01875b2;
                } else if (RealVolume < 0.28125f) {
                    this.BackgroundImage = Properties.Resources.volume02500b2;
                } else if (RealVolume < 0.34375f) {
                    this.BackgroundImage = Properties.Resources.volume03125b2;
                } else if (RealVolume < 0.40625f) {
                    this.BackgroundImage = Properties.Resources.volume03750b2;
                } else if (RealVolume < 0.46875f) {
                    this.BackgroundImage = Properties.Resources.volume04375b2;
                } else if (RealVolume < 0.53125f) {
                    this.BackgroundImage = Properties.Resources.volume05000b2;
                } else if (RealVolume < 0.59375f) {
                    this.BackgroundImage = Properties.Resources.volume05625b2;
                } else if (RealVolume < 0.65625f) {
                    this.BackgroundImage = Properties.Resources.volume06250b2;
                } else if (RealVolume < 0.71875f) {
                    this.BackgroundImage = Properties.Resources.volume06875b2;
                } else if (RealVolume < 0.78125f) {
                    this.BackgroundImage = Properties.Resources.volume07500b2;
                } else if (RealVolume < 0.84375f) {
                    this.BackgroundImage = Properties.Resources.volume08125b2;
                } else if (RealVolume < 0.90625f) {
                    this.BackgroundImage = Properties.Resources.volume08750b2;
                } else if (RealVolume < 0.96875f) {
                    this.BackgroundImage = Properties.Resources.volume09375b2;
                } else {
                    this.BackgroundImage = Properties.Resources.volume10000b2;
                }
            } else if (RealVolume < 0.03125f) {
                this.BackgroundImage = Properties.Resources.volume00000;
            } else if (RealVolume < 0.09375f) {
                this.BackgroundImage = Properties.Resources.volume00625;
            } else if (RealVolume < 0.15625f) {
                this.BackgroundImage = Properties.Resources.volume01250;
            } else if (RealVolume < 0.21875f) {
                this.BackgroundImage = Properties.Resources.volume01875;
            } else if (RealVolume < 0.28125f) {
                this.BackgroundImage = Properties.Resources.volume02500;
            } else if (RealVolume < 0.34375f) {
                this.BackgroundImage = Properties.Resources.volume03125;
            } else if (RealVolume < 0.40625f) {
                this.BackgroundImage = Properties.Resources.volume03750;
            } else if (RealVolume < 0.46875f) {
                this.BackgroundImage = Properties.Resources.volume04375;
            } else if (RealVolume < 0.53125f) {
                this.BackgroundImage = Properties.Resources.volume05000;
            } else if (RealVolume < 0.59375f) {
                this.BackgroundImage = Properties.Resources.volume05625;
            } else if (RealVolume < 0.65625f) {
                this.BackgroundImage = Properties.Resources.volume06250;
            } else if (RealVolume < 0.71875f) {
                this.BackgroundImage = Properties.Resources.volume06875;
            } else if (RealVolume < 0.78125f) {
                this.BackgroundImage = Properties.Resources.volume07500;
            } else if (RealVolume < 0.84375f) {
                this.BackgroundImage = Properties.Resources.volume08125;
            } else if (RealVolume < 0.90625f) {
                this.BackgroundImage = Properties.Resources.volume08750;
            } else if (RealVolume < 0.96875f) {
                this.BackgroundImage = Properties.Resources.volume09375;
            } else {
                this.BackgroundImage = Properties.Resources.volume10000;
            }
            // Restarting the countdown keeps the picture up while presses or mixer changes keep
            // arriving.
            this.showticking = 0;
            base.Opacity = 1.0;
            this.Invalidate();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both custom messages carry the step in LParam, which ReEntryUIAgain reads by sign; any
        /// other message goes to the default handling.
        /// </summary>
        protected override void DefWndProc(ref Message m) {
            switch (m.Msg) {
                case 0x430: {
                        int newVolume = m.LParam.ToInt32();
                        this.ReEntryUIAgain(newVolume);
                        return;
                    }
                case 0x431: {
                        int num2 = m.LParam.ToInt32();
                        this.ReEntryUIAgain(num2);
                        return;
                    }
                default:
                    base.DefWndProc(ref m);
                    return;
            }
        }

        private void timer1_Tick(object sender, EventArgs e) {
            this.showticking += this.timer1.Interval;
            // 0xbb8 is 3000 ms; with the default 100 ms timer interval the form closes 30 ticks
            // after the last update, which ends Application.Run and the process.
            if (this.showticking >= 0xbb8) {
                base.Close();
            }
        }

        public int ShowTicking {
            get {
                return this.showticking;
            }
            set {
                this.showticking = value;
            }
        }
    }
}
