namespace Pritebex.FolderSyncApp
{
    partial class UserControlSyncOptions
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserControlSyncOptions));
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxAuto = new System.Windows.Forms.CheckBox();
            this.checkBoxExcludeSystemFile = new System.Windows.Forms.CheckBox();
            this.checkBoxExcludeSubfolder = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.myFlatButtonExp = new MyFlatButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // checkBoxAuto
            // 
            resources.ApplyResources(this.checkBoxAuto, "checkBoxAuto");
            this.checkBoxAuto.Name = "checkBoxAuto";
            this.checkBoxAuto.UseVisualStyleBackColor = true;
            this.checkBoxAuto.CheckedChanged += new System.EventHandler(this.checkBoxAuto_CheckedChanged);
            // 
            // checkBoxExcludeSystemFile
            // 
            resources.ApplyResources(this.checkBoxExcludeSystemFile, "checkBoxExcludeSystemFile");
            this.checkBoxExcludeSystemFile.Name = "checkBoxExcludeSystemFile";
            this.checkBoxExcludeSystemFile.TabStop = false;
            this.checkBoxExcludeSystemFile.UseVisualStyleBackColor = true;
            this.checkBoxExcludeSystemFile.CheckedChanged += new System.EventHandler(this.checkBoxExcludeSystemFile_CheckedChanged);
            // 
            // checkBoxExcludeSubfolder
            // 
            resources.ApplyResources(this.checkBoxExcludeSubfolder, "checkBoxExcludeSubfolder");
            this.checkBoxExcludeSubfolder.Name = "checkBoxExcludeSubfolder";
            this.checkBoxExcludeSubfolder.TabStop = false;
            this.checkBoxExcludeSubfolder.UseVisualStyleBackColor = true;
            this.checkBoxExcludeSubfolder.CheckedChanged += new System.EventHandler(this.checkBoxExcludeSubfolder_CheckedChanged);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.myFlatButtonExp, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.checkBoxExcludeSubfolder);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.checkBoxExcludeSystemFile);
            this.panel1.Controls.Add(this.checkBoxAuto);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.panel1.Resize += new System.EventHandler(this.panel1_Resize);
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
            // UserControlSyncOptions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "UserControlSyncOptions";
            this.Load += new System.EventHandler(this.UserControlSyncOptions_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private MyFlatButton myFlatButtonExp;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBoxAuto;
        private System.Windows.Forms.CheckBox checkBoxExcludeSystemFile;
        private System.Windows.Forms.CheckBox checkBoxExcludeSubfolder;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;

    }
}
