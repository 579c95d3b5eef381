namespace Pritebex.FolderSyncApp
{
    partial class UserControlSyncHeader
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserControlSyncHeader));
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBoxMyDevice = new System.Windows.Forms.PictureBox();
            this.myFlatButtonChangeRemoteFolder = new MyFlatButton();
            this.lblRemoteFolder = new System.Windows.Forms.Label();
            this.myFlatButtonChangeLocalFolder = new MyFlatButton();
            this.lblOtherDevice = new System.Windows.Forms.Label();
            this.lblMyDevice = new System.Windows.Forms.Label();
            this.lblLocalFolder = new System.Windows.Forms.Label();
            this.picLink = new System.Windows.Forms.PictureBox();
            this.pictureBoxOtherDevice = new System.Windows.Forms.PictureBox();
            this.lbltile = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.myFlatButtonHelp = new MyFlatButton();
            this.imageListLarge = new System.Windows.Forms.ImageList(this.components);
            this.panel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMyDevice)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxOtherDevice)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.tableLayoutPanel1.SetRowSpan(this.panel1, 2);
            this.panel1.Resize += new System.EventHandler(this.panel1_Resize);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.pictureBoxMyDevice, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.myFlatButtonChangeRemoteFolder, 4, 5);
            this.tableLayoutPanel2.Controls.Add(this.lblRemoteFolder, 4, 4);
            this.tableLayoutPanel2.Controls.Add(this.myFlatButtonChangeLocalFolder, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.lblOtherDevice, 4, 3);
            this.tableLayoutPanel2.Controls.Add(this.lblMyDevice, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.lblLocalFolder, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.picLink, 3, 2);
            this.tableLayoutPanel2.Controls.Add(this.pictureBoxOtherDevice, 6, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // pictureBoxMyDevice
            // 
            this.pictureBoxMyDevice.BackColor = System.Drawing.SystemColors.Window;
            this.pictureBoxMyDevice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBoxMyDevice, "pictureBoxMyDevice");
            this.pictureBoxMyDevice.Name = "pictureBoxMyDevice";
            this.tableLayoutPanel2.SetRowSpan(this.pictureBoxMyDevice, 2);
            this.pictureBoxMyDevice.TabStop = false;
            // 
            // myFlatButtonChangeRemoteFolder
            // 
            this.myFlatButtonChangeRemoteFolder.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel2.SetColumnSpan(this.myFlatButtonChangeRemoteFolder, 4);
            resources.ApplyResources(this.myFlatButtonChangeRemoteFolder, "myFlatButtonChangeRemoteFolder");
            this.myFlatButtonChangeRemoteFolder.FixedColor = true;
            this.myFlatButtonChangeRemoteFolder.FlatAppearance.BorderSize = 0;
            this.myFlatButtonChangeRemoteFolder.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.myFlatButtonChangeRemoteFolder.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.myFlatButtonChangeRemoteFolder.FootNoteFont = new System.Drawing.Font("Microsoft Sans Serif", 7.25F);
            this.myFlatButtonChangeRemoteFolder.FootNoteForeColor = System.Drawing.Color.Black;
            this.myFlatButtonChangeRemoteFolder.FootNoteLocation = new System.Drawing.Point(0, 0);
            this.myFlatButtonChangeRemoteFolder.FootNoteText = "";
            this.myFlatButtonChangeRemoteFolder.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.myFlatButtonChangeRemoteFolder.MouseOverUnderLine = true;
            this.myFlatButtonChangeRemoteFolder.Name = "myFlatButtonChangeRemoteFolder";
            this.myFlatButtonChangeRemoteFolder.ShowHandCursorOnMouseOver = true;
            this.myFlatButtonChangeRemoteFolder.TipText = null;
            this.myFlatButtonChangeRemoteFolder.UseVisualStyleBackColor = true;
            this.myFlatButtonChangeRemoteFolder.Click += new System.EventHandler(this.myFlatButtonChangeRemoteFolder_Click);
            // 
            // lblRemoteFolder
            // 
            this.tableLayoutPanel2.SetColumnSpan(this.lblRemoteFolder, 4);
            resources.ApplyResources(this.lblRemoteFolder, "lblRemoteFolder");
            this.lblRemoteFolder.Name = "lblRemoteFolder";
            // 
            // myFlatButtonChangeLocalFolder
            // 
            this.myFlatButtonChangeLocalFolder.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel2.SetColumnSpan(this.myFlatButtonChangeLocalFolder, 4);
            resources.ApplyResources(this.myFlatButtonChangeLocalFolder, "myFlatButtonChangeLocalFolder");
            this.myFlatButtonChangeLocalFolder.FixedColor = true;
            this.myFlatButtonChangeLocalFolder.FlatAppearance.BorderSize = 0;
            this.myFlatButtonChangeLocalFolder.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.myFlatButtonChangeLocalFolder.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.myFlatButtonChangeLocalFolder.FootNoteFont = new System.Drawing.Font("Microsoft Sans Serif", 7.25F);
            this.myFlatButtonChangeLocalFolder.FootNoteForeColor = System.Drawing.Color.Black;
            this.myFlatButtonChangeLocalFolder.FootNoteLocation = new System.Drawing.Point(0, 0);
            this.myFlatButtonChangeLocalFolder.FootNoteText = "";
            this.myFlatButtonChangeLocalFolder.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.myFlatButtonChangeLocalFolder.MouseOverUnderLine = true;
            this.myFlatButtonChangeLocalFolder.Name = "myFlatButtonChangeLocalFolder";
            this.myFlatButtonChangeLocalFolder.ShowHandCursorOnMouseOver = true;
            this.myFlatButtonChangeLocalFolder.TipText = null;
            this.myFlatButtonChangeLocalFolder.UseVisualStyleBackColor = true;
            this.myFlatButtonChangeLocalFolder.Click += new System.EventHandler(this.myFlatButtonChangeLocalFolder_Click);
            // 
            // lblOtherDevice
            // 
            this.tableLayoutPanel2.SetColumnSpan(this.lblOtherDevice, 4);
            resources.ApplyResources(this.lblOtherDevice, "lblOtherDevice");
            this.lblOtherDevice.Name = "lblOtherDevice";
            // 
            // lblMyDevice
            // 
            this.tableLayoutPanel2.SetColumnSpan(this.lblMyDevice, 4);
            resources.ApplyResources(this.lblMyDevice, "lblMyDevice");
            this.lblMyDevice.Name = "lblMyDevice";
            // 
            // lblLocalFolder
            // 
            this.tableLayoutPanel2.SetColumnSpan(this.lblLocalFolder, 4);
            resources.ApplyResources(this.lblLocalFolder, "lblLocalFolder");
            this.lblLocalFolder.Name = "lblLocalFolder";
            // 
            // picLink
            // 
            this.picLink.BackgroundImage = global::Pritebex.FolderSyncApp.Properties.Resources.BitmConnected;
            resources.ApplyResources(this.picLink, "picLink");
            this.tableLayoutPanel2.SetColumnSpan(this.picLink, 2);
            this.picLink.Name = "picLink";
            this.picLink.TabStop = false;
            // 
            // pictureBoxOtherDevice
            // 
            this.pictureBoxOtherDevice.BackColor = System.Drawing.SystemColors.Window;
            this.pictureBoxOtherDevice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBoxOtherDevice, "pictureBoxOtherDevice");
            this.pictureBoxOtherDevice.Name = "pictureBoxOtherDevice";
            this.tableLayoutPanel2.SetRowSpan(this.pictureBoxOtherDevice, 2);
            this.pictureBoxOtherDevice.TabStop = false;
            // 
            // lbltile
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.lbltile, 2);
            resources.ApplyResources(this.lbltile, "lbltile");
            this.lbltile.ForeColor = System.Drawing.Color.Navy;
            this.lbltile.Name = "lbltile";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.myFlatButtonHelp, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lbltile, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // myFlatButtonHelp
            // 
            this.myFlatButtonHelp.BackColor = System.Drawing.Color.Transparent;
            this.myFlatButtonHelp.FixedColor = true;
            this.myFlatButtonHelp.FlatAppearance.BorderSize = 0;
            this.myFlatButtonHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.myFlatButtonHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.myFlatButtonHelp, "myFlatButtonHelp");
            this.myFlatButtonHelp.FootNoteFont = new System.Drawing.Font("Microsoft Sans Serif", 7.25F);
            this.myFlatButtonHelp.FootNoteForeColor = System.Drawing.Color.Black;
            this.myFlatButtonHelp.FootNoteLocation = new System.Drawing.Point(0, 0);
            this.myFlatButtonHelp.FootNoteText = "";
            this.myFlatButtonHelp.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.myFlatButtonHelp.Image = global::Pritebex.FolderSyncApp.Properties.Resources.Help;
            this.myFlatButtonHelp.MouseOverUnderLine = true;
            this.myFlatButtonHelp.Name = "myFlatButtonHelp";
            this.myFlatButtonHelp.ShowHandCursorOnMouseOver = true;
            this.myFlatButtonHelp.TipText = null;
            this.myFlatButtonHelp.UseVisualStyleBackColor = true;
            this.myFlatButtonHelp.Click += new System.EventHandler(this.myFlatButtonHelp_Click);
            // 
            // imageListLarge
            // 
            this.imageListLarge.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLarge.ImageStream")));
            this.imageListLarge.TransparentColor = System.Drawing.Color.White;
            this.imageListLarge.Images.SetKeyName(0, "Computer48x48.png");
            this.imageListLarge.Images.SetKeyName(1, "LapTop48x48.png");
            this.imageListLarge.Images.SetKeyName(2, "Gaming48x48.png");
            this.imageListLarge.Images.SetKeyName(3, "PDAMobile48x48.png");
            this.imageListLarge.Images.SetKeyName(4, "DigitalCamera48x48.png");
            this.imageListLarge.Images.SetKeyName(5, "SmartPhone48x48.png");
            this.imageListLarge.Images.SetKeyName(6, "Printer48x48.png");
            this.imageListLarge.Images.SetKeyName(7, "MusicDrive48x48.png");
            this.imageListLarge.Images.SetKeyName(8, "ACamera48x48.png");
            this.imageListLarge.Images.SetKeyName(9, "AiPhone48x48.png");
            this.imageListLarge.Images.SetKeyName(10, "AiPod48x48.png");
            this.imageListLarge.Images.SetKeyName(11, "Alaptop48x48.png");
            this.imageListLarge.Images.SetKeyName(12, "AMP348x48.png");
            this.imageListLarge.Images.SetKeyName(13, "AMPhone48x48.png");
            this.imageListLarge.Images.SetKeyName(14, "APDA48x48.png");
            this.imageListLarge.Images.SetKeyName(15, "APlayStation48x48.png");
            this.imageListLarge.Images.SetKeyName(16, "APrinter48x48.png");
            this.imageListLarge.Images.SetKeyName(17, "ATV48x48.png");
            // 
            // UserControlSyncHeader
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "UserControlSyncHeader";
            this.Load += new System.EventHandler(this.UserControlSyncHeader_Load);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMyDevice)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxOtherDevice)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private MyFlatButton myFlatButtonChangeRemoteFolder;
        private MyFlatButton myFlatButtonChangeLocalFolder;
        private System.Windows.Forms.Label lblRemoteFolder;
        private System.Windows.Forms.Label lblLocalFolder;
        private System.Windows.Forms.Label lblOtherDevice;
        private System.Windows.Forms.Label lblMyDevice;
        private System.Windows.Forms.PictureBox picLink;
        private System.Windows.Forms.PictureBox pictureBoxMyDevice;
        private System.Windows.Forms.Label lbltile;
        private System.Windows.Forms.PictureBox pictureBoxOtherDevice;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private MyFlatButton myFlatButtonHelp;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.ImageList imageListLarge;
    }
}
