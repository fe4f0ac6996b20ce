/*
 * Adapts the audio player control in two steps. BeforeCreateControl asks for minimum height and
 * removes the separator panel. It also resets the five image buttons to wx default size and adds a
 * close button that stops the shared audio player. Layout then builds a title row with the label
 * and close button, and a transport row with the buttons, time labels, position slider and volume
 * controls. Layout looks up "closeButton", so it depends on BeforeCreateControl having run first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.Customization;
using wx;
using System.Windows.Forms;

namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.AudioPlayerControl))]
    public class AudioPlayerControl : ILayout, IBeforeCreateControl
    {
        public AudioPlayerControl() { }
        public void  BeforeCreateControl(Control Control)
        {
            Control.RequiresMinHeight();
            // The separator is dropped before creation; Layout never places it.
            Control.Controls.Remove("panelSeperatorControl");
            
            Control.Controls["trackBarVolume"].RequiresMinWidth();
            
            // Setting InitialSize to wxDefaultSize lets wx size each image button from its content
            // rather than from a designed size.
            Control.Controls["imageButtonPlay"].InitialSize=Window.wxDefaultSize;
            Control.Controls["imageButtonPause"].InitialSize = Window.wxDefaultSize;
            Control.Controls["imageButtonStop"].InitialSize = Window.wxDefaultSize;
            Control.Controls["imageButtonPrevious"].InitialSize=Window.wxDefaultSize;
            Control.Controls["imageButtonNext"].InitialSize=Window.wxDefaultSize;

            //new close button
            NntpApp.controls.CloseButton b = 
                new NntpApp.controls.CloseButton();
            // Layout finds the button by this name, so the two must match.
            b.Name = "closeButton";
            b.ButtonClicked += new EventHandler(CloseButton_ButtonClicked);
            Control.Controls.Add(b);
        }


        void CloseButton_ButtonClicked(object sender, EventArgs e)
        {
            // This stops playback on the shared AudioPlayer instance; the handler does nothing
            // else.
            NntpApp.nntp.audio.AudioPlayer.Instance.Stop();
        }
        public void Layout(Control Control)
        {
            Sizer sizer = Control.WxWidgetsControl.Sizer;
            Sizer titleSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            // The title label has proportion 1, so it fills the row and pushes the close button to
            // the right edge.
            titleSizer.Add(Control.Controls["labelTitle"].WxWidgetsControl,1, SizerFlags.wxALIGN_LEFT | SizerFlags.wxLEFT | SizerFlags.wxALIGN_CENTER_VERTICAL, 10);
            titleSizer.Add(Control.Controls["closeButton"].WxWidgetsControl,0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 0);
            sizer.Add(titleSizer, 0, SizerFlags.wxEXPAND|SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

            Sizer panelSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            panelSizer.Add(Control.Controls["imageButtonPlay"].WxWidgetsControl);
            panelSizer.Add(Control.Controls["imageButtonPause"].WxWidgetsControl);
            // The 10-pixel right gaps after Stop and Next split the buttons into two groups: play,
            // pause and stop, then previous and next.
            panelSizer.Add(Control.Controls["imageButtonStop"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
            panelSizer.Add(Control.Controls["imageButtonPrevious"].WxWidgetsControl);
            panelSizer.Add(Control.Controls["imageButtonNext"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);

            panelSizer.Add(Control.Controls["labelTimeLeft"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 5);
            // The position slider is the only stretchable item in the row, so it takes the width
            // left between the two time labels.
            panelSizer.Add(Control.Controls["trackBarPosition"].WxWidgetsControl, 1, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxEXPAND | SizerFlags.wxRIGHT, 5);
            panelSizer.Add(Control.Controls["labelTimeRight"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 10);

            panelSizer.Add(Control.Controls["pictureBoxVolume"].WxWidgetsControl, 0,
                SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 2);
            panelSizer.Add(Control.Controls["trackBarVolume"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);

            sizer.Add(panelSizer, 0, SizerFlags.wxEXPAND | SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP | SizerFlags.wxBOTTOM, 10);
        }
    }
}
