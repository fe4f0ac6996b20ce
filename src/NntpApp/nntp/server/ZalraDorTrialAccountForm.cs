/*
 * A dialog takes an email address and a captcha answer and submits them to create a trial account.
 * A captcha for the typed address is fetched on a background thread, with up to three RPC
 * attempts, and the result is handed back to the UI thread for display. mCaptchaLoading and
 * mCaptchaChallenge are shared between these threads and decide whether OK can be enabled. A
 * server reply of "OK" records the account in a registry value, which
 * ZalraDorTrialAccountUtilWindows.CreatedAccount can later read.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.nntp.server
{

public class ZalraDorTrialAccountForm : System.Windows.Forms.Form
{

/// <summary>
/// Built once by the static constructor and used for every caption and message this form shows.
/// </summary>
static private readonly XResource mResource;

/// <summary>
/// Required designer variable.
/// </summary>
private System.ComponentModel.Container components;

private System.Windows.Forms.TextBox tbEmail;
private System.Windows.Forms.Button btnCancel;
private System.Windows.Forms.Button btnOK;
private System.Windows.Forms.Label label2;
private System.Windows.Forms.Label label1;
private System.Windows.Forms.PictureBox pbCaptcha;
private System.Windows.Forms.Label lNote;
private System.Windows.Forms.TextBox tbCode;
private System.Windows.Forms.LinkLabel linkSendCaptcha;

/// <summary>
/// Volatile because DisplayCaptchaLater polls it on a worker thread while the UI thread sets and
/// clears it.
/// </summary>
private volatile bool mCaptchaLoading;
/// <summary>
/// Null means no usable challenge. It is cleared on every email edit and whenever a new load
/// starts, so OK stays disabled until a fresh captcha arrives.
/// </summary>
private CaptchaChallenge mCaptchaChallenge;

	public ZalraDorTrialAccountForm()
	{
		mCaptchaLoading=false;
		mCaptchaChallenge=null;
		components=null;

		InitializeComponent();

		this.Icon=ZalraDor.forms.ZalraDorForm.AppIcon;

		this.Text=mResource.Title;

		label2.Text=mResource.TranslateAppName(mResource["nntpineRO"].Replace(".exe",""),false);

		WinUtil.Translate(
			mResource,
			label1,
			btnOK,
			linkSendCaptcha,
			lNote
			);

		btnCancel.Text=mResource.Cancel;

		WinUtil.InitColors(this);
	}

	static ZalraDorTrialAccountForm()
	{
		mResource=new XResource("NntpApp.nntp.server.ZalraDorTrialAccountForm");
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
            if (components != null)
                components.Dispose();
		}
		base.Dispose( disposing );
	}

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.tbEmail = new System.Windows.Forms.TextBox();
        this.btnCancel = new System.Windows.Forms.Button();
        this.btnOK = new System.Windows.Forms.Button();
        this.label2 = new System.Windows.Forms.Label();
        this.label1 = new System.Windows.Forms.Label();
        this.pbCaptcha = new System.Windows.Forms.PictureBox();
        this.lNote = new System.Windows.Forms.Label();
        this.tbCode = new System.Windows.Forms.TextBox();
        this.linkSendCaptcha = new System.Windows.Forms.LinkLabel();
        ((System.ComponentModel.ISupportInitialize)(this.pbCaptcha)).BeginInit();
        this.SuspendLayout();
        // 
        // tbEmail
        // 
        this.tbEmail.Location = new System.Drawing.Point(16, 104);
        this.tbEmail.Name = "tbEmail";
        this.tbEmail.Size = new System.Drawing.Size(224, 20);
        this.tbEmail.TabIndex = 1;
        this.tbEmail.TextChanged += new System.EventHandler(this.tbEmail_TextChanged);
        // 
        // btnCancel
        // 
        this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.btnCancel.Location = new System.Drawing.Point(399, 297);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(79, 23);
        this.btnCancel.TabIndex = 5;
        this.btnCancel.Text = "CANCEL";
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // btnOK
        // 
        this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btnOK.Enabled = false;
        this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.btnOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.btnOK.Location = new System.Drawing.Point(314, 297);
        this.btnOK.Name = "btnOK";
        this.btnOK.Size = new System.Drawing.Size(80, 23);
        this.btnOK.TabIndex = 4;
        this.btnOK.Text = "OK";
        this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
        // 
        // label2
        // 
        this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.label2.Location = new System.Drawing.Point(16, 16);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(448, 56);
        this.label2.TabIndex = 3;
        this.label2.Text = "TRIAL ACCOUNT FOR AN ADDITIONAL 4 WEEKS";
        // 
        // label1
        // 
        this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.label1.Location = new System.Drawing.Point(16, 80);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(424, 23);
        this.label1.TabIndex = 4;
        this.label1.Text = "Please enter your email address and the text displayed in the box below:";
        this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // pbCaptcha
        // 
        this.pbCaptcha.BackColor = System.Drawing.Color.White;
        this.pbCaptcha.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.pbCaptcha.Location = new System.Drawing.Point(16, 194);
        this.pbCaptcha.Name = "pbCaptcha";
        this.pbCaptcha.Size = new System.Drawing.Size(170, 65);
        this.pbCaptcha.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
        this.pbCaptcha.TabIndex = 5;
        this.pbCaptcha.TabStop = false;
        this.pbCaptcha.Click += new System.EventHandler(this.pbCaptcha_Click);
        // 
        // lNote
        // 
        this.lNote.Enabled = false;
        this.lNote.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.lNote.Location = new System.Drawing.Point(13, 143);
        this.lNote.Name = "lNote";
        this.lNote.Size = new System.Drawing.Size(424, 23);
        this.lNote.TabIndex = 6;
        this.lNote.Text = "NOTE: Entering a different email address will create a new account.";
        this.lNote.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // tbCode
        // 
        this.tbCode.Enabled = false;
        this.tbCode.Location = new System.Drawing.Point(16, 168);
        this.tbCode.Name = "tbCode";
        this.tbCode.Size = new System.Drawing.Size(88, 20);
        this.tbCode.TabIndex = 2;
        this.tbCode.TextChanged += new System.EventHandler(this.tbCode_TextChanged);
        // 
        // linkSendCaptcha
        // 
        this.linkSendCaptcha.AutoSize = true;
        this.linkSendCaptcha.Location = new System.Drawing.Point(192, 194);
        this.linkSendCaptcha.Name = "linkSendCaptcha";
        this.linkSendCaptcha.Size = new System.Drawing.Size(99, 13);
        this.linkSendCaptcha.TabIndex = 3;
        this.linkSendCaptcha.TabStop = true;
        this.linkSendCaptcha.Text = "Request new code";
        this.linkSendCaptcha.Visible = false;
        this.linkSendCaptcha.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSendCaptcha_LinkClicked);
        // 
        // ZalraDorTrialAccountForm
        // 
        this.AcceptButton = this.btnOK;
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.CancelButton = this.btnCancel;
        this.ClientSize = new System.Drawing.Size(482, 329);
        this.Controls.Add(this.linkSendCaptcha);
        this.Controls.Add(this.tbCode);
        this.Controls.Add(this.lNote);
        this.Controls.Add(this.pbCaptcha);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.btnOK);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.tbEmail);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ZalraDorTrialAccountForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "TRIAL ACCOUNT FOR AN ADDITIONAL 4 WEEKS";
        this.Load += new System.EventHandler(this.ZalraDorTrialAccountForm_Load);
        ((System.ComponentModel.ISupportInitialize)(this.pbCaptcha)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion

	void btnCancel_Click(object sender,EventArgs e)
	{
		Close();
	}

	bool IsOK()
	{
		if (!MailUtil.IsValidAddress(tbEmail.Text.Trim())) return false;
		if (StringUtil.IsEmpty(tbCode.Text)) return false;

		if (mCaptchaLoading) return false;
		if (mCaptchaChallenge==null) return false;
		return true;
	}

	void OkUpdate()
	{
		btnOK.Enabled=IsOK();
	}

	void btnOK_Click(object sender,EventArgs e)
	{
		if (!IsOK()) return;

		btnOK.Enabled=false;

		CheckAndCreateAccount();
	}

	void tbEmail_TextChanged(object sender,EventArgs e)
	{
		// Drops the old challenge and image at once, so a captcha fetched for the previous address
		// cannot be submitted with the new one.
		mCaptchaChallenge=null;
		SetCode();

		OkUpdate();

		// This copy is compared with the box later to detect that the user kept typing.
		string email=tbEmail.Text;
		if (MailUtil.IsValidAddress(email.Trim()))
		{
			ThreadUtil.StartThread(
				"Captcha Request 1",
				delegate()
				{
					DisplayCaptchaLater(email);
				}
				);
		}
	}

	void DisplayCaptchaLater(string email)
	{
		Thread.Sleep(TimeSpan.FromSeconds(1));

		// Waits out any load in flight, since DisplayCaptcha returns at once while mCaptchaLoading
		// is set.
		while (mCaptchaLoading)
		{
			Thread.Sleep(TimeSpan.FromSeconds(0.1));
		}

		ThreadUtilWindows.RunInMainThreadWait(
			delegate()
			{
				if (email==tbEmail.Text)
				{
					DisplayCaptcha(false);
				}
			}
			);
	}

	void CheckAndCreateAccount()
	{
		Program.SetLanguage();

		string email=tbEmail.Text.Trim();
		string key=(mCaptchaChallenge==null)?null:mCaptchaChallenge.ChallengeHash;
		string code=tbCode.Text.Trim();

		try
		{
			// Stays false on every failure path, so the finally block clears the busy state. After
			// success the form is already closed and the busy state is left as is.
			bool startedApp=false;

			WinUtil.SetBusy(this,true);
			try
			{
				try
				{
					string response=ServerTrialAccountUtil.CreateTestAccount(email,key,code);

					if (response=="OK")
					{
						MessageBox.Show(
							ZalraDor.forms.ZalraDorForm.Instance,
							mResource.GetString("THANK_YOU_FOR_REQUESTING_A_TRIAL_ACCOUNT-M1")
							,mResource.GetString("THANK_YOU_FOR_REQUESTING_A_TRIAL_ACCOUNT-T1")
							,MessageBoxButtons.OK
							,MessageBoxIcon.Information
							);

						ZalraDorTrialAccountUtilWindows.SetCreatedAccount();

						Close();

						startedApp=true;
						return;
					}

					// An empty reply, or one starting with "error" in any case, is replaced by a
					// generic localized message. Any other text goes into the template in place of
					// "X".
					if (response=="")
					{
						response=mResource.GetString("Error: Empty response from server");
					}
					else if (response.ToLower().StartsWith("error"))
					{
						response=mResource.GetString("Error: Invalid response from server");
					}

					MessageBox.Show(
						ZalraDor.forms.ZalraDorForm.Instance,
						mResource.GetString("CREATING_THE_TRIAL_ACCOUNT_FAILED-M2").Replace("X",response)
						,mResource.GetString("CREATING_THE_TRIAL_ACCOUNT_FAILED-T2")
						,MessageBoxButtons.OK
						,MessageBoxIcon.Error
						);

					OkUpdate();
					return;
				}
				catch (Exception ex)
				{
					MessageBox.Show(
						ZalraDor.forms.ZalraDorForm.Instance,
						mResource.TranslateAppName(mResource.GetString("CREATING_THE_TRIAL_ACCOUNT_FAILED-M1").Replace("X",ex.Message),false)
						,mResource.GetString("CREATING_THE_TRIAL_ACCOUNT_FAILED-T1")
						,MessageBoxButtons.OK
						,MessageBoxIcon.Error
						);

					OkUpdate();
					return;
				}
			}
			finally
			{
				if (!startedApp) WinUtil.SetBusy(this,false);
			}
		}
		catch (Exception)
		{
		}
	}

	void ZalraDorTrialAccountForm_Load(object sender,EventArgs e)
	{
		using (Graphics g=CreateGraphics())
		{
			WinUtil.FixOKCancel(this,btnOK,btnCancel);

			WinUtil.FixButtons(g,btnCancel,btnOK);
		}
	}

	void DisplayCaptcha(bool moveFocus)
	{
		// Together with the flag set below, this stops a second fetch from starting while one is
		// running.
		if (mCaptchaLoading) return;

		if (!MailUtil.IsValidAddress(tbEmail.Text.Trim()))
		{
			return;
		}

		// Set before the thread starts, so IsOK fails and DisplayCaptchaLater waits until the
		// result lands.
		mCaptchaLoading=true;

		tbCode.Text="";
		tbCode.Enabled=false;
		mCaptchaChallenge=null;
		SetCode();

		pbCaptcha.Image=mProgressImage;

		string key=tbEmail.Text.Trim();

		Thread thread=new Thread(
			delegate()
			{
				DisplayCaptchaCore(moveFocus,key);
			}
			);

		thread.IsBackground=true;
		thread.Name="Captcha Request 2";
		thread.Start();
	}

	void DisplayCaptchaCore(bool moveFocus,string key)
	{
		CaptchaChallenge captcha=null;
		// Makes at most three attempts, pausing 0.2 s after each exception. If all attempts fail,
		// captcha stays null. A null returned without an exception also ends the loop.
		for (int i=0;i<3;i++)
		{
			try
			{
				using (RpcClient client=RpcClient.SearchAnonymous())
				{
					captcha=client.GetCaptcha(key);
				}
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
				Thread.Sleep(TimeSpan.FromSeconds(0.2));
				continue;
			}

			break;
		}

		// Skips the UI callback if the form has already been disposed.
		if (!IsDisposed)
		{
			ThreadUtilWindows.RunInMainThreadNoWait(
				delegate()
				{
					DisplayCaptchaCore(moveFocus,captcha);
				}
				);
		}
	}

	/// <summary>
	/// Runs on the UI thread and clears the loading flag whatever the outcome.
	/// </summary>
	void DisplayCaptchaCore(bool moveFocus,CaptchaChallenge captcha)
	{
		mCaptchaChallenge=captcha;
		mCaptchaLoading=false;

		tbCode.Text="";
		tbCode.Enabled=true;
		lNote.Enabled=true;

		// Focus moves only when the user asked for a new code and one arrived.
		if (moveFocus) if (captcha!=null)
		{
			tbCode.Focus();
		}

		SetCode();

		if (mCaptchaChallenge!=null && mCaptchaChallenge.ImageDataPNG!=null)
		{
			using (MemoryStream ms=new MemoryStream(mCaptchaChallenge.ImageDataPNG))
			{
				Image image=Image.FromStream(ms);
				pbCaptcha.Image=image;
			}
		}

		// The delete image marks a failed fetch. The link is then shown so the user can retry.
		if (mCaptchaChallenge==null)
		{
			pbCaptcha.Image=mDeleteImage;
		}

		linkSendCaptcha.Visible=true;

		OkUpdate();
	}

	/// <summary>
	/// Clears the picture box and disposes any decoded captcha image. The shared progress and
	/// delete images are only unhooked, because the properties below return them again on later
	/// use.
	/// </summary>
	void SetCode()
	{
		Image image=pbCaptcha.Image;
		if (image!=null)
		{
			pbCaptcha.Image=null;

			if (image!=mDeleteImage && image!=mProgressImage)
			{
				image.Dispose();
			}
		}
	}

	Image mDeleteImage
	{
		get
		{
			return NntpApp.Images.Delete.Image;
		}
	}

	Image mProgressImage
	{
		get
		{
			return NntpApp.Images.Progress.Image;
		}
	}

	void tbCode_TextChanged(object sender,EventArgs e)
	{
		OkUpdate();
	}

	void linkSendCaptcha_LinkClicked(object sender,LinkLabelLinkClickedEventArgs e)
	{
		DisplayCaptcha(true);
	}

	void pbCaptcha_Click(object sender,EventArgs e)
	{
		DisplayCaptcha(true);
	}
}

#region ZalraDorTrialAccountUtilWindows
public static class ZalraDorTrialAccountUtilWindows
{
	/// <summary>
	/// Appended to the application key as a subkey name, for example AppRegKey + "\5".
	/// </summary>
	const int RegKeyVersion=5;

	/// <summary>
	/// Returns true only when that subkey's default value is a non-empty string. A missing key or
	/// any exception gives false.
	/// </summary>
	public static bool CreatedAccount()
	{
		try
		{
			Microsoft.Win32.RegistryKey key=Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(VersionUtil.AppRegKey+@"\"+RegKeyVersion);
			if (key==null) return false;

			try
			{
				return StringUtil.IsNotEmpty((string)key.GetValue(null));
			}
			finally
			{
				key.Close();
			}
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Writes "true" as the default value. Failures are swallowed, so CreatedAccount may still
	/// return false afterwards.
	/// </summary>
	public static void SetCreatedAccount()
	{
		try
		{
			Microsoft.Win32.RegistryKey key=Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(VersionUtil.AppRegKey+@"\"+RegKeyVersion);
			try
			{
				key.SetValue(null,"true");
			}
			finally
			{
				key.Close();
			}
		}
		catch
		{
		}
	}
}
#endregion

}
