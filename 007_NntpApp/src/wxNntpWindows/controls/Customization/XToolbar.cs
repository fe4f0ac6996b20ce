/*
 * Arranges the child controls of a custom toolbar in its wx sizer, centred, with 5-pixel gaps,
 * adding each child only once.
 */
using System;
using System.Windows.Forms.Customization;
using System.Windows.Forms;

namespace wxNntpWindows.controls.Customization
{
    public class XToolbar : ILayout
    {
        public XToolbar()
        {
        }

        /// <summary>
        /// Non-custom toolbars are left alone. Children already in ControlsAreLayouted or without a
        /// wx control are skipped, so repeated calls add only new items.
        /// </summary>
        public void Layout(Control Control)
        {
            var XToolbar = (NntpApp.controls.XToolbar)Control;
            if (XToolbar.ToolBarType != NntpApp.controls.ToolBarType.Custom)
                return;
            var Flags = (wx.SizerFlags)0;
            switch (XToolbar.ItemAlignment)
            {
                // TopCenter centres only horizontally; every other alignment centres both ways.
                case System.Drawing.ContentAlignment.TopCenter: Flags |= wx.SizerFlags.CenterHorizontal; break;
                default: Flags |= wx.SizerFlags.Center; break;
            }

            var Sizer = Control.WxWidgetsControl.Sizer;
            for(var i = 0; i < Control.Controls.Count; i++ )
            {
                var Item = Control.Controls[i];
                if( Item.WxWidgetsControl == null || XToolbar.ControlsAreLayouted.Contains( Item ) )
                    continue;
                if( i == 0 )
                    Sizer.Add( Item.WxWidgetsControl, 0, Flags );
                else
                {
                    // The 5-pixel spacer goes before every item except index 0.
                    Sizer.AddSpacer( 5 );
                    Sizer.Add( Item.WxWidgetsControl, 0, Flags, 0 );
                }
                XToolbar.ControlsAreLayouted.Add( Item );
            }

            Control.WxWidgetsControl.Layout();
        }
    }
}
