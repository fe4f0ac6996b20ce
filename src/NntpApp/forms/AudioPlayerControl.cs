/*
 * Provides the audio player strip. Its buttons, bars and volume icon pass user actions to the
 * AudioPlayer singleton, and UpdateAudioInfo copies the player's state back into the buttons,
 * labels and bars. LastPosition links UpdateAudioInfo with the position bar's handler so that
 * moves made by code are not sent back as seeks. The previous and next tracks are cached from the
 * last update and used by their buttons. The constructor wires everything outside the designer,
 * but InitVolume must still be called once the player exists before the volume bar reaches the
 * player.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using NntpApp.controls;
using NntpApp.nntp.audio;
using NntpApp.util;

namespace NntpApp.forms
{
    public class AudioPlayerControl : UserControl
    {
        public const int DefaultHeight = 85;

        /// <summary>
        /// Saved level on the volume bar's 0..100 scale, restored when unmuting; starting at 50
        /// means unmuting from zero before any mute gives half volume.
        /// </summary>
        private int VolumeBeforeMute = 50;
        /// <summary>
        /// Last thumb value, on the 0..1000 scale, that UpdateAudioInfo put on the position bar;
        /// the bar's ValueChanged handler compares against it.
        /// </summary>
        private int LastPosition = 0;
        /// <summary>
        /// Neighbouring tracks taken from the most recent UpdateAudioInfo; a null value disables
        /// the matching button.
        /// </summary>
        private AudioPlayerObject AudioPlayerPrevious = null;
        private AudioPlayerObject AudioPlayerNext = null;

        #region Windows Forms

        private System.ComponentModel.IContainer components = null;

        private PanelSeperatorControl panelSeperatorControl;
        private Label labelTitle;
        private PictureBox pictureBoxVolume;
        private Label labelPosition;
        private Label labelLength;
        private ImageButton buttonPlay;
        private ImageButton buttonPause;
        private ImageButton buttonStop;
        private XTrackBar trackBarPosition;
        private XTrackBar trackBarVolume;
        private ImageButton buttonNext;
        private ImageButton buttonPrevious;

        #endregion

        public AudioPlayerControl()
        {
            components = null;

            VolumeBeforeMute = 50;
            LastPosition = 0;

            // Creates the child controls, which InitColors and the extra setup below both touch,
            // so it has to run first.
            InitializeComponent();
            WinUtil.InitColors(this);

            // The extra setup uses images and the player singleton, so it is skipped when the
            // control is opened in the designer.
            if (!DesignMode)
            {
                InitializeComponent3();
            }
        }

        /// <summary>
        /// Sets images and then attaches the handlers that drive the player singleton.
        /// </summary>
        private void InitializeComponent3()
        {
            InitImages();
            InitButtons();

            this.Load += delegate(object sender, EventArgs e)
            {
            };
        }

        /// <summary>
        /// Play, pause and stop get no disabled image, while previous and next get one because they
        /// start disabled.
        /// </summary>
        private void InitImages()
        {
            SetVolumeImage();
            InitImageButton(buttonPlay, Images.ControlPlayNormal, Images.ControlPlayActive, null);
            InitImageButton(buttonPause, Images.ControlPauseNormal, Images.ControlPauseActive, null);
            InitImageButton(buttonStop, Images.ControlStopNormal, Images.ControlStopActive, null);
            InitImageButton(buttonPrevious, Images.ControlPreviousNormal, Images.ControlPreviousActive, Images.ControlPrevious);
            InitImageButton(buttonNext, Images.ControlNextNormal, Images.ControlNextActive, Images.ControlNext);
            // These stay disabled until an update reports a neighbouring track.
            buttonPrevious.IsEnabled = false;
            buttonNext.IsEnabled = false;

            this.BackgroundImage = Images.Background2;
        }

        /// <summary>
        /// Every handler acts on AudioPlayer.Instance at click time, so the singleton must exist
        /// before the first click.
        /// </summary>
        private void InitButtons()
        {
            buttonPlay.ButtonClicked += delegate(object sender, EventArgs e)
            {
                AudioPlayer.Instance.Continue();
            };

            buttonPause.ButtonClicked += delegate(object sender, EventArgs e)
            {
                AudioPlayer.Instance.Pause();
            };

            buttonStop.ButtonClicked += delegate(object sender, EventArgs e)
            {
                AudioPlayer.Instance.Stop();
            };

            // Closing the strip through its separator panel stops playback the same way the stop
            // button does.
            panelSeperatorControl.ClickClose += delegate(object sender, EventArgs e)
            {
                AudioPlayer.Instance.Stop();
            };

            trackBarPosition.ValueChanged += delegate()
            {
                // Only values that differ from the last one set by UpdateAudioInfo count as user
                // seeks; the rest come from playback updates.
                if (trackBarPosition.Value != LastPosition)
                {
                    // The bar runs from 0 to 1000, so this turns its value into a fraction of the
                    // track, e.g. 250 gives 0.25.
                    double current = trackBarPosition.Value * 0.001d;
                    // Seek receives a fraction from 0 to 1 of the track, not a time.
                    AudioPlayer.Instance.Seek(current);
                }
            };

            // Uses the neighbour cached by the last UpdateAudioInfo; before any update it is null
            // and the click does nothing.
            buttonPrevious.ButtonClicked += delegate(object sender, EventArgs e)
            {
                if (AudioPlayerPrevious != null)
                    AudioPlayer.Instance.Play(AudioPlayerPrevious);
            };

            buttonNext.ButtonClicked += delegate(object sender, EventArgs e)
            {
                if (AudioPlayerNext != null)
                    AudioPlayer.Instance.Play(AudioPlayerNext);
            };
        }

        /// <summary>
        /// Picks the speaker icon from the current player volume; the cast truncates, so 0.329
        /// gives 32 and SoundNone, 0.5 gives 50 and SoundLow, and 0.7 gives Sound.
        /// </summary>
        private void SetVolumeImage()
        {
            // With no player instance this counts as zero and shows the mute icon.
            int vol = 0;
            if (AudioPlayer.Instance != null)
                vol = (int)(AudioPlayer.Instance.Volume * 100);

            Image image;
            if (vol <= 0)
                image = Images.SoundMute;
            else if (vol < 33)
                image = Images.SoundNone;
            else if (vol < 66)
                image = Images.SoundLow;
            else
                image = Images.Sound;
            // If the chosen image is missing, the icon already shown is kept.
            if (image != null)
                pictureBoxVolume.Image = image;
        }

        /// <summary>
        /// Must be called once the player instance exists; every call adds another ValueChanged
        /// handler.
        /// </summary>
        public void InitVolume()
        {
            // The player volume is a 0..1 value and the bar runs 0..100, e.g. 0.42 shows as 42.
            trackBarVolume.Value = (int)(AudioPlayer.Instance.Volume * 100);
            SetVolumeImage();

            // Writes back on the player's 0..1 scale, e.g. a bar value of 42 sets 0.42, then
            // refreshes the icon.
            trackBarVolume.ValueChanged += delegate()
            {
                AudioPlayer.Instance.Volume = trackBarVolume.Value / 100d;
                SetVolumeImage();
            };
        }

        /// <summary>
        /// Hover and click share the active image; imageDisabled may be null.
        /// </summary>
        private void InitImageButton(ImageButton button, Image imageNormal, Image imageActive, Image imageDisabled)
        {
            button.ImageNormal = imageNormal;
            button.ImageMouseOver = imageActive;
            button.ImageClick = imageActive;
            button.ImageDisabled = imageDisabled;
            button.OffsetMouseOver = new System.Drawing.Point(0, 0);
            // The click offset nudges the image by one pixel to look pressed.
            button.OffsetClick = new System.Drawing.Point(1, 1);
        }

        /// <summary>
        /// Example: with the bar at 70, a click stores 70 and sets 0; the next click puts 70 back.
        /// </summary>
        private void pictureBoxVolume_Click(object sender, EventArgs e)
        {
            // Acts as a mute toggle: at zero it restores the saved level, otherwise it saves the
            // level and drops to zero. Setting the bar's value raises its ValueChanged, which
            // applies the volume once InitVolume has run.
            int v = trackBarVolume.Value;
            if (v == 0)
                trackBarVolume.Value = VolumeBeforeMute;
            else
            {
                VolumeBeforeMute = v;
                trackBarVolume.Value = 0;
            }
        }

        /// <summary>
        /// Expects info and info.Audio to be non-null, since both are dereferenced without checks.
        /// It refreshes state buttons, title, thumb, downloaded mark, neighbour buttons and time
        /// labels from one snapshot.
        /// </summary>
        public void UpdateAudioInfo(AudioPlayerInfo info)
        {
            // The flag that matches the player's state shows its button as active.
            this.buttonPlay.IsActive = info.IsPlaying;
            this.buttonPause.IsActive = info.IsPaused;
            this.buttonStop.IsActive = info.IsStopped;

            labelTitle.Text = info.Audio.GetTitle();

            TimeSpan labelPositionTimeSpan = TimeSpan.Zero;
            TimeSpan labelLengthTimeSpan = TimeSpan.Zero;

            {
                // Position as a fraction of length; tracks shorter than one second show 0, which
                // also avoids dividing by a zero length.
                double currentPosition = info.Length >= TimeSpan.FromSeconds(1) ? info.Position.TotalSeconds / info.Length.TotalSeconds : 0;
                // Example: 30 s of 120 s gives 0.25 and then 250; a position past the length gives
                // more than 1 and is held at 1000.
                int valuePosition = Math.Min(1000, Math.Max(0, (int)Math.Round(currentPosition * 1000)));
                int valueDiff = valuePosition - trackBarPosition.Value;
                // Moves the thumb forward on any gain, but backward only when it drops 5 or more
                // (0.5%) or sits near the start, so small backward jitter in reported position
                // does not shake the thumb. For example, with the thumb at 400, a reported 398 is
                // ignored while 394 or 3 is applied.
                if ((valueDiff > 0 || valueDiff <= -5 || valuePosition <= 5))
                {
                    // LastPosition is set before Value so that the ValueChanged handler sees the
                    // match and does not send this update back to the player as a seek.
                    LastPosition = valuePosition;
                    this.trackBarPosition.Value = valuePosition;
                }
                // The downloaded mark is scaled to 0..1000 like the thumb and never drawn behind
                // it, e.g. a ratio of 0.3 with the thumb at 450 gives 450.
                trackBarPosition.AvailableValue = Math.Max(trackBarPosition.Value, Math.Min(1000, Math.Max(0, (int)Math.Round(info.DownloadedRatio * 1000))));
            }

            // Previous and next are re-read on every update so the buttons follow whichever track
            // is current.
            AudioPlayerPrevious = info.Audio.GetPrevious();
            AudioPlayerNext = info.Audio.GetNext();
            this.buttonPrevious.IsEnabled = (AudioPlayerPrevious != null);
            this.buttonNext.IsEnabled = (AudioPlayerNext != null);

            // Elapsed time is clamped to 0..Length so that the remaining time below never goes
            // negative or past the track length.
            labelPositionTimeSpan = info.Position;
            if (labelPositionTimeSpan < TimeSpan.Zero)
                labelPositionTimeSpan = TimeSpan.Zero;
            else if (labelPositionTimeSpan > info.Length)
                labelPositionTimeSpan = info.Length;
            // Remaining time, e.g. 50 s into a 200 s track leaves 150 s, shown as 02:30.
            labelLengthTimeSpan = info.Length - labelPositionTimeSpan;
            if (labelLengthTimeSpan < TimeSpan.Zero)
                labelLengthTimeSpan = TimeSpan.Zero;

            labelPosition.Text = TimeSpanToString(labelPositionTimeSpan);
            labelLength.Text = TimeSpanToString(labelLengthTimeSpan);
        }

        private static string TimeSpanToString(TimeSpan span)
        {
            // Rounds to whole seconds, so 59.6 s shows as 01:00; minutes are not wrapped into
            // hours, e.g. 3725 s shows as 62:05.
            int secs = Math.Max(0, (int)Math.Round(span.TotalSeconds));
            // Integer division and remainder split the rounded seconds, e.g. 150 gives 2 and 30.
            int minutes = secs / 60;
            int seconds = secs % 60;

            return StringUtil.TwoDigits(minutes) + ":" + StringUtil.TwoDigits(seconds);
        }

        /// <summary>
        /// Disposes the designer container when called from Dispose, then lets the base class
        /// release the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer

        /// <summary>
        /// Designer layout. The position bar spans 0..1000 and the volume bar 0..100, the ranges
        /// the handlers' scaling assumes. Title, separator and position bar stretch with the width,
        /// while the length label and the volume icon and bar stay anchored to the right.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelTitle = new System.Windows.Forms.Label();
            this.pictureBoxVolume = new System.Windows.Forms.PictureBox();
            this.labelPosition = new System.Windows.Forms.Label();
            this.labelLength = new System.Windows.Forms.Label();
            this.trackBarVolume = new XTrackBar();
            this.trackBarPosition = new XTrackBar();
            this.buttonStop = new ImageButton();
            this.buttonPause = new ImageButton();
            this.buttonPlay = new ImageButton();
            this.panelSeperatorControl = new PanelSeperatorControl();
            this.buttonNext = new ImageButton();
            this.buttonPrevious = new ImageButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxVolume)).BeginInit();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Location = new System.Drawing.Point(19, 19);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(849, 23);
            this.labelTitle.TabIndex = 1;
            this.labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBoxVolume
            // 
            this.pictureBoxVolume.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBoxVolume.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxVolume.Location = new System.Drawing.Point(742, 52);
            this.pictureBoxVolume.Name = "pictureBoxVolume";
            this.pictureBoxVolume.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxVolume.TabIndex = 4;
            this.pictureBoxVolume.TabStop = false;
            this.pictureBoxVolume.Click += new System.EventHandler(this.pictureBoxVolume_Click);
            // 
            // labelPosition
            // 
            this.labelPosition.BackColor = System.Drawing.Color.Transparent;
            this.labelPosition.Location = new System.Drawing.Point(136, 54);
            this.labelPosition.Name = "labelPosition";
            this.labelPosition.Size = new System.Drawing.Size(42, 13);
            this.labelPosition.TabIndex = 5;
            this.labelPosition.Text = "00:00";
            this.labelPosition.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelLength
            // 
            this.labelLength.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLength.BackColor = System.Drawing.Color.Transparent;
            this.labelLength.Location = new System.Drawing.Point(679, 54);
            this.labelLength.Name = "labelLength";
            this.labelLength.Size = new System.Drawing.Size(43, 13);
            this.labelLength.TabIndex = 6;
            this.labelLength.Text = "00:00";
            // 
            // trackBarVolume
            // 
            this.trackBarVolume.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.trackBarVolume.AvailableValue = 100;
            this.trackBarVolume.BackColor = System.Drawing.Color.Transparent;
            this.trackBarVolume.Cursor = System.Windows.Forms.Cursors.Hand;
            this.trackBarVolume.Location = new System.Drawing.Point(762, 49);
            this.trackBarVolume.Maximum = 100;
            this.trackBarVolume.Minimum = 0;
            this.trackBarVolume.Name = "trackBarVolume";
            this.trackBarVolume.Size = new System.Drawing.Size(104, 24);
            this.trackBarVolume.TabIndex = 11;
            this.trackBarVolume.Value = 0;
            // 
            // trackBarPosition
            // 
            this.trackBarPosition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.trackBarPosition.AvailableValue = 0;
            this.trackBarPosition.BackColor = System.Drawing.Color.Transparent;
            this.trackBarPosition.Cursor = System.Windows.Forms.Cursors.Hand;
            this.trackBarPosition.Location = new System.Drawing.Point(180, 49);
            this.trackBarPosition.Maximum = 1000;
            this.trackBarPosition.Minimum = 0;
            this.trackBarPosition.Name = "trackBarPosition";
            this.trackBarPosition.Size = new System.Drawing.Size(497, 24);
            this.trackBarPosition.TabIndex = 10;
            this.trackBarPosition.Value = 0;
            // 
            // buttonStop
            // 
            this.buttonStop.BackColor = System.Drawing.Color.Transparent;
            this.buttonStop.IsActive = false;
            this.buttonStop.IsEnabled = true;
            this.buttonStop.Location = new System.Drawing.Point(59, 52);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(20, 20);
            this.buttonStop.TabIndex = 9;
            // 
            // buttonPause
            // 
            this.buttonPause.BackColor = System.Drawing.Color.Transparent;
            this.buttonPause.IsActive = false;
            this.buttonPause.IsEnabled = true;
            this.buttonPause.Location = new System.Drawing.Point(39, 52);
            this.buttonPause.Name = "buttonPause";
            this.buttonPause.Size = new System.Drawing.Size(20, 20);
            this.buttonPause.TabIndex = 8;
            // 
            // buttonPlay
            // 
            this.buttonPlay.BackColor = System.Drawing.Color.Transparent;
            this.buttonPlay.IsActive = false;
            this.buttonPlay.IsEnabled = true;
            this.buttonPlay.Location = new System.Drawing.Point(19, 52);
            this.buttonPlay.Name = "buttonPlay";
            this.buttonPlay.Size = new System.Drawing.Size(20, 20);
            this.buttonPlay.TabIndex = 7;
            // 
            // panelSeperatorControl
            // 
            this.panelSeperatorControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelSeperatorControl.BackColor = System.Drawing.SystemColors.Control;
            this.panelSeperatorControl.DoPaint = true;
            this.panelSeperatorControl.Location = new System.Drawing.Point(0, 0);
            this.panelSeperatorControl.Name = "panelSeperatorControl";
            this.panelSeperatorControl.Size = new System.Drawing.Size(884, 12);
            this.panelSeperatorControl.TabIndex = 0;
            // 
            // buttonNext
            // 
            this.buttonNext.BackColor = System.Drawing.Color.Transparent;
            this.buttonNext.IsActive = false;
            this.buttonNext.IsEnabled = true;
            this.buttonNext.Location = new System.Drawing.Point(108, 52);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(20, 20);
            this.buttonNext.TabIndex = 13;
            // 
            // buttonPrevious
            // 
            this.buttonPrevious.BackColor = System.Drawing.Color.Transparent;
            this.buttonPrevious.IsActive = false;
            this.buttonPrevious.IsEnabled = true;
            this.buttonPrevious.Location = new System.Drawing.Point(88, 52);
            this.buttonPrevious.Name = "buttonPrevious";
            this.buttonPrevious.Size = new System.Drawing.Size(20, 20);
            this.buttonPrevious.TabIndex = 12;
            // 
            // AudioPlayerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.labelLength);
            this.Controls.Add(this.trackBarVolume);
            this.Controls.Add(this.trackBarPosition);
            this.Controls.Add(this.buttonStop);
            this.Controls.Add(this.buttonPause);
            this.Controls.Add(this.buttonPlay);
            this.Controls.Add(this.labelPosition);
            this.Controls.Add(this.pictureBoxVolume);
            this.Controls.Add(this.panelSeperatorControl);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonPrevious);
            this.Name = "AudioPlayerControl";
            this.Size = new System.Drawing.Size(884, 94);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxVolume)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
