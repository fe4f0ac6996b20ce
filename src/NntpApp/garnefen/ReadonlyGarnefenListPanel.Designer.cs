using System;
using System.Windows.Forms;

namespace NntpApp.garnefen {

  partial class ReadonlyGarnefenListPanel {

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.table = new NntpApp.controls.TableGarnefen();
      this.ctxMenu = new NntpApp.garnefen.GarnefenContextControlBase();
      this.SuspendLayout();
      //
      // table
      //
      this.table.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                  | AnchorStyles.Left)
                  | AnchorStyles.Right)));
      this.table.BackColor = System.Drawing.SystemColors.Control;
      this.table.CanChangeSelection = true;
      this.table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      this.table.HeaderHeight = 18;
      this.table.ItemHeight = 16;
      this.table.Location = new System.Drawing.Point(3, 40);
      this.table.Name = "table";
      this.table.ScrollBarAlwaysVisible = false;
      this.table.SelectionMode = SelectionMode.One;
      this.table.Size = new System.Drawing.Size(959, 518);
      this.table.TabIndex = 0;
      this.table.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.Garnefen>.SelectionChangedHandler(this.table_SelectionChanged);
      this.table.Sort += new NntpApp.controls.Table<NntpApp.nntp.Garnefen>.SortEventHandler(this.table_Sort);
      this.table.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.Garnefen>.ClickItemHandler(this.table_DoubleClickItem);
      //
      // ctxMenu
      //
      this.ctxMenu.Location = new System.Drawing.Point(441, 378);
      this.ctxMenu.Name = "ctxMenu";
      this.ctxMenu.Size = new System.Drawing.Size(159, 32);
      this.ctxMenu.TabIndex = 2;
      this.ctxMenu.Visible = false;
      //
      // GarnefenListPanel
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.ctxMenu);
      this.Controls.Add(this.table);
      this.Name = "GarnefenListPanel";
      this.Size = new System.Drawing.Size(965, 558);
      this.Load += new System.EventHandler(this.GarnefenListPanel_Load);
      this.ResumeLayout(false);
    }

    #endregion
    private controls.TableGarnefen table;
    private GarnefenContextControlBase ctxMenu;
  }
}
