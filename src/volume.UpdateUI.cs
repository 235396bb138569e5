/*
 * Maps a level and a mute flag to one of seventeen pictures and makes the window show it at full
 * strength. The level, expected on a 0-to-1 scale, is snapped to the nearest sixteenth, and the
 * mute flag picks between two parallel picture sets. After the picture is set, the countdown field
 * the window shares with its self-closing logic is reset, opacity is restored and a repaint is
 * requested, so every call starts a fresh display period.
 */
namespace volume {
    /// <summary>
    /// Borderless, topmost level picture that closes itself shortly after its last update. Its
    /// window title is how later launches and the mixer callback find the running instance.
    /// </summary>
    public partial class volume {
        /// <summary>
        /// Each threshold is the midpoint between two sixteenths, so the level snaps to the nearest
        /// one: 0.30 falls in [0.28125, 0.34375) and shows volume03125. Muted levels use the b2
        /// pictures with the same thresholds.
        /// </summary>
        public void UpdateUI(float RealVolume, bool muted) {
            // The mute flag is tested before the level, so a muted output gets a b2 picture at
            // every level, zero included; the inner ladder repeats the unmuted thresholds exactly,
            // so moving one step means editing both ladders.
            if (muted) {
                // Anything below the first threshold, negative levels included, shows the empty
                // picture; for example, 0.03 muted gives volume00000b2.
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
                    // The final else takes every level of 0.96875 and above, so levels over 1 also
                    // show the full picture, and so does NaN, which fails every less-than test.
                    this.BackgroundImage = Properties.Resources.volume10000b2;
                }
            } else if (RealVolume < 0.03125f) {
                this.BackgroundImage = Properties.Resources.volume00000;
            } else if (RealVolume < 0.09375f) {
                // Comparisons are strict, so a level exactly on a threshold goes up a step:
                // 0.03125 shows volume00625, not volume00000.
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
                // Example: 0.5 lies in [0.46875, 0.53125) and shows volume05000, the picture the
                // no-change launch in the tests expects at the screen's centre.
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
            // Opacity is set to 1.0 on every call, whatever value the form held before, so each
            // update is shown fully opaque.
            this.Opacity = 1.0;
            // Invalidate asks WinForms to repaint the whole form on its next paint pass, so the
            // new BackgroundImage and opacity are drawn without waiting for some other cause to
            // redraw.
            this.Invalidate();
        }
    }
}
