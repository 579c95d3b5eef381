using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pritebex.FolderSyncApp
{
	partial class FrmFileSync
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TableLayoutPanel tableLayoutMain;
		private System.Windows.Forms.TableLayoutPanel tableLayoutBottom1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutBottom2;
		private Panel panelCmds;
		private Button btnApply;
		private Button btnSyncnow;
		private Button btnPreview;
		private Button btnCancel;
		private UserControlSynResult userControlSynResult1;
		private UserControlSyncOptions userControlSyncOptions1;
		private UserControlSyncDirection userControlSyncDirection1;
		private UserControlSyncHeader userControlSyncHeader1;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmFileSync));
			this.tableLayoutMain = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutBottom1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutBottom2 = new System.Windows.Forms.TableLayoutPanel();
			this.panelCmds = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnSyncnow = new System.Windows.Forms.Button();
			this.btnPreview = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.userControlSynResult1 = new Pritebex.FolderSyncApp.UserControlSynResult();
			this.userControlSyncOptions1 = new Pritebex.FolderSyncApp.UserControlSyncOptions();
			this.userControlSyncDirection1 = new Pritebex.FolderSyncApp.UserControlSyncDirection();
			this.userControlSyncHeader1 = new Pritebex.FolderSyncApp.UserControlSyncHeader();
			this.tableLayoutMain.SuspendLayout();
			this.tableLayoutBottom1.SuspendLayout();
			this.tableLayoutBottom2.SuspendLayout();
			this.panelCmds.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutMain
			// 
			this.tableLayoutMain.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.tableLayoutMain, "tableLayoutMain");
			this.tableLayoutMain.Controls.Add(this.panel1, 0, 0);
			this.tableLayoutMain.Controls.Add(this.tableLayoutBottom1, 0, 1);
			this.tableLayoutMain.Name = "tableLayoutMain";
			// 
			// tableLayoutBottom1
			// 
			this.tableLayoutBottom1.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.tableLayoutBottom1, "tableLayoutBottom1");
			this.tableLayoutBottom1.Controls.Add(this.tableLayoutBottom2, 1, 0);
			this.tableLayoutBottom1.Name = "tableLayoutBottom1";
			// 
			// tableLayoutBottom2
			// 
			resources.ApplyResources(this.tableLayoutBottom2, "tableLayoutBottom2");
			this.tableLayoutBottom2.Controls.Add(this.panelCmds, 1, 0);
			this.tableLayoutBottom2.Name = "tableLayoutBottom2";
			// 
			// panelCmds
			// 
			this.panelCmds.Controls.Add(this.btnCancel);
			this.panelCmds.Controls.Add(this.btnSyncnow);
			this.panelCmds.Controls.Add(this.btnPreview);
			this.panelCmds.Controls.Add(this.btnApply);
			resources.ApplyResources(this.panelCmds, "panelCmds");
			this.panelCmds.Name = "panelCmds";
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnSyncnow
			// 
			resources.ApplyResources(this.btnSyncnow, "btnSyncnow");
			this.btnSyncnow.Name = "btnSyncnow";
			this.btnSyncnow.UseVisualStyleBackColor = true;
			this.btnSyncnow.Click += new System.EventHandler(this.btnSyncnow_Click);
			// 
			// btnPreview
			// 
			resources.ApplyResources(this.btnPreview, "btnPreview");
			this.btnPreview.Name = "btnPreview";
			this.btnPreview.UseVisualStyleBackColor = true;
			this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
			// 
			// btnApply
			// 
			resources.ApplyResources(this.btnApply, "btnApply");
			this.btnApply.Name = "btnApply";
			this.btnApply.UseVisualStyleBackColor = true;
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.userControlSynResult1);
			this.panel1.Controls.Add(this.userControlSyncOptions1);
			this.panel1.Controls.Add(this.userControlSyncDirection1);
			this.panel1.Controls.Add(this.userControlSyncHeader1);
			this.panel1.Name = "panel1";
			// 
			// userControlSynResult1
			// 
			this.userControlSynResult1.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.userControlSynResult1, "userControlSynResult1");
			this.userControlSynResult1.Name = "userControlSynResult1";
			// 
			// userControlSyncOptions1
			// 
			this.userControlSyncOptions1.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.userControlSyncOptions1, "userControlSyncOptions1");
			this.userControlSyncOptions1.Name = "userControlSyncOptions1";
			// 
			// userControlSyncDirection1
			// 
			resources.ApplyResources(this.userControlSyncDirection1, "userControlSyncDirection1");
			this.userControlSyncDirection1.Name = "userControlSyncDirection1";
			// 
			// userControlSyncHeader1
			// 
			this.userControlSyncHeader1.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.userControlSyncHeader1, "userControlSyncHeader1");
			this.userControlSyncHeader1.Name = "userControlSyncHeader1";
			// 
			// FrmFileSync
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutMain);
			this.MaximizeBox = false;
			this.Name = "FrmFileSync";
			this.Load += new System.EventHandler(this.FrmFileSync_Load);
			this.tableLayoutMain.ResumeLayout(false);
			this.tableLayoutMain.PerformLayout();
			this.tableLayoutBottom1.ResumeLayout(false);
			this.tableLayoutBottom2.ResumeLayout(false);
			this.panelCmds.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

	}
}
