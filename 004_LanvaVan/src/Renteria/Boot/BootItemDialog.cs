/*
 * Modal dialog that edits a BootItem: the user picks one of four processor types with radio
 * buttons and, for that type, the file to download from a per-type list of recent paths. The four
 * drop-down lists sit at the same spot in the top group box, so only the list for the checked
 * radio button is visible. Each radio handler shows or hides its own list and writes the chosen
 * type into the bound BootItem. Setting the BootItem property checks the radio button for the
 * item's type. Callers set and read file names through the SelectedFileName properties and the
 * reset flag through ResetAtStartup.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace LanvaVan.Renteria.Boot
{
	[ComVisible(false)]
	public class BootItemDialog : Form
	{
		#region Construction & initialization

		/// <summary>
		/// NrOfRecentFiles caps how many paths each list keeps and must be at least 1: with 0 every
		/// insert is trimmed away again, and selecting index 0 in Initialize throws.
		/// </summary>
		public BootItemDialog(int NrOfRecentFiles)
		{
			Initialize( NrOfRecentFiles );
		}
		public BootItemDialog() : this( 5 )
		{
		}

		/// <summary>
		/// InitializeComponent must run first because it creates the controls used below, and the
		/// cap must be stored before GetDefaultBootFileNames, whose inserts are trimmed against it.
		/// </summary>
		private void Initialize( int NrOfRecentFiles )
		{
			InitializeComponent();

			m_NrOfRecentFiles = NrOfRecentFiles;
			GetDefaultBootFileNames();
			
			SetToolTips();


			// Each list holds only its default path at this point, so index 0 selects that path.
			cmbType030.SelectedIndex = 0;
			cmbType040.SelectedIndex = 0;
			cmbType041.SelectedIndex = 0;
			cmbType050.SelectedIndex = 0;
			// Forced booting is always on, and the user cannot switch it off.
			chkForceBoot.Checked = true;
			chkForceBoot.Enabled = false;
			radioProcTypeIF050.Enabled = true;
			radioProcTypeIF041.Enabled = true;
			radioProcTypeIF040.Enabled = true;
			radioProcTypeIF030.Enabled = true;

			// No radio button is checked yet, so all four stacked lists start hidden; a
			// CheckedChanged handler shows one once SetProcessorType checks a button.
			cmbType030.Visible = false;
			cmbType040.Visible = false;
			cmbType041.Visible = false;
			cmbType050.Visible = false;
		}

		private void GetDefaultBootFileNames()
		{
			cmbType030.Items.Clear();
			cmbType040.Items.Clear();
			cmbType041.Items.Clear();
			cmbType050.Items.Clear();

			AddToList030(getDefaultXfile(ProcessorType.USB_IF030));
			AddToList040(getDefaultXfile(ProcessorType.USB_IF040));
			AddToList041(getDefaultXfile(ProcessorType.USB_IF041));
			AddToList050(getDefaultXfile(ProcessorType.USB_IF050));
		}

		/// <summary>
		/// Maps a processor type to the relative path of its default image; any other type gives
		/// the text NotUsed.
		/// </summary>
		string getDefaultXfile( ProcessorType t )
		{
			switch (t)
			{
				case ProcessorType.USB_IF030:
					return @".\Embedded files\adv.x";
				case ProcessorType.USB_IF040:
					return @".\Embedded files\adv.bin";
				case ProcessorType.USB_IF050:
					return @".\Embedded files\adv.IF050.bin";
				case ProcessorType.USB_IF041:
					return @".\Embedded files\adv.IF041.bin";
				default:
					return "NotUsed";
			}

		}

		/// <summary>
		/// Only the BootItem setter calls this, passing m_BootItem, so testing b is the same as
		/// testing the stored item.
		/// </summary>
		private void SetUpDataBindings( BootItem b )
		{
			if (b == null)
				return;

			SetProcessorType( m_BootItem.ProcessorType );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is released and the edited item dropped only on an explicit
			// Dispose; the base call then disposes the child controls.
			if( disposing )
			{
				
				if (components != null) 
				{
					components.Dispose();
				}

				m_BootItem = null;
			}
			base.Dispose( disposing );
		}
		#endregion


		#region Member variables

		int			m_NrOfRecentFiles;
		readonly bool m_bUIUpdating; 

		/// <summary>
		/// Item being edited; null until the BootItem property is assigned, and the radio handlers
		/// update it only after that.
		/// </summary>
		BootItem	m_BootItem;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnOpenFile;
		private System.Windows.Forms.ComboBox cmbType030;
		private System.Windows.Forms.ComboBox cmbType040;
		private System.Windows.Forms.ComboBox cmbType050;
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton radioProcTypeIF040;
		private System.Windows.Forms.RadioButton radioProcTypeIF030;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox chkResetEmbProc;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.CheckBox chkForceBoot;
		private System.Windows.Forms.RadioButton radioProcTypeIF050;
		private System.Windows.Forms.RadioButton radioProcTypeIF041;
		private System.Windows.Forms.ComboBox cmbType041;
		private readonly System.ComponentModel.IContainer components;

		#endregion Member variables

		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BootItemDialog));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnOpenFile = new System.Windows.Forms.Button();
			this.cmbType030 = new System.Windows.Forms.ComboBox();
			this.cmbType040 = new System.Windows.Forms.ComboBox();
			this.cmbType050 = new System.Windows.Forms.ComboBox();
			this.lblType = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.radioProcTypeIF050 = new System.Windows.Forms.RadioButton();
			this.radioProcTypeIF040 = new System.Windows.Forms.RadioButton();
			this.radioProcTypeIF030 = new System.Windows.Forms.RadioButton();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.chkForceBoot = new System.Windows.Forms.CheckBox();
			this.chkResetEmbProc = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.radioProcTypeIF041 = new System.Windows.Forms.RadioButton();
			this.cmbType041 = new System.Windows.Forms.ComboBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.cmbType041);
			this.groupBox1.Controls.Add(this.btnOpenFile);
			this.groupBox1.Controls.Add(this.cmbType030);
			this.groupBox1.Controls.Add(this.cmbType040);
			this.groupBox1.Controls.Add(this.cmbType050);
			this.groupBox1.Controls.Add(this.lblType);
			this.groupBox1.Location = new System.Drawing.Point(11, 18);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(976, 102);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Applications && path";
			// 
			// btnOpenFile
			// 
			this.btnOpenFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOpenFile.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnOpenFile.Location = new System.Drawing.Point(934, 31);
			this.btnOpenFile.Name = "btnOpenFile";
			this.btnOpenFile.Size = new System.Drawing.Size(32, 27);
			this.btnOpenFile.TabIndex = 8;
			this.btnOpenFile.Text = "...";
			this.btnOpenFile.Click += new System.EventHandler(this.btnOpenFile_Click);
			// 
			// cmbType030
			// 
			this.cmbType030.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbType030.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType030.ItemHeight = 20;
			this.cmbType030.Location = new System.Drawing.Point(128, 31);
			this.cmbType030.Name = "cmbType030";
			this.cmbType030.Size = new System.Drawing.Size(806, 28);
			this.cmbType030.TabIndex = 7;
			this.cmbType030.SelectedIndexChanged += new System.EventHandler(this.cmbType030_SelectedIndexChanged);
			// 
			// cmbType040
			// 
			this.cmbType040.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbType040.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType040.ItemHeight = 20;
			this.cmbType040.Location = new System.Drawing.Point(128, 31);
			this.cmbType040.Name = "cmbType040";
			this.cmbType040.Size = new System.Drawing.Size(806, 28);
			this.cmbType040.TabIndex = 7;
			this.cmbType040.SelectedIndexChanged += new System.EventHandler(this.cmbType040_SelectedIndexChanged);
			// 
			// cmbType050
			// 
			this.cmbType050.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbType050.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType050.ItemHeight = 20;
			this.cmbType050.Location = new System.Drawing.Point(128, 31);
			this.cmbType050.Name = "cmbType050";
			this.cmbType050.Size = new System.Drawing.Size(806, 28);
			this.cmbType050.TabIndex = 7;
			this.cmbType050.SelectedIndexChanged += new System.EventHandler(this.cmbType050_SelectedIndexChanged);
			// 
			// lblType
			// 
			this.lblType.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblType.Location = new System.Drawing.Point(11, 31);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(106, 30);
			this.lblType.TabIndex = 6;
			this.lblType.Text = "Application";
			this.lblType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.radioProcTypeIF050);
			this.groupBox2.Controls.Add(this.radioProcTypeIF041);
			this.groupBox2.Controls.Add(this.radioProcTypeIF040);
			this.groupBox2.Controls.Add(this.radioProcTypeIF030);
			this.groupBox2.Location = new System.Drawing.Point(11, 124);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(410, 196);
			this.groupBox2.TabIndex = 7;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Processor type";
			// 
			// radioProcTypeIF050
			// 
			this.radioProcTypeIF050.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioProcTypeIF050.Location = new System.Drawing.Point(13, 145);
			this.radioProcTypeIF050.Name = "radioProcTypeIF050";
			this.radioProcTypeIF050.Size = new System.Drawing.Size(169, 25);
			this.radioProcTypeIF050.TabIndex = 0;
			this.radioProcTypeIF050.Text = "IF050";
			this.radioProcTypeIF050.CheckedChanged += new System.EventHandler(this.radioProcTypeIF050_CheckedChanged);
			// 
			// radioProcTypeIF040
			// 
			this.radioProcTypeIF040.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioProcTypeIF040.Location = new System.Drawing.Point(13, 66);
			this.radioProcTypeIF040.Name = "radioProcTypeIF040";
			this.radioProcTypeIF040.Size = new System.Drawing.Size(169, 30);
			this.radioProcTypeIF040.TabIndex = 0;
			this.radioProcTypeIF040.Text = "IF040";
			this.radioProcTypeIF040.CheckedChanged += new System.EventHandler(this.radioProcTypeIF040_CheckedChanged);
			// 
			// radioProcTypeIF030
			// 
			this.radioProcTypeIF030.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioProcTypeIF030.Location = new System.Drawing.Point(13, 29);
			this.radioProcTypeIF030.Name = "radioProcTypeIF030";
			this.radioProcTypeIF030.Size = new System.Drawing.Size(169, 29);
			this.radioProcTypeIF030.TabIndex = 0;
			this.radioProcTypeIF030.Text = "IF030";
			this.radioProcTypeIF030.CheckedChanged += new System.EventHandler(this.radioProcTypeIF030_CheckedChanged);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.chkForceBoot);
			this.groupBox3.Controls.Add(this.chkResetEmbProc);
			this.groupBox3.Location = new System.Drawing.Point(430, 124);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(557, 154);
			this.groupBox3.TabIndex = 9;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Actions";
			// 
			// chkForceBoot
			// 
			this.chkForceBoot.Location = new System.Drawing.Point(21, 31);
			this.chkForceBoot.Name = "chkForceBoot";
			this.chkForceBoot.Size = new System.Drawing.Size(256, 30);
			this.chkForceBoot.TabIndex = 13;
			this.chkForceBoot.Text = "Forced booting";
			this.chkForceBoot.CheckedChanged += new System.EventHandler(this.chkForceBoot_CheckedChanged);
			// 
			// chkResetEmbProc
			// 
			this.chkResetEmbProc.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.chkResetEmbProc.Location = new System.Drawing.Point(21, 72);
			this.chkResetEmbProc.Name = "chkResetEmbProc";
			this.chkResetEmbProc.Size = new System.Drawing.Size(288, 22);
			this.chkResetEmbProc.TabIndex = 12;
			this.chkResetEmbProc.Text = "Reset Embedded processor";
			this.chkResetEmbProc.CheckedChanged += new System.EventHandler(this.chkResetEmbProc_CheckedChanged);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(717, 304);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(128, 41);
			this.btnOK.TabIndex = 10;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(870, 304);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(117, 41);
			this.btnCancel.TabIndex = 11;
			this.btnCancel.Text = "Cancel";
			// 
			// radioProcTypeIF041
			// 
			this.radioProcTypeIF041.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioProcTypeIF041.Location = new System.Drawing.Point(13, 102);
			this.radioProcTypeIF041.Name = "radioProcTypeIF041";
			this.radioProcTypeIF041.Size = new System.Drawing.Size(169, 30);
			this.radioProcTypeIF041.TabIndex = 0;
			this.radioProcTypeIF041.Text = "IF041";
			this.radioProcTypeIF041.CheckedChanged += new System.EventHandler(this.radioProcTypeIF041_CheckedChanged);
			// 
			// cmbType041
			// 
			this.cmbType041.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbType041.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType041.ItemHeight = 20;
			this.cmbType041.Location = new System.Drawing.Point(128, 31);
			this.cmbType041.Name = "cmbType041";
			this.cmbType041.Size = new System.Drawing.Size(806, 28);
			this.cmbType041.TabIndex = 9;
			// 
			// BootItemDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(1005, 362);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = LanvaVan.Properties.Resource.Autolab16_32;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BootItemDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "BootItemDialog";
			this.TopMost = true;
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Each control gets its own ToolTip component, which appears 200 ms after the pointer
		/// rests on the control.
		/// </summary>
		private void AddToolTip( Control control, string text )
		{
			ToolTip toolTip = new ToolTip();
			toolTip.SetToolTip(control, text);
			toolTip.InitialDelay = 200;
		}

		private void SetToolTips()
		{
			AddToolTip(chkForceBoot, "Force download and start specified app. (forced boot)");
			AddToolTip(btnOK, "Keep changes.");
			AddToolTip(btnCancel, "Cancel changes.");
			AddToolTip(chkResetEmbProc, "Hard-reset embedded processor before booting");
			AddToolTip(lblType, "Specifies the executable/application to be downloaded");
			AddToolTip(cmbType030, "The executable/application (IF030) to be downloaded");
			AddToolTip(cmbType040, "The executable/application (IF040) to be downloaded");
			AddToolTip(btnOpenFile, "Browse for the executable/application to be downloaded");
		}

		private void AddToList030( string fileName ) { AddToList030( fileName, 0 );}
		/// <summary>
		/// Inserts at the given index, then drops the last entry if the list has grown past the
		/// cap. With a cap of 5 and five entries, inserting at 0 gives six entries, so the entry at
		/// index 5, the oldest, is removed. Duplicates are not checked here; the SelectedFileName
		/// setters test Contains first.
		/// </summary>
		private void AddToList030( string fileName, int index )
		{
			cmbType030.Items.Insert( index, fileName );
			if (cmbType030.Items.Count > m_NrOfRecentFiles)
				cmbType030.Items.RemoveAt( cmbType030.Items.Count-1 );
		}
		/// <summary>
		/// These overloads put the newest path at the top of the list.
		/// </summary>
		private void AddToList040( string fileName ) { AddToList040( fileName, 0 );}
		private void AddToList050( string fileName ) { AddToList050( fileName, 0 );}
		private void AddToList041( string fileName ) { AddToList041( fileName, 0 );}

		/// <summary>
		/// The IF040, IF050 and IF041 lists follow the same insert-and-trim rule as AddToList030.
		/// </summary>
		private void AddToList040( string fileName, int index )
		{
			cmbType040.Items.Insert( index, fileName );
			if (cmbType040.Items.Count > m_NrOfRecentFiles)
				cmbType040.Items.RemoveAt( cmbType040.Items.Count-1 );
		}

		private void AddToList050( string fileName, int index )
		{
			cmbType050.Items.Insert( index, fileName );
			if (cmbType050.Items.Count > m_NrOfRecentFiles)
				cmbType050.Items.RemoveAt( cmbType050.Items.Count-1 );
		}
		private void AddToList041( string fileName, int index )
		{
			cmbType041.Items.Insert( index, fileName );
			if (cmbType041.Items.Count > m_NrOfRecentFiles)
				cmbType041.Items.RemoveAt( cmbType041.Items.Count-1 );
		}

		

		/// <summary>
		/// m_BootItem must be non-null. Checking a radio button raises its CheckedChanged event,
		/// which shows the matching combo box. The other buttons in the same group box are
		/// unchecked automatically and their boxes are hidden. Unknown types are shown as IF030;
		/// the item keeps its type, which is set after the handler has run.
		/// </summary>
		private void SetProcessorType( ProcessorType p )
		{
			switch ( p )
			{
				case ProcessorType.USB_IF040:
					radioProcTypeIF040.Checked = true;
					break;
				case ProcessorType.USB_IF050:
					radioProcTypeIF050.Checked = true;
					break;
				case ProcessorType.USB_IF041:
					radioProcTypeIF041.Checked = true;
					break;
				// The default label shares the IF030 branch, so any other type checks the IF030
				// button.
				default:
				case ProcessorType.USB_IF030:
					radioProcTypeIF030.Checked = true;
					break;

			}
			m_BootItem.ProcessorType = p;
		}

		#region Properties

		/// <summary>
		/// The getter returns the same object that the radio handlers and SetProcessorType update,
		/// so callers read the chosen type from it after the dialog closes.
		/// </summary>
		public BootItem BootItem
		{
			get
			{
				return m_BootItem;
			}
			set
			{	
				// Null leaves the previous item and the controls unchanged.
				if (value == null) return;

				m_BootItem = value;
				SetUpDataBindings( m_BootItem );
			}
		}
		
		/// <summary>
		/// The getter returns null when nothing is selected. In the setter, a known path is
		/// selected; an unknown one is added to the top of the list and selected, which may push
		/// out the oldest entry. Null is ignored.
		/// </summary>
		public string SelectedFileName030
		{
			get 
			{ 
				return (string)cmbType030.SelectedItem; 
			}
			set 
			{
				if (value != null)
				{
					if (cmbType030.Items.Contains( value ))
						cmbType030.SelectedItem = value; 
					else
					{
						AddToList030( value );       
						// The new path was inserted at index 0, so this selects it.
						cmbType030.SelectedIndex = 0;
					}
				}
			}
		}

		public string SelectedFileName040
		{ 
			get 
			{ 
				return (string)cmbType040.SelectedItem; 
			}
			set 
			{
				if (value != null)
				{
					if (cmbType040.Items.Contains( value ))
						cmbType040.SelectedItem = value; 
					else
					{
						AddToList040( value );       
						cmbType040.SelectedIndex = 0;
					}
				}
			}
		}

		/// <summary>
		/// Follows the same rules as SelectedFileName030, with the setter forwarding to
		/// SetSelectedFileName041.
		/// </summary>
		public string SelectedFileName041
		{ 
			get 
			{ 
				return (string)cmbType041.SelectedItem; 
			}
            set
            {
                SetSelectedFileName041(value);
            }
        }

		private void SetSelectedFileName041(string value)
		{
			if (value != null)
			{
				if (cmbType041.Items.Contains(value))
					cmbType041.SelectedItem = value;
				else
				{
					AddToList041(value);
					cmbType041.SelectedIndex = 0;
				}
			}
		}

		public string SelectedFileName050
		{ 
			get 
			{ 
				return (string)cmbType050.SelectedItem; 
			}
			set 
			{
				if (value != null)
				{
					if (cmbType050.Items.Contains( value ))
						cmbType050.SelectedItem = value; 
					else
					{
						AddToList050( value );       
						cmbType050.SelectedIndex = 0;
					}
				}
			}
		}

		/// <summary>
		/// Reads and writes the reset checkbox directly; setting it raises that box's
		/// CheckedChanged event.
		/// </summary>
		public bool ResetAtStartup
		{
			get { return chkResetEmbProc.Checked; }
			set { chkResetEmbProc.Checked = value; }
		}

		#endregion

        private void cmbType030_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_BootItem != null)
			{ }
		}

		private void cmbType040_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_BootItem != null)
			{ }
		}

		private void cmbType050_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_BootItem != null)
			{ }
		}

		/// <summary>
		/// Lets the user browse for an image for the checked processor type, offering .x files for
		/// IF030 and .bin files for the others. The chosen path goes to the top of that type's list
		/// and is selected. On Cancel nothing changes.
		/// </summary>
		private void btnOpenFile_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			if (radioProcTypeIF030.Checked)
				openFileDialog.Filter = "Artos files (*.x)|*.x|All files (*.*)|*.*";
			// If no radio button is checked, neither filter is set and nothing is added after the
			// dialog closes.
			if (radioProcTypeIF040.Checked || radioProcTypeIF041.Checked || radioProcTypeIF050.Checked)
				openFileDialog.Filter = "Nucleus files (*.bin)|*.bin|All files (*.*)|*.*";
	
			openFileDialog.FilterIndex = 0 ;
			// RestoreDirectory puts the process's current directory back after the dialog closes,
			// and the relative default paths from getDefaultXfile are resolved against that
			// directory.
			openFileDialog.RestoreDirectory = true ;

			if (openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				// The radio buttons in one group box exclude each other, so at most one of these
				// branches runs.
				if (radioProcTypeIF030.Checked)
				{
					AddToList030(openFileDialog.FileName);
					cmbType030.SelectedIndex = 0;
				}
				if (radioProcTypeIF040.Checked)
				{
					AddToList040(openFileDialog.FileName);
					cmbType040.SelectedIndex = 0;
				}
				if (radioProcTypeIF050.Checked)
				{
					AddToList050(openFileDialog.FileName);
					cmbType050.SelectedIndex = 0;
				}
				if (radioProcTypeIF041.Checked)
				{
					AddToList041(openFileDialog.FileName);
					cmbType041.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Runs both for the button being checked and for the one being unchecked in the same
		/// group. It shows or hides only its own list, and only the checked case writes the type
		/// into the item; the other three handlers follow this pattern.
		/// </summary>
		private void radioProcTypeIF030_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!((RadioButton)sender).Checked)
			{
				cmbType030.Visible = false;
			}
			else
			{
				cmbType030.Visible = true;
				if (m_BootItem != null)
					m_BootItem.ProcessorType = ProcessorType.USB_IF030;
			}
		}

		private void radioProcTypeIF040_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!((RadioButton)sender).Checked)
			{
				cmbType040.Visible = false;
			}
			else
			{
				cmbType040.Visible = true;
				if (m_BootItem != null)
					m_BootItem.ProcessorType = ProcessorType.USB_IF040;
			}
		}

		private void radioProcTypeIF041_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!((RadioButton)sender).Checked)
			{
				cmbType041.Visible = false;
			}
			else
			{
				cmbType041.Visible = true;
				if (m_BootItem != null)
					m_BootItem.ProcessorType = ProcessorType.USB_IF041;
			}
		}

		private void chkResetEmbProc_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_bUIUpdating)
				return;
		}

		private void chkForceBoot_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_bUIUpdating)
				return;
		}

		

		#region Overrides

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			// Gives the OK button the initial focus once the form loads.
			btnOK.Focus();
		}
		#endregion

        private void radioProcTypeIF050_CheckedChanged(object sender, System.EventArgs e)
        {
			if (!((RadioButton)sender).Checked)
			{
				cmbType050.Visible = false;
			}
			else
			{
				cmbType050.Visible = true;
				if (m_BootItem != null)
					m_BootItem.ProcessorType = ProcessorType.USB_IF050;
			}
        }
    }
}
