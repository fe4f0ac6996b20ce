using System;

using System.Windows.Forms;

namespace NntpApp.forms
{
public class TestForm : Form
{
	private Label llA;
	private Label llB;
	private Button refreshButton;

	public TestForm()
	{
		InitializeComponent();
		NntpApp.util.WinUtil.InitColors(this);
	}

	public void InitializeComponent()
	{
		this.llA = new Label();
		this.llB = new Label();
		this.refreshButton = new Button();

		this.llA.Name = "llA";
		this.llA.Text = "Something Text:";

		this.llB.Name = "llB";

		this.refreshButton.Name = "refreshButton";
		this.refreshButton.Text = "OOO";
		this.refreshButton.Click += Test;

		this.Controls.Add(llA);
		this.Controls.Add(llB);
		this.Controls.Add(refreshButton);
		this.Name = "TestForm";
		this.Size = new System.Drawing.Size(776, 524);
		this.ResumeLayout (false);
		this.PerformLayout();
	}

	/// <summary>
	/// Turns on full wx tracing, then closes this window.
	/// </summary>
	private void Test(object sender, EventArgs e)
	{
#if WXWIDGETS
		wx.Object.BeginTraceAll();
#endif
		Dispose();
	}
}

}
