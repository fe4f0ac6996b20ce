using System.Drawing;
using System.Windows.Forms;
using NntpApp.forms;

namespace NntpApp.garnefen
{
    partial class ThreadContentPanel
    {
        private ArticleListPanel articleListPanel;
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.articleListPanel = new ArticleListPanel();
            this.SuspendLayout();
            // 
            // articleListPanel
            // 
            this.articleListPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.articleListPanel.ForeColor = Color.FromArgb(0, 0, 0);
            this.articleListPanel.Location = new Point(0, 0);
            this.articleListPanel.Name = "articleListPanel";
            this.articleListPanel.Padding = new Padding(0, 8, 0, 0);
            this.articleListPanel.Size = new Size(824, 422);
            this.articleListPanel.TabIndex = 0;
            this.Controls.Add(this.articleListPanel);
            // 
            // ThreadContentPanel
            // 
            this.Name = "ThreadContentPanel";
            this.Size = new Size(824, 425);
            this.ResumeLayout(false);
        }
    }
}
