using System.Windows.Forms;
using System.Drawing;

namespace NntpApp.forms
{
    /// <summary>
    /// Extend Form layout manager for simple GUI controls only.
    /// Usage example:
    ///   Sizer = new BoxSizer(BoxSizer.BoxSizerOrientation.Vertical);
    ///   Sizer.Add(label1, 0, AFSizerFlags.AlignCenter, 0);
    ///   Sizer.AddSpacer(30);
    ///   Sizer.Add(text, 0, AFSizerFlags.AlignCenter, 0);
    ///   Sizer.AddSpacer(30);
    ///   Sizer.Add(button, 0, AFSizerFlags.AlignCenter, 0);
    /// where label1, text, button are Forms controls
    /// </summary>
    public class AutoForm : Form
    {
        /// <summary>
        /// Public access to root Sizer member for AutoForm. Derived classes should create
        /// their root Sizer by instantiating a boxSizer now rather than having a private pointer
        /// to a Sizer member
        /// </summary>
        public AFSizer Sizer { get; set; }

        public AutoForm() : base()
        {
            // Layout runs on each layout event, including resizes.
            Layout += new LayoutEventHandler(AutoForm_Layout);
        }

        private void AutoForm_Layout(object sender, LayoutEventArgs args)
        {
            if (Sizer != null)
            {
                Sizer.Position = Point.Empty;
                // The root sizer fills the client area starting at its origin.
                Sizer.Size = ClientSize;
                Sizer.Layout();
            }
        }
    }
}
