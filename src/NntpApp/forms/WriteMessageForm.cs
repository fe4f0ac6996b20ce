/*
 * Shows a dialog for composing a newsgroup post, prefilled with the saved name and email, the
 * subscribed groups and an optional subject, reference and body. Each edit to name, email, subject
 * or group re-runs a check that enables OK only when all four are set. OK saves name and email to
 * the config, builds the message and posts it through an NntpClient. On failure it reports the
 * error and stays open; on success it confirms and closes. Cancel also saves name and email, and
 * closing disposes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.nntp;


namespace NntpApp.forms {
public class WriteMessageForm : System.Windows.Forms.Form
{
    private static XResource _resources;

    /// <summary>
    /// Kept from the constructor and passed to the builder in DoSubmit only when non-null.
    /// </summary>
    private string _reference = null;

	private System.Windows.Forms.Label _fromLabel;
	private System.Windows.Forms.Label _nameLabel;
	private System.Windows.Forms.TextBox _nameTextBox;
	private System.Windows.Forms.TextBox _emailTextBox;
	private System.Windows.Forms.Label _subjectLabel;
	private System.Windows.Forms.TextBox _subjectTextBox;
	private System.Windows.Forms.TextBox _messageTextBox;
	private System.Windows.Forms.ComboBox _groupComboBox;
	private System.Windows.Forms.Label _newsgroupLabel;
	private System.Windows.Forms.Button _okButton;
	private System.Windows.Forms.Button _cancelButton;
	private System.ComponentModel.Container components = null;

	public WriteMessageForm() : this( null, null, null )
	{
	}

    public WriteMessageForm( string groupName, string subject, string reference )
            : this( groupName, subject, reference, null )
    {
    }
    
	public WriteMessageForm( string groupName, string subject, string reference, string text ) 
	{
		InitializeComponent();

		string name, email;
		GetUsername( out name, out email );
		// Setting these boxes fires Common_TextChanged, so the OK state is already recomputed
		// during construction.
		_nameTextBox.Text = name;
		_emailTextBox.Text = email;

		bool found = false;
		foreach( Newsgroup newsgroup in NewsgroupList.Subscribed ) {
            _groupComboBox.Items.Add( newsgroup.Name );
		    if( groupName != null && groupName == newsgroup.Name ) {
		        found = true;
                _groupComboBox.SelectedItem = newsgroup.Name;
            }
		}

		// A requested group that is not subscribed is still appended and selected, so it can be
		// posted to. A null or empty name with no match leaves nothing selected, which keeps OK
		// disabled.
		if( !found  &&  StringUtil.IsNotEmpty(groupName) ) {
		    _groupComboBox.Items.Add( groupName );
            _groupComboBox.SelectedItem = groupName;
		}
		
		if( groupName == null && AppEvents.CurrentGroup != null ) {
            groupName = AppEvents.CurrentGroup.Name;
        }
        
        if( subject != null ) {
    		_subjectTextBox.Text = subject;
        }

        _reference = reference;
        
        if( text != null ) {
            _messageTextBox.Text = text;
        }

        // Runs after InitializeComponent, so these resource strings replace the designer captions.
        this.Text = _resources[10600];
        _fromLabel.Text = _resources[10624];
        _nameLabel.Text = _resources[10636];
        _subjectLabel.Text = _resources[10650];
        _newsgroupLabel.Text = _resources[10668];
        _cancelButton.Text = _resources[10704];
        _okButton.Text = _resources[10720];
        
        WinUtil.InitColors( this );
	}
	
	static WriteMessageForm() {
	    _resources = new XResource( "NntpApp.forms.WriteMessageForm" );
	}

    /// <summary>
    /// An empty stored email becomes a fixed placeholder, so the email box starts non-empty and
    /// passes that validation check.
    /// </summary>
    public static void GetUsername( out string username, out string email )
    {
        username = AppConfig.Instance.GetString( "WriteMessageName", "" );
        email = AppConfig.Instance.GetString( "WriteMessageEmail", "" );
        
        if( StringUtil.IsEmpty(email) ) {
		    email = "Don't@Spam.me";
        }
    }

	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if (components != null) 
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	private void InitializeComponent()
	{
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WriteMessageForm));
		this._nameTextBox = new System.Windows.Forms.TextBox();
		this._fromLabel = new System.Windows.Forms.Label();
		this._nameLabel = new System.Windows.Forms.Label();
		this._emailTextBox = new System.Windows.Forms.TextBox();
		this._subjectTextBox = new System.Windows.Forms.TextBox();
		this._subjectLabel = new System.Windows.Forms.Label();
		this._messageTextBox = new System.Windows.Forms.TextBox();
		this._groupComboBox = new System.Windows.Forms.ComboBox();
		this._newsgroupLabel = new System.Windows.Forms.Label();
		this._okButton = new System.Windows.Forms.Button();
		this._cancelButton = new System.Windows.Forms.Button();
		this.SuspendLayout();
		// 
		// _nameTextBox
		// 
		this._nameTextBox.Location = new System.Drawing.Point(84, 16);
		this._nameTextBox.Name = "_nameTextBox";
		this._nameTextBox.Size = new System.Drawing.Size(192, 20);
		this._nameTextBox.TabIndex = 0;
		this._nameTextBox.Text = "";
		this._nameTextBox.TextChanged += new System.EventHandler(this.Common_TextChanged);
		// 
		// _fromLabel
		// 
		this._fromLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this._fromLabel.Location = new System.Drawing.Point(12, 16);
		this._fromLabel.Name = "_fromLabel";
		this._fromLabel.Size = new System.Drawing.Size(64, 16);
		this._fromLabel.TabIndex = 1;
		this._fromLabel.Text = "Name:";
		this._fromLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _nameLabel
		// 
		this._nameLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this._nameLabel.Location = new System.Drawing.Point(12, 40);
		this._nameLabel.Name = "_nameLabel";
		this._nameLabel.Size = new System.Drawing.Size(72, 16);
		this._nameLabel.TabIndex = 2;
		this._nameLabel.Text = "Email:";
		this._nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _emailTextBox
		// 
		this._emailTextBox.Location = new System.Drawing.Point(84, 40);
		this._emailTextBox.Name = "_emailTextBox";
		this._emailTextBox.Size = new System.Drawing.Size(192, 20);
		this._emailTextBox.TabIndex = 3;
		this._emailTextBox.Text = "";
		this._emailTextBox.TextChanged += new System.EventHandler(this.Common_TextChanged);
		// 
		// _subjectTextBox
		// 
		this._subjectTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
		this._subjectTextBox.Location = new System.Drawing.Point(84, 88);
		this._subjectTextBox.Name = "_subjectTextBox";
		this._subjectTextBox.Size = new System.Drawing.Size(472, 20);
		this._subjectTextBox.TabIndex = 5;
		this._subjectTextBox.Text = "";
		this._subjectTextBox.TextChanged += new System.EventHandler(this.Common_TextChanged);
		// 
		// _subjectLabel
		// 
		this._subjectLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this._subjectLabel.Location = new System.Drawing.Point(12, 88);
		this._subjectLabel.Name = "_subjectLabel";
		this._subjectLabel.Size = new System.Drawing.Size(64, 16);
		this._subjectLabel.TabIndex = 6;
		this._subjectLabel.Text = "Subject:";
		this._subjectLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _messageTextBox
		// 
		this._messageTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
		this._messageTextBox.Location = new System.Drawing.Point(12, 144);
		this._messageTextBox.Multiline = true;
		this._messageTextBox.Name = "_messageTextBox";
		this._messageTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
		this._messageTextBox.Size = new System.Drawing.Size(552, 256);
		this._messageTextBox.TabIndex = 7;
		this._messageTextBox.Text = "";
		// 
		// _groupComboBox
		// 
		this._groupComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
		this._groupComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this._groupComboBox.ItemHeight = 13;
		this._groupComboBox.Location = new System.Drawing.Point(84, 112);
		this._groupComboBox.Name = "_groupComboBox";
		this._groupComboBox.Size = new System.Drawing.Size(292, 21);
		this._groupComboBox.TabIndex = 8;
		this._groupComboBox.SelectedIndexChanged += new System.EventHandler(this.Common_TextChanged);
		// 
		// _newsgroupLabel
		// 
		this._newsgroupLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this._newsgroupLabel.Location = new System.Drawing.Point(12, 112);
		this._newsgroupLabel.Name = "_newsgroupLabel";
		this._newsgroupLabel.Size = new System.Drawing.Size(72, 16);
		this._newsgroupLabel.TabIndex = 9;
		this._newsgroupLabel.Text = "Newsgroup:";
		this._newsgroupLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _okButton
		// 
		this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
		this._okButton.Enabled = false;
		this._okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this._okButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this._okButton.Location = new System.Drawing.Point(428, 412);
		this._okButton.Name = "_okButton";
		this._okButton.Size = new System.Drawing.Size(64, 23);
		this._okButton.TabIndex = 10;
		this._okButton.Text = "&OK";
		this._okButton.Click += new System.EventHandler(this._okButton_Click);
		// 
		// _cancelButton
		// 
		this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
		this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this._cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this._cancelButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this._cancelButton.Location = new System.Drawing.Point(496, 412);
		this._cancelButton.Name = "_cancelButton";
		this._cancelButton.Size = new System.Drawing.Size(72, 23);
		this._cancelButton.TabIndex = 11;
		this._cancelButton.Text = "&Cancel";
		this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
		// 
		// SendMessageForm
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.CancelButton = _cancelButton;
		this.ClientSize = new System.Drawing.Size(576, 446);
		this.Controls.Add(this._cancelButton);
		this.Controls.Add(this._okButton);
		this.Controls.Add(this._newsgroupLabel);
		this.Controls.Add(this._groupComboBox);
		this.Controls.Add(this._messageTextBox);
		this.Controls.Add(this._subjectTextBox);
		this.Controls.Add(this._emailTextBox);
		this.Controls.Add(this._nameTextBox);
		this.Controls.Add(this._subjectLabel);
		this.Controls.Add(this._nameLabel);
		this.Controls.Add(this._fromLabel);
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.MaximizeBox = false;
		this.Name = "SendMessageForm";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "Write Message";
		this.Load += new System.EventHandler(this.SendMessageForm_Load);
		this.Closed += new System.EventHandler(this.SendMessageForm_Closed);
		this.Activated += new System.EventHandler(this.WriteMessageForm_Activated);
		this.ResumeLayout(false);
	}

	/// <summary>
	/// Name and email are persisted even when nothing is posted.
	/// </summary>
	private void _cancelButton_Click(object sender, System.EventArgs e)
	{
        SaveFormValues();
    	Close();
	}

	/// <summary>
	/// Disposes as soon as the form closes, so the instance cannot be shown again.
	/// </summary>
	private void SendMessageForm_Closed(object sender, System.EventArgs e)
	{
	    Dispose();
	}

    private void Common_TextChanged(object sender, System.EventArgs e) {
        SetPage1Valid();
    }

    private void SetPage1Valid() {
        _okButton.Enabled = IsPage1Valid();
    }
    
    /// <summary>
    /// The message body is not checked, so an empty body can still be posted.
    /// </summary>
    private bool IsPage1Valid() {
        if( StringUtil.IsEmpty(_subjectTextBox.Text) ) {
            return false;
        }

        if( StringUtil.IsEmpty(_nameTextBox.Text) ) {
            return false;
        }

        if( StringUtil.IsEmpty(_emailTextBox.Text) ) {
            return false;
        }

        // The list is DropDownList, so -1 means no group chosen and typed text is impossible.
        if( _groupComboBox.SelectedIndex == -1 ) {
            return false;
        }

        return true;
    }

    private void SaveFormValues() {
        AppConfig.Instance.Set( "WriteMessageName", _nameTextBox.Text );
        AppConfig.Instance.Set( "WriteMessageEmail", _emailTextBox.Text );
    }
    
	private void _okButton_Click(object sender, System.EventArgs e) {
        SaveFormValues();
		DoSubmit();
	}
	
	private void DoSubmit() {
	    // SelectedItem is non-null here because OK stays disabled while the selected index is -1.
	    string group = _groupComboBox.SelectedItem.ToString();
	    
	    MessageBuilder builder = new MessageBuilder();
	    builder.SetFrom( _nameTextBox.Text, _emailTextBox.Text );
	    builder.SetSubject( _subjectTextBox.Text );
	    builder.SetNewsgroups( group );	   
	    
        // The body is split into lines and wrapped before it is handed to the builder.
        string[] lines = StringUtil.SplitLines( _messageTextBox.Text );
        lines = MessageBuilder.WrapLines( lines );
	    builder.SetContent( lines );
	    
	    if( _reference != null ) {        
		    builder.SetReference( _reference );
		}
		
        string[] message = builder.GetResult();

        WinUtil.SetBusy( this, true );
		try {
            NntpClient client = new NntpClient( NntpClient.Priority.UI );
            client.PostMessage( group, message );
		}
		catch( Exception e ) {
			this.Cursor = Cursors.Default;
			MessageBox.Show(this, _resources[10928] + "\r\n" + e.Message, _resources[10934] );
			return;
		}
		finally {
			WinUtil.SetBusy( this, false );
		}

		MessageBox.Show(this, _resources[10964] + Environment.NewLine + _resources[10990] + "\"" + _resources[10996] + "\"." );

        Close();
	}

	/// <summary>
	/// Focuses the first missing field in order name, subject, group, otherwise the body. The email
	/// field is not checked here.
	/// </summary>
	private void WriteMessageForm_Activated(object sender, System.EventArgs e)
	{
	    if( StringUtil.IsEmpty(_nameTextBox.Text) ) {
    	    _nameTextBox.Focus();
    	}
    	else if( StringUtil.IsEmpty(_subjectTextBox.Text) ) {
    	    _subjectTextBox.Focus();
    	}
    	else if( _groupComboBox.SelectedIndex < 0 ) {
    	    _groupComboBox.Focus();
    	}
    	else {
    	    _messageTextBox.Focus();
    	}
    	
	}

	private void SendMessageForm_Load(object sender, System.EventArgs e)
	{
		using( Graphics g = this.CreateGraphics() ) {

            WinUtil.FixOKCancel( this, _okButton, _cancelButton );

		    WinUtil.FixLayout( g, _fromLabel );
		    WinUtil.FixLayout( g, _nameLabel );
		    WinUtil.FixLayout( g, _subjectLabel );
		    WinUtil.FixLayout( g, _newsgroupLabel );
		
		    // With designer sizes the widest label ends at 84, so max becomes 94. The subject box
		    // then shrinks by 10 and moves to 94, keeping its right edge at 556.
		    int max = Math.Max( Math.Max( Math.Max(
		        _fromLabel.Right, _nameLabel.Right), _subjectLabel.Right), _newsgroupLabel.Right );
		    max += 10;

            _subjectTextBox.Width += _subjectTextBox.Left - max;
            uint left = (uint) max;
            _subjectTextBox.Left = (int) left;
            _groupComboBox.Left = (int) left;
            _emailTextBox.Left = (int) left;
            _nameTextBox.Left = (int) left;
        }
	}
}

} // namespace
