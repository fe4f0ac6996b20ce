/*
 * A dialog that asks once whether to switch on the FilterErotic setting, plus a static DoShow that
 * decides whether to show it and stores the answer. The form only records which button was
 * pressed. Pressing Escape or closing the window any other way leaves the result as Canceled.
 * DoShow reads that value after ShowDialog returns. For either button, it saves the config with
 * the info-seen flag set, so the dialog is not shown again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using NntpApp;
using NntpApp.nntp;
using NntpApp.util;

namespace ZalraDor.forms {
  public class FSKInfoForm : Form {
    static readonly XResource resource = new XResource("FSKForm");

    public enum FSKResultEnum { ButtonFilter, ButtonNoFilter, Canceled};
    /// <summary>
    /// Stays Canceled when the window is closed without pressing a button, for example from the
    /// title bar.
    /// </summary>
    private FSKResultEnum result = FSKResultEnum.Canceled;

    public FSKInfoForm() {
      InitializeComponent();

      // The three resource texts are joined with a blank line between each pair. handleLoad later
      // sizes the form to fit the result.
      this.descriptionLabel.Text = resource["description0"]
        + Environment.NewLine + Environment.NewLine
        + resource["description1"]
        + Environment.NewLine + Environment.NewLine
        + resource["description2"];
        
      this.filterButton.Text = resource["filterButton.Text"];
      this.dontFilterButton.Text = resource["dontFilterButton.Text"];
      
      this.Icon = WinUtil.MainWindow.GetIcon();
      this.Text = resource.Title;
      this.warningImage.Image = (Image)Images.Warning_32x32;
                  
      WinUtil.InitColors(this);
    }

    private void handleLoad(object sender, EventArgs e) {
      using (Graphics graphics = CreateGraphics()) {
        WinUtil.FixButtons(graphics, 
          new Control[] { this.filterButton, this.dontFilterButton});
      }
      // The label is capped at its designer size and then auto-sized, so it shrinks to the height
      // of its text and the form is cut to fit. For example, a label bottom of 112 with 23-pixel
      // buttons gives a height of 112 + 23 + 60 = 195.
      this.descriptionLabel.MaximumSize = 
        new Size(descriptionLabel.Width, descriptionLabel.Height);
      this.descriptionLabel.AutoSize = true;
      this.Height = this.descriptionLabel.Bottom
        + this.filterButton.Height + 60;
    }

    private void handleFilterButton(object sender, EventArgs e) {
      result = FSKResultEnum.ButtonFilter;
      this.Close();
    }

    private void handleDontFilterButton(object sender, EventArgs e) {
      result = FSKResultEnum.ButtonNoFilter;
      this.Close();
    }
    
    /// <summary>
    /// Escape is handled here so that it counts as Canceled rather than choosing a button.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData) {
      if (keyData == Keys.Escape) {
        this.result = FSKResultEnum.Canceled;
        this.Close();
        return true;
      } 
      return base.ProcessDialogKey(keyData);
    }

    /// <summary>
    /// Returns true only when the filter stays off and the info has been seen, either now or
    /// earlier. Returns false when the filter is already on or gets turned on. Also returns false
    /// when the dialog was cancelled; in that case nothing is saved, and the dialog will show again
    /// next time.
    /// </summary>
    public static bool DoShow() {
      if (AppConfig.Instance.GetFilterErotic()) {
        return false; // was already true, so nothing more to be changed
      }

      if (AppConfig.Instance.IsFilterInfoSeen()) {
        return true;
      }
      
      FSKResultEnum result;
      using (FSKInfoForm dialog = new FSKInfoForm()) {
        dialog.ShowDialog(WinUtil.MainWindow.GetControl());
        result = dialog.result;
      }

      if (result == FSKResultEnum.Canceled) {
        return false;
      }

      if (result == FSKResultEnum.ButtonFilter) {
        AppConfig.Instance.SetFilterErotic(true);
        AppConfig.Instance.SetFilterInfoSeen(true);
        AppConfig.Instance.Save();
        return false;
      }
       
      AppConfig.Instance.SetFilterInfoSeen(true);
      AppConfig.Instance.Save();
      return true;
    }
    #region Windows Form Designer generated code

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.Label descriptionLabel;
    private System.Windows.Forms.Button filterButton;
    private System.Windows.Forms.Button dontFilterButton;
    private System.Windows.Forms.PictureBox warningImage;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      if( disposing ) {
        if (components != null) 
          components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.descriptionLabel = new System.Windows.Forms.Label();
      this.filterButton = new System.Windows.Forms.Button();
      this.dontFilterButton = new System.Windows.Forms.Button();
      this.warningImage = new System.Windows.Forms.PictureBox();
      ((System.ComponentModel.ISupportInitialize)(this.warningImage)).BeginInit();
      this.SuspendLayout();
      // 
      // descriptionLabel
      // 
      this.descriptionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.descriptionLabel.Location = new System.Drawing.Point(55, 12);
      this.descriptionLabel.Name = "descriptionLabel";
      this.descriptionLabel.Size = new System.Drawing.Size(358, 229);
      this.descriptionLabel.TabIndex = 0;
      this.descriptionLabel.Text = "Description";
      // 
      // filterButton
      // 
      this.filterButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.filterButton.Location = new System.Drawing.Point(257, 257);
      this.filterButton.Name = "filterButton";
      this.filterButton.Size = new System.Drawing.Size(75, 23);
      this.filterButton.TabIndex = 1;
      this.filterButton.Text = "button1";
      this.filterButton.UseVisualStyleBackColor = true;
      this.filterButton.Click += new System.EventHandler(this.handleFilterButton);
      // 
      // dontFilterButton
      // 
      this.dontFilterButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.dontFilterButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.dontFilterButton.Location = new System.Drawing.Point(338, 257);
      this.dontFilterButton.Name = "dontFilterButton";
      this.dontFilterButton.Size = new System.Drawing.Size(75, 23);
      this.dontFilterButton.TabIndex = 2;
      this.dontFilterButton.Text = "button1";
      this.dontFilterButton.UseVisualStyleBackColor = true;
      this.dontFilterButton.Click += new System.EventHandler(this.handleDontFilterButton);
      // 
      // warningImage
      // 
      this.warningImage.Location = new System.Drawing.Point(12, 12);
      this.warningImage.Name = "warningImage";
      this.warningImage.Size = new System.Drawing.Size(32, 32);
      this.warningImage.TabIndex = 3;
      this.warningImage.TabStop = false;
      // 
      // FSKInfoForm
      // 
      this.AcceptButton = this.filterButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(425, 292);
      this.Controls.Add(this.warningImage);
      this.Controls.Add(this.dontFilterButton);
      this.Controls.Add(this.filterButton);
      this.Controls.Add(this.descriptionLabel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FSKInfoForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "FSKInfoForm";
      this.Load += new System.EventHandler(this.handleLoad);
      ((System.ComponentModel.ISupportInitialize)(this.warningImage)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
