/*
 * Shows a borderless, always-on-top volume overlay for the default playback device and keeps the
 * other active playback devices at the same level. The constructor binds to the default render
 * endpoint and subscribes to its volume notifications. Each notification posts a private message
 * back to this form's own window, and DefWndProc turns that message, or a hotkey-repeat message,
 * into a call to ReEntryUIAgain. That method steps the level by a sixteenth, clamps it, redraws,
 * writes it to the endpoints and forwards the percentage to a window titled QuickSetting Bar. The
 * timer closes the form once three seconds pass without a redraw.
 */
using System;
using System.Windows.Forms;
using CoreAudioApi;
using System.Runtime.InteropServices; 
using System.Threading;
using Microsoft.Win32;
using System.Drawing.Text;


namespace volume
{
    public partial class volume : Form
    {
        #region Members

        /// <summary>
        /// The default playback endpoint, which carries the volume notification handler;
        /// ReEntryUIAgain replaces it with a freshly fetched default and moves the handler with it.
        /// </summary>
        public MMDevice device;
        /// <summary>
        /// Scratch reference used only while searching devcollet for the default's ID.
        /// </summary>
        public MMDevice device2;
        MMDeviceCollection devcollet;
        /// <summary>
        /// Position of the default endpoint within devcollet. It stays 0 if the constructor's
        /// search finds no match, and ReEntryUIAgain skips this index when copying the level.
        /// </summary>
        int defaultIndex;


        #region UI Functions
        #region Function Extern Declaration

        //Find Window
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        private static extern int PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);


        #endregion

        #region Message declaration

        /// <summary>
        /// 0x0400 is WM_USER, so these are private messages: 0x0421, with the mixer and
        /// hotkey-repeat messages at 0x0430 and 0x0431.
        /// </summary>
        private const int WM_SHOW_VOLUME = 0x0400 + 33;
        private const int WM_VOLUME_BY_MIXER = WM_SHOW_VOLUME + 15;
        private const int WM_VOLUME_BY_HOTKEY_REPEAT = WM_SHOW_VOLUME + 16;
        /// <summary>
        /// Posted to the QuickSetting Bar window with VOLUME as wParam.
        /// </summary>
        private const int WM_QSMENU = 0x0500;
        private const int VOLUME = 7;

        #endregion

        /// <summary>
        /// Milliseconds without a redraw before the overlay closes. timer1_Tick counts showticking
        /// up toward this, and UpdateUI resets it to 0.
        /// </summary>
        private const int ShowTicks = 3000;//Timer for , audio ticks
        private int showticking;
        #endregion
        #endregion



        #region Form

        public volume()
        {
           
            InitializeComponent();
           

            //Hook up with default Audio Device
            MMDeviceEnumerator devEnum = new MMDeviceEnumerator();
            // Render-direction endpoint for the multimedia role; only this device raises the
            // notifications that drive the overlay.
            device = devEnum.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia);
            device.AudioEndpointVolume.OnVolumeNotification += new AudioEndpointVolumeNotificationDelegate(AudioEndpointVolume_OnVolumeNotification);
            devcollet = devEnum.EnumerateAudioEndPoints(EDataFlow.eRender, EDeviceState.DEVICE_STATE_ACTIVE);

