/*
 * Serves as the base page type ConfigForm shows: a UserControl whose empty virtual hooks the form
 * calls at fixed points. CfgLoad runs once on first show and CfgSelected on every show and form
 * activation. CfgSwitch runs when leaving, and throwing keeps the page open. CfgValidate, CfgSave
 * and CfgFinished run on OK in that order. Hooks report problems by throwing; a ConfigException
 * can name a control for the form to focus.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp.config;

namespace NntpApp.config {
	#region ConfigTab
	public class ConfigTab : UserControl {
		private Container components;
		/// <summary>
		/// Set through SetConfigTarget, which ConfigForm calls only for the account page.
		/// </summary>
		protected ConfigTarget target;
		/// <summary>
		/// Assigned by ConfigForm when the page is added; used to find the page's toolbar button.
		/// </summary>
		public ConfigTabID TabID;
		//-----------------------------------------------------------------------------
		public ConfigTab() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		//-----------------------------------------------------------------------------
		public void SetConfigTarget(ConfigTarget target) {
			this.target = target;
		}
		//-----------------------------------------------------------------------------
		public virtual void CfgLoad() {
		}
		//-----------------------------------------------------------------------------
		public virtual void CfgValidate() {
		}
		//-----------------------------------------------------------------------------
		public virtual void CfgSave() {
		}
		//-----------------------------------------------------------------------------
		public virtual void CfgSwitch() {
		}
		//-----------------------------------------------------------------------------
		public virtual void CfgSelected() {
		}
		//-----------------------------------------------------------------------------
		public virtual void CfgFinished() {
		}
		//---------------------------------------------------------------------------
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		//-----------------------------------------------------------------------------
		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.Name = "ConfigTab";
			this.Size = new System.Drawing.Size(600, 400);
		}
		#endregion
		//-----------------------------------------------------------------------------
	}
	#endregion
}
