using System.Drawing;

#if WXWIDGETS
using wx;
using wx.Events;
using wx.Runtime;
using wx.Runtime.Interop;
#endif

using NntpApp.tracking;
using NntpApp.controls;

using SWF = System.Windows.Forms;

namespace NntpApp.forms
{
	[DisableTracking]
	public class TextTestForm : SWF.Form
	{
		private SWF.Label label;
		private SWF.Label label2;
	    private XFrameControl border;
		public TextTestForm()
		{
            InitializeComponent();
		}
        
        /// <summary>
        /// The fixed 200-pixel-wide window forces both long label texts to wrap inside the frame.
        /// </summary>
        public void InitializeComponent()
        {
            this.label = new SWF.Label();
            {
                this.label.Text = "dkfjdkjf kfjdk fjdkfjd kjdfkjgkjgfkjgfk jdfkgj fkgjfkg jgkjgkjgkrrutiru itur iturit urtiru irut riturit uritu ritrutir utri und bis hierin.";
                this.label.Name = "label";
            }
            this.label2 = new SWF.Label();
            {
                this.label2.Text = "dkfjdkjf kfjdk fjdkfjd kjdfkjgkjgfkjgfk jdfkgj fkgjfkg jgkjgkjgkrrutiru itur iturit urtiru irut riturit uritu ritrutir utri und bis hierin.";
                this.label2.Name = "label2";
            }
            this.border = new XFrameControl();
            {
                this.border.Name = "frame";
            }
            this.Controls.Add( border );
            this.border.Controls.Add( label );
            this.border.Controls.Add( label2 );
            this.Name = "TestForm";
            this.Size = new System.Drawing.Size( 200, 524 );
            this.ResumeLayout( false );
            this.PerformLayout();
        }
	}
}