            // Endpoints are matched by device ID rather than by object reference.
            for (int i = 0; i < devcollet.Count; i++)
            {
                device2 = devcollet[i];
                if (device2.ID == device.ID)
                {
                    defaultIndex = i;
                    break;
                }
            }

            
        }  
        #endregion

        #region Audio Event Call Back

        /// <summary>
        /// Touches no form state itself. It only posts a message, which the form's message loop
        /// later hands to DefWndProc, so the device and UI work run on the form's thread.
        /// </summary>
        void AudioEndpointVolume_OnVolumeNotification(AudioVolumeNotificationData data)
        {
           
            // Finds this form's own window by the title set in the designer; if Text changes, the
            // handle is zero and nothing is posted.
            IntPtr hWndOfVolume = FindWindow(null, "_hVolume_UI_for_Tag_");
            if (hWndOfVolume.ToInt32() != 0)
            {
                // lParam 0 is a step of 0, so ReEntryUIAgain only rereads the level, redraws and
                // propagates it, changing neither volume nor mute.
                PostMessage(hWndOfVolume, WM_VOLUME_BY_MIXER, 0, 0);
            }
        }


        #endregion
        #region Property

         /// <summary>
         /// Elapsed display time in milliseconds; UpdateUI sets it to 0 through this property.
         /// </summary>
         public int ShowTicking
        {
            get { return showticking; }
            set { showticking = value; }
        }
        

        #endregion
        #region Function

        

       /// <summary>
       /// The sign of step chooses the action: positive raises the level by 1/16 (0.0625), negative
       /// lowers it by 1/16, and zero keeps it. Any nonzero step clears mute first. The result is
       /// clamped to 0..1, so 0.97 + 0.0625 = 1.0325 becomes 1.0, and 0.03 - 0.0625 becomes 0.0.
       /// </summary>
       private void ReEntryUIAgain(int step)
        {
            // The level is a 0..1 scalar, so each step is an even share of the range.
            float Vol = device.AudioEndpointVolume.MasterVolumeLevelScalar;
            bool mute = device.AudioEndpointVolume.Mute;
            


            float Newvol;

            if (step > 0)
            {
                    if (mute == true)
                    {
                        // Assigning both the device and the local keeps the redraw consistent with
                        // the cleared mute.
                        mute = device.AudioEndpointVolume.Mute = false;
                    }

                    Newvol = Vol + 0.0625f;
            }
            else if (step < 0)
            {
                    if (mute == true)
                    {
                        mute = device.AudioEndpointVolume.Mute = false;
                    }

                    Newvol = Vol - 0.0625f;
            }
            else
            {
                    Newvol = Vol;
            }

            if (Newvol > 1.0)
            {
                Newvol = 1.0f;
            }

             if (Newvol < 0.0)
            {
                Newvol = 0.0f;
            }

             UpdateUI(Newvol, mute);
             device.AudioEndpointVolume.MasterVolumeLevelScalar = Newvol;

                    // The default endpoint and the active list are fetched again, so a default
                    // that changed since startup is picked up; the notification handler moves
                    // to the new endpoint object.
                    MMDeviceEnumerator devEnum = new MMDeviceEnumerator();
                     // The handler is detached from the old endpoint before the field is replaced,
                     // so that endpoint stops posting messages to this form.
                     device.AudioEndpointVolume.OnVolumeNotification -= new AudioEndpointVolumeNotificationDelegate(AudioEndpointVolume_OnVolumeNotification);
                     device = devEnum.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia);
                     device.AudioEndpointVolume.OnVolumeNotification += new AudioEndpointVolumeNotificationDelegate(AudioEndpointVolume_OnVolumeNotification);
                    devcollet = devEnum.EnumerateAudioEndPoints(EDataFlow.eRender, EDeviceState.DEVICE_STATE_ACTIVE);
                    // Finds the default's position so it is skipped below. If the default is not
                    // in the list, defaultIndex keeps its earlier value.
                    for (int i = 0; i < devcollet.Count; i++)
                    {
                        device2 = devcollet[i];
                        if (device2.ID == device.ID)
                        {
                            defaultIndex = i;
                            break;
                        }
                    }
                   
                    // Copies the level to every other active endpoint so all outputs stay matched.
                    // The default's own index is skipped.
                    for (int j = 0; j < devcollet.Count; j++)
                    {
                        if (j != defaultIndex)
                        {
                            devcollet[j].AudioEndpointVolume.MasterVolumeLevelScalar = Newvol;
                        }
                    }



            // Forwards the clamped level, not the requested one.
            SendVolvalue(Newvol);

        }

       /// <summary>
       /// Picks one of 17 images, one for each 1/16 step. Each threshold lies halfway between two
       /// steps, so a level shows its nearest step. For example, 0.5 is under 0.53125 and shows
       /// volume05000, while 0.97 is above 0.96875 and shows volume10000.
       /// </summary>
       public void UpdateUI(float RealVolume)
       {
           if (RealVolume < 0.03125f)
               this.BackgroundImage = global::volume.Properties.Resources.volume00000;
           else
               if (RealVolume < 0.09375f)
                   this.BackgroundImage = global::volume.Properties.Resources.volume00625;
               else
                   if (RealVolume < 0.15625f)
                       this.BackgroundImage = global::volume.Properties.Resources.volume01250;
                   else
                       if (RealVolume < 0.21875f)
                           this.BackgroundImage = global::volume.Properties.Resources.volume01875;
                       else
                           if (RealVolume < 0.28125f)
                               this.BackgroundImage = global::volume.Properties.Resources.volume02500;
                           else
                               if (RealVolume < 0.34375f)
                                   this.BackgroundImage = global::volume.Properties.Resources.volume03125;
                               else
                                   if (RealVolume < 0.40625f)
                                       this.BackgroundImage = global::volume.Properties.Resources.volume03750;
                                   else
                                       if (RealVolume < 0.46875f)
                                           this.BackgroundImage = global::volume.Properties.Resources.volume04375;
                                       else
                                           if (RealVolume < 0.53125f)
                                               this.BackgroundImage = global::volume.Properties.Resources.volume05000;
                                           else
                                               if (RealVolume < 0.59375f)
                                                   this.BackgroundImage = global::volume.Properties.Resources.volume05625;
                                               else
                                                   if (RealVolume < 0.65625f)
                                                       this.BackgroundImage = global::volume.Properties.Resources.volume06250;
                                                   else
                                                       if (RealVolume < 0.71875f)
                                                           this.BackgroundImage = global::volume.Properties.Resources.volume06875;
                                                       else
                                                           if (RealVolume < 0.78125f)
                                                               this.BackgroundImage = global::volume.Properties.Resources.volume07500;
                                                           else
                                                               if (RealVolume < 0.84375f)
                                                                   this.BackgroundImage = global::volume.Properties.Resources.volume08125;
                                                               else
                                                                   if (RealVolume < 0.90625f)
                                                                       this.BackgroundImage = global::volume.Properties.Resources.volume08750;
                                                                   else
                                                                       if (RealVolume < 0.96875f)
                                                                           this.BackgroundImage = global::volume.Properties.Resources.volume09375;
                                                                       else
                                                                           this.BackgroundImage = global::volume.Properties.Resources.volume10000;

           ShowTicking = 0;//When UI changed , timer restart
           this.Opacity = 1.0;
           this.Invalidate();//Force Refresh Main Form
       }
        /// <summary>
        /// Does nothing when no window titled QuickSetting Bar exists.
        /// </summary>
        public void SendVolvalue(float Volvalue)
        {
           
              IntPtr hWndOfQSMenu = FindWindow(null, "QuickSetting Bar");
              if (hWndOfQSMenu.ToInt32() != 0)
              {
                  // Multiplying by 100.5 instead of 100 lifts float results that land just under a
                  // whole number before the cast truncates. For example, 0.5 gives 50.25 and then
                  // 50, 1.0 gives 100.5 and then 100, and 0.0625 gives 6.28 and then 6.
                  int percent = (int)(Volvalue * 100.5);
                  // lParam carries the percentage.
                  PostMessage(hWndOfQSMenu, WM_QSMENU, VOLUME, percent);
              } 
        }
       #endregion



       #region Message Callback

       /// <summary>
       /// Form.WndProc passes messages it does not handle on to DefWndProc, so the custom messages
       /// are caught here, and every other message still reaches the default procedure.
       /// </summary>
       protected override void DefWndProc(ref Message m)
       {
        
           switch (m.Msg)
           {
               case WM_VOLUME_BY_MIXER:
                   this.ReEntryUIAgain( m.LParam.ToInt32());
                   break;

               case WM_VOLUME_BY_HOTKEY_REPEAT:
                   // The sender's lParam is the step: its sign decides between raising and
                   // lowering, and its size is ignored.
                   this.ReEntryUIAgain(m.LParam.ToInt32());
                   break;
               default:
                   base.DefWndProc(ref m);
                   break;
           }
       }

        #endregion

       private void volume_Load(object sender, EventArgs e)
       {
           // Repeats the designer's magenta key, so pixels in the background colour are
           // see-through and only the image shows.
           TransparencyKey = this.BackColor;
           StartPosition = FormStartPosition.CenterScreen;
       }

       private void timer1_Tick(object sender, EventArgs e)
       {
           // timer1 is enabled from the start with no Interval set, so it uses the Windows Forms
           // default of 100 ms: 30 ticks without a redraw reach 3000 and close the form.
           showticking = showticking + timer1.Interval;

           if (showticking >= ShowTicks)
           {
               Close();
           }
       }

        
    }
}
