#pragma warning disable 1591

namespace Pritebex.FolderSyncApp {
    partial class UserControlSyncDirection {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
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
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserControlSyncDirection));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonUpdateLocal = new System.Windows.Forms.RadioButton();
            this.radioButtonUpdateRemote = new System.Windows.Forms.RadioButton();
            this.radioButtonFullSync = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.myFlatButtonExp = new MyFlatButton();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // radioButtonUpdateLocal
            // 
            resources.ApplyResources(this.radioButtonUpdateLocal, "radioButtonUpdateLocal");
            this.radioButtonUpdateLocal.Name = "radioButtonUpdateLocal";
            this.radioButtonUpdateLocal.UseVisualStyleBackColor = true;
            this.radioButtonUpdateLocal.CheckedChanged += new System.EventHandler(this.radioButtonUpdateLocal_CheckedChanged);
            // 
            // radioButtonUpdateRemote
            // 
            resources.ApplyResources(this.radioButtonUpdateRemote, "radioButtonUpdateRemote");
            this.radioButtonUpdateRemote.Name = "radioButtonUpdateRemote";
            this.radioButtonUpdateRemote.UseVisualStyleBackColor = true;
            this.radioButtonUpdateRemote.CheckedChanged += new System.EventHandler(this.radioButtonUpdateRemote_CheckedChanged);
            // 
            // radioButtonFullSync
            // 
            resources.ApplyResources(this.radioButtonFullSync, "radioButtonFullSync");
            this.radioButtonFullSync.Name = "radioButtonFullSync";
            this.radioButtonFullSync.TabStop = true;
            this.radioButtonFullSync.UseVisualStyleBackColor = true;
            this.radioButtonFullSync.CheckedChanged += new System.EventHandler(this.radioButtonFullSync_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.radioButtonUpdateLocal);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.radioButtonUpdateRemote);
            this.panel1.Controls.Add(this.radioButtonFullSync);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.panel1.Resize += new System.EventHandler(this.panel1_Resize);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.myFlatButtonExp, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.panel1, 1, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // myFlatButtonExp
            // 
            this.myFlatButtonExp.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.myFlatButtonExp, "myFlatButtonExp");
            this.myFlatButtonExp.FixedColor = false;
            this.myFlatButtonExp.FlatAppearance.BorderSize = 0;
            this.myFlatButtonExp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.myFlatButtonExp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.myFlatButtonExp.FootNoteFont = new System.Drawing.Font("Microsoft Sans Serif", 7.25F);
            this.myFlatButtonExp.FootNoteForeColor = System.Drawing.Color.Black;
            this.myFlatButtonExp.FootNoteLocation = new System.Drawing.Point(0, 0);
            this.myFlatButtonExp.FootNoteText = "";
            this.myFlatButtonExp.ForeColor = System.Drawing.Color.Black;
            this.myFlatButtonExp.Image = global::Pritebex.FolderSyncApp.Properties.Resources.Down;
            this.myFlatButtonExp.MouseOverUnderLine = true;
            this.myFlatButtonExp.Name = "myFlatButtonExp";
            this.myFlatButtonExp.ShowHandCursorOnMouseOver = true;
            this.myFlatButtonExp.TipText = null;
            this.myFlatButtonExp.UseVisualStyleBackColor = true;
            this.myFlatButtonExp.Click += new System.EventHandler(this.myFlatButtonExp_Click);
            // 
            // UserControlSyncDirection
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Name = "UserControlSyncDirection";
            this.Load += new System.EventHandler(this.UserControlSyncDirection_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private MyFlatButton myFlatButtonExp;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonUpdateLocal;
        private System.Windows.Forms.RadioButton radioButtonUpdateRemote;
        private System.Windows.Forms.RadioButton radioButtonFullSync;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    }
}
#pragma warning restore 1591
