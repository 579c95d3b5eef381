/*
 * Hosts the sync dialog for one device and one sync engine. The header, options and direction
 * controls edit the device's sync settings and raise OnModified, which turns on Apply; Apply, or a
 * preview or sync started while edits are pending, pushes those edits into the device and saves
 * them. Load hands the engine callbacks that run on the engine's threads; each marshals to the UI
 * thread with BeginInvoke and forwards to the result control. State changes switch the Preview and
 * Sync Now buttons off at start and on at the end. MyFlatButton is a flat, transparent button with
 * hover effects and an optional footnote.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Synchronization;
using Microsoft.Synchronization.Files;

namespace Pritebex.FolderSyncApp
{
	public partial class FrmFileSync : Form
	{
		UIDCDevice _device;
		DCFileSyncEngine _eng;

		/// <summary>
		/// Passes a new device on to the child controls and the engine as well, so the form, its
		/// controls and the engine keep working on the same device.
		/// </summary>
		public UIDCDevice Device
		{
			set
			{
				_device = value;
				this.userControlSyncHeader1.Device = value;
				this.userControlSyncOptions1.Device = value;
				this.userControlSyncDirection1.Device = value;
				this.userControlSynResult1.Device = value;
				if (_eng != null)
				{
					_eng.Device = value;
				}
			}
		}

		public FrmFileSync(UIDCDevice device, DCFileSyncEngine eng)
		{
			InitializeComponent();
			_device = device;
			_eng = eng;

			// The same device object is shared with every child control, so edits made there land
			// on the settings that SaveSyncConfigure saves.
			this.userControlSyncHeader1.Device = device;
			this.userControlSyncOptions1.Device = device;
			this.userControlSyncDirection1.Device = device;
			this.userControlSynResult1.Device = device;

			this.userControlSyncHeader1.OnModified += this.OnConfigureModified;
			this.userControlSyncOptions1.OnModified += this.OnConfigureModified;
			this.userControlSyncDirection1.OnModified += this.OnConfigureModified;


			// All three start off. Load calls SetButtonStates to decide Preview and Sync Now, and
			// Apply stays off until a control reports a change.
			btnApply.Enabled = false;
			btnPreview.Enabled = false;
			btnSyncnow.Enabled = false;
		}
		public MivoVelAdapterObj gAdapterObj
		{
			get
			{
				return null;
			}
		}


		private void btnApply_Click(object sender, EventArgs e)
		{
			SaveSyncConfigure();
			btnApply.Enabled = false;
		}

		/// <summary>
		/// Each control copies its edits into the device's settings before the device saves them,
		/// so the save call must come last.
		/// </summary>
		private void SaveSyncConfigure()
		{
			this.userControlSyncHeader1.UpdateSyncConfigure();
			this.userControlSyncOptions1.UpdateSyncConfigure();
			this.userControlSyncDirection1.UpdateSyncConfigure();
			this._device.SaveDevSyncSettings();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// Only a running preview or sync needs confirmation; any answer other than Yes leaves
			// the form open and the engine running.
			if (_eng.Status.State == FileSyncState.Previewing ||
				_eng.Status.State == FileSyncState.Syncing)
			{
				DialogResult rt = MessageBox.Show(DCHelpRes.strWarnSyncCancel, DCHelpRes.strWarnTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if (rt != DialogResult.Yes)
					return;
			}

			this.DialogResult = DialogResult.Cancel;
			_eng.CancelSync();
			Close();
		}

		#region Event Deal functions 

		private void OnAppliedChangeLocal(object sender, AppliedChangeEventArgs args)
		{
			// Engine events can arrive after the form has closed. Calling BeginInvoke on a
			// disposed form throws, so such events are dropped instead.
			if (!this.IsDisposed)
			{
				if (InvokeRequired)
				{
					// BeginInvoke queues the call to the UI thread without waiting, so the
					// engine's thread is not held up by the display.
					this.BeginInvoke(new System.EventHandler<Microsoft.Synchronization.Files.AppliedChangeEventArgs>(this.userControlSynResult1.DoAppliedChangeLocal), new object[] { sender, args });
				}
				else
				{
					this.userControlSynResult1.DoAppliedChangeLocal(sender, args);
				}
			}
		}
		private void OnAppliedChangeRemote(object sender, AppliedChangeEventArgs args)
		{
			if (!this.IsDisposed)
			{
				if (InvokeRequired)
				{
					this.BeginInvoke(new System.EventHandler<Microsoft.Synchronization.Files.AppliedChangeEventArgs>(this.userControlSynResult1.DoAppliedChangeRemote), new object[] { sender, args });
				}
				else
				{
					this.userControlSynResult1.DoAppliedChangeRemote(sender, args);
				}
			}
		}
		private void OnSkippedChangeLocal(object sender, SkippedChangeEventArgs args)
		{
			if (!this.IsDisposed)
			{
				if (InvokeRequired)
				{
					this.BeginInvoke(new System.EventHandler<Microsoft.Synchronization.Files.SkippedChangeEventArgs>(this.userControlSynResult1.DoSkippedChangeLocal), new object[] { sender, args });
				}
				else
				{
					this.userControlSynResult1.DoSkippedChangeLocal(sender, args);
				}
			}
		}
		private void OnSkippedChangeRemote(object sender, SkippedChangeEventArgs args)
		{
			if (!this.IsDisposed)
			{
				if (InvokeRequired)
				{
					this.BeginInvoke(new System.EventHandler<Microsoft.Synchronization.Files.SkippedChangeEventArgs>(this.userControlSynResult1.DoSkippedChangeRemote), new object[] { sender, args });
				}
				else
				{
					this.userControlSynResult1.DoSkippedChangeRemote(sender, args);
				}
			}
		}

		private void OnSycStatusChange(FileSyncOperation status, bool mainStatus, string msg)
		{
			if (!this.IsDisposed)
			{
				if (InvokeRequired)
				{
					this.BeginInvoke(new SyncStateChange(this.BaseSyncStateChange),
						new object[] { status, mainStatus, msg });
				}
				else
				{
					BaseSyncStateChange(status, mainStatus, msg);
				}
			}
		}
		/// <summary>
		/// Runs on the UI thread. Start disables Preview and Sync Now so a second run cannot begin,
		/// and Complete, Failed and Cancelled enable them again. Any other operation leaves the
		/// buttons as they are.
		/// </summary>
		private void BaseSyncStateChange(FileSyncOperation status, bool mainStatus, string msg)
		{
			bool autoSync = _eng.Status.AutoSync;

			if (status == FileSyncOperation.Start)
			{
				btnSyncnow.Enabled = false;
				btnPreview.Enabled = false;
			}
			else if (status == FileSyncOperation.Complete || status == FileSyncOperation.Failed || status == FileSyncOperation.Cancelled)
			{
				btnSyncnow.Enabled = true;
				btnPreview.Enabled = true;
			}

			userControlSynResult1.DoSycStatusChange(status, mainStatus, msg, autoSync);

		}

		private void OnSessionProcess(int current)
		{
			if (!this.IsDisposed)
			{
				if (InvokeRequired)
				{
					this.BeginInvoke(new SessionProcessChange(userControlSynResult1.DoSessionProcess),
						new object[] { current });

				}
				else
				{
					userControlSynResult1.DoSessionProcess(current);
				}
			}
			// Logged on the calling thread, even when the form is already disposed.
			AthTrace.Debug("SessionProcess changed:" + current);
		}
		private void OnSyncOperationStatisticsLocal(SyncOperationStatistics stats)
		{
			if (!this.IsDisposed)
			{
				if (InvokeRequired)
				{
					this.BeginInvoke(new SyncReport(userControlSynResult1.DoSyncOperationStatisticsLocal),
						new object[] { stats });

				}
				else
				{
					userControlSynResult1.DoSyncOperationStatisticsLocal(stats);
				}
			}
			AthTrace.Debug("OnSyncOperationStatisticsLocal changed:");
		}
		private void OnSyncOperationStatisticsRemote(SyncOperationStatistics stats)
		{
			if (!this.IsDisposed)
			{
				if (InvokeRequired)
				{
					this.BeginInvoke(new SyncReport(userControlSynResult1.DoSyncOperationStatisticsRemote),
						new object[] { stats });

				}
				else
				{
					userControlSynResult1.DoSyncOperationStatisticsRemote(stats);
				}
			}
			AthTrace.Debug("OnSyncOperationStatisticsRemote changed:");
		}
		/// <summary>
		/// Apply is turned on before SetButtonStates, which turns it off again if the engine is not
		/// Ready, so edits made during a run leave Apply off.
		/// </summary>
		private void OnConfigureModified()
		{
			this.btnApply.Enabled = true;
			SetButtonStates();
		}
		#endregion //Event Deal functions 

		private void btnPreview_Click(object sender, EventArgs e)
		{
			DoSyncOrProview(true);
		}
		private void btnSyncnow_Click(object sender, EventArgs e)
		{
			DoSyncOrProview(false);
		}

		public void DoSyncOrProview(bool preview)
		{
			AthTrace.Debug("DoSyncOrProview: " + preview);
			// An enabled Apply means some edits are still unsaved; saving them here makes the
			// engine run with the settings the user sees.
			if (btnApply.Enabled)
			{
				SaveSyncConfigure(); //settings not applied, so save them first
				btnApply.Enabled = false;
			}

			// For example, device name DEV1 and remote folder Share give the share root \\DEV1\
			// and the path \\DEV1\Share.
			string root = @"\\" + _device.DeviceName + @"\";
			string remotePath = root + _device.FileSyncCfg._remoteFolderForSync;
			// When pre-connecting fails, the method returns without starting the engine and
			// without showing an error here.
			if (!DCFileSyncEngine.PreConnect(root, remotePath))
			{
				return;
			}

			// Only a result other than OK is shown here; progress and results otherwise arrive
			// through the callbacks wired in Load.
			FileSyncResult rt = FileSyncResult.OK;
			if (!preview)
			{
				AthTrace.Debug("eng.DoSync");
				rt = _eng.DoSync(false);
			}
			else
			{
				AthTrace.Debug("eng.DoSyncPreview");
				rt = _eng.DoSyncPreview();
			}

			/*Error msg deal*/
			if (rt != FileSyncResult.OK)
			{
				userControlSynResult1.SetError(rt);
			}
		}

		/// <summary>
		/// Callbacks are attached here rather than in the constructor, so engine events raised
		/// before Load do not reach this form. The engine's stored runtime data then fills the
		/// result control.
		/// </summary>
		private void FrmFileSync_Load(object sender, EventArgs e)
		{
			this.SetButtonStates();
			_eng.AppliedChangeEventLocalHandler = this.OnAppliedChangeLocal;
			_eng.AppliedChangeEventRemoteHandler = this.OnAppliedChangeRemote;
			_eng.SkippedChangeEventLocalHandler = this.OnSkippedChangeLocal;
			_eng.SkippedChangeEventRemoteHandler = this.OnSkippedChangeRemote;
			_eng.SyncStateChangeEventHandler = this.OnSycStatusChange;
			_eng.SessionProcessChangeHandler = this.OnSessionProcess;

			_eng.SyncOperationStatisticsLocalHandler = this.OnSyncOperationStatisticsLocal;
			_eng.SyncOperationStatisticsRemoteHandler = this.OnSyncOperationStatisticsRemote;

			this.userControlSynResult1.LoadData(_eng.Status.GetRuntimeData);

			//set focus to header
			this.userControlSyncHeader1.SetInitialFocus();
		}

		/// <summary>
		/// Preview and Sync Now are enabled only when all of these hold: both folders are set, the
		/// device has a non-empty IP string and a non-empty short name, and the engine is Ready.
		/// Any engine state other than Ready also turns Apply off.
		/// </summary>
		private void SetButtonStates()
		{
			this.btnSyncnow.Enabled = false;
			this.btnPreview.Enabled = false;

			if (_device != null &&
				_device.FileSyncCfg != null &&
				_device.FileSyncCfg._localFolderToSyncWith != "" &&
				_device.FileSyncCfg._remoteFolderForSync != "")
			{
				string ip = Tools.GetStringIpAddress(_device.APIIpAddress);
				if (ip != "" && _device.DeviceShortName != "")
				{
					this.btnSyncnow.Enabled = true;
					this.btnPreview.Enabled = true;
				}
			}

			if (_eng.Status.State != FileSyncState.Idle)
			{
				this.btnSyncnow.Enabled = false;
				this.btnPreview.Enabled = false;
				this.btnApply.Enabled = false;
			}
		}
	}


	/// <summary>
	/// A flat, borderless, transparent button whose hover effects, tooltip and footnote are set
	/// through the properties below.
	/// </summary>
	public class MyFlatButton : System.Windows.Forms.Button
	{
		Cursor saved = Cursors.Arrow;
		Font _font;
		ToolTip _tip = new ToolTip();
		bool _underLineOnMouseOver = true;
		bool _handCursorOnMouseOver = true;
		string _tipText;
		string _footNoteText = "";
		Point _footNoteLocation = new Point();
		Font _footNoteFont;
		Color _footNoteForeColor = Color.Black;

		/// <summary>
		/// Gets or sets MyFlatButton's ToolTip Text
		/// </summary>
		public string TipText
		{
			get
			{
				return _tipText;
			}
			set
			{
				_tipText = value;
			}
		}

		/// <summary>
		/// Gets or sets MyFlatButton's Mouse-Over Underline state
		/// </summary>
		public bool MouseOverUnderLine
		{
			get
			{
				return _underLineOnMouseOver;
			}
			set
			{
				_underLineOnMouseOver = value;
			}
		}

		/// <summary>
		/// Gets or sets MyFlatButton's Hand Cursor Effect On Mouseover
		/// </summary>
		public bool ShowHandCursorOnMouseOver
		{
			get
			{
				return _handCursorOnMouseOver;
			}
			set
			{
				_handCursorOnMouseOver = value;
			}
		}

		/// <summary>
		/// The footnote font is one point smaller than the button's font at construction time; a
		/// later Font change does not update it.
		/// </summary>
		public MyFlatButton()
		{
			this.BackColor = Color.Transparent;
			this.FlatAppearance.BorderSize = 0;
			this.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.ForeColor = Color.White;
			this.UseVisualStyleBackColor = false;
			this.FlatStyle = FlatStyle.Flat;
			this.MouseHover += this_mouseOver;
			this.MouseLeave += this_mouseLeave;
			this.Paint += this_painMe;
			_footNoteFont = new Font(this.Font.FontFamily, this.Font.Size - 1.0F);
		}
		/// <summary>
		/// Hooked to MouseHover, so the effects appear once the pointer rests on the button, not
		/// when it enters. The colour changes only when FixedColor is false, which is not the
		/// default.
		/// </summary>
		private void this_mouseOver(object sender, EventArgs e)
		{
			_font = (Font)Font.Clone();
			if (_underLineOnMouseOver)
			{

				this.Font = new Font(this.Font, FontStyle.Underline);
				if (!this.FixedColor)
				{
					this.ForeColor = System.Drawing.SystemColors.HotTrack;
				}
			}

			if (_handCursorOnMouseOver)
			{
				// The cursor in use is kept so that MouseLeave can restore it.
				saved = this.Cursor;
				this.Cursor = Cursors.Hand;
			}

			if (_tipText != null && _tipText != "")
			{
				_tip.SetToolTip(this, _tipText);
			}


		}
		/// <summary>
		/// Always resets the font to Regular style and the cursor to the saved one, whatever the
		/// style was before hovering.
		/// </summary>
		private void this_mouseLeave(object sender, EventArgs e)
		{
			_font = (Font)Font.Clone();
			if (!this.FixedColor)
			{
				this.ForeColor = System.Drawing.SystemColors.MenuText;
			}
			this.Font = new Font(this.Font, FontStyle.Regular);
			this.Cursor = saved;
		}

		public string FootNoteText
		{
			get { return _footNoteText; }
			set { _footNoteText = value; }
		}
		public Point FootNoteLocation
		{
			get { return _footNoteLocation; }
			set { _footNoteLocation = value; }
		}
		public Font FootNoteFont
		{
			get { return _footNoteFont; }
			set { _footNoteFont = value; }
		}
		public Color FootNoteForeColor
		{
			get { return _footNoteForeColor; }
			set { _footNoteForeColor = value; }
		}

		/// <summary>
		/// Defaults to true, so hover and leave keep the button's colours unless this is set to
		/// false.
		/// </summary>
		bool _noColorChange = true;
		[System.ComponentModel.Category("Appearance")]
		public bool FixedColor
		{
			get
			{
				return _noColorChange;
			}
			set
			{
				_noColorChange = value;
			}
		}


		/// <summary>
		/// Drawn at FootNoteLocation, in the button's client coordinates, with the footnote font
		/// and colour; an empty footnote draws nothing.
		/// </summary>
		private void this_painMe(object sender, PaintEventArgs e)
		{
			System.Drawing.Graphics gr = e.Graphics;
			if (_footNoteText != "")
			{
				gr.DrawString(_footNoteText, _footNoteFont, new SolidBrush(_footNoteForeColor), _footNoteLocation);
			}

		}

	}

}
