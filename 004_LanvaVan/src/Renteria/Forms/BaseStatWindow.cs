/*
 * A Windows Forms dialog that shows and edits the settings of one base stat object reached through
 * an HBaseStat handle. The constructor attaches the handle to the connection's function call
 * layer, creating a PGSTAT10 handle when none is given, and initializes the object once.
 * SetBaseStat then copies the object's state into the controls. Control events write changes back
 * to the object. The Configuration menu swaps in a new object of another module type, and closing
 * or disposing the form releases the handle.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.Renteria.Forms
{
    public class BaseStatWindow : Form
    {
        private System.ComponentModel.IContainer components;
        private GroupBox groupBox1;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private GroupBox groupBox2;
        private RadioButton radioButton3;
        private RadioButton radioButton4;
        private GroupBox groupBox3;
        private CheckBox chkCell;
        private CheckBox checkBox1;
        private CheckBox checkBox2;
        private GroupBox groupBox4;
        private CheckBox chkCellStatus;
        private Button btnRead;
        private CheckBox chkCurrentOverload;
        private GroupBox groupBox5;
        private DomainUpDown currUpDown;
        private MainMenu mainMenu1;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private MenuItem menuItem3;
        private MenuItem menuItem4;

        private IBasePgstat _baseStat = null;
        private HBaseStat _hbaseStat = null;
        /// <summary>
        /// Set only by the connection constructor, so it stays null when the parameterless
        /// constructor is used; the menu handlers pass it to every new BaseStat.
        /// </summary>
        private readonly Apk.FunctionCallLayer _fcl;

        public BaseStatWindow()
        {
            InitializeComponent();
        }

        public BaseStatWindow(HBaseStat hBaseStat, Apk.RenteriaConnection connection) : this()
        {
            _fcl = connection.Ast.Communication.FunctionCallLayer;
            _hbaseStat = hBaseStat;
            if (_hbaseStat == null)
            {
                // A PGSTAT10 default matches the designer, which starts with the Pgstat10 menu
                // item checked.
                _hbaseStat = new HBaseStat(RenteriaModule.PGSTAT10);
            }
            _hbaseStat.CreateOrAddRefEmbObject(_fcl);
            _baseStat = _hbaseStat.EObjectBase as IBasePgstat;
            // The object may already be initialized when an existing handle is passed in, so
            // Initialize runs only when needed.
            if (!_baseStat.IsInitialized)
            {
                _baseStat.Initialize();
            }
            SetBaseStat();
        }

        /// <summary>
        /// Setting Checked on the radio buttons, and SelectedItem on currUpDown, raises their
        /// change handlers, which write the same values back to _baseStat. The relay boxes use
        /// Click handlers, so refreshing them writes nothing.
        /// </summary>
        private void SetBaseStat()
        {
            radioButton1.Checked = _baseStat.Mode == Mode.Potentiostatic;
            radioButton2.Checked = _baseStat.Mode == Mode.Galvanostatic;
            radioButton3.Checked = _baseStat.Bandwidth == Bandwidth.High_Stability;
            radioButton4.Checked = _baseStat.Bandwidth == Bandwidth.High_Speed;
            checkBox1.Checked = _baseStat.CellRelayClosed;
            checkBox2.Checked = _baseStat.FeedBackRelayClosed;
            
            // fill CurrentRange & select item. 
            currUpDown.Items.Clear();
            currUpDown.Items.AddRange(_hbaseStat.CurrentRanges.ToList());
            currUpDown.SelectedItem = _baseStat.CurrentRange;

            // This keeps the menu check marks in step with the object's actual module type.
            SetUITypeModule(_baseStat.TypeBaseStat);
        }

        /// <summary>
        /// Dispose also calls ReleaseBaseStat, but the first call nulls _hbaseStat, so
        /// ReleaseConnection runs only once.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            ReleaseBaseStat();
            base.OnClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                
                ReleaseBaseStat();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Repeated calls are harmless because both fields are null after the first call.
        /// </summary>
        private void ReleaseBaseStat()
        {
            if (_hbaseStat != null)
            {
                _hbaseStat.ReleaseConnection();
            }
            _hbaseStat = null;
            _baseStat = null;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new GroupBox();
            this.radioButton1 = new RadioButton();
            this.radioButton2 = new RadioButton();
            this.groupBox2 = new GroupBox();
            this.radioButton3 = new RadioButton();
            this.radioButton4 = new RadioButton();
            this.groupBox3 = new GroupBox();
            this.checkBox1 = new CheckBox();
            this.chkCell = new CheckBox();
            this.checkBox2 = new CheckBox();
            this.groupBox4 = new GroupBox();
            this.btnRead = new Button();
            this.chkCellStatus = new CheckBox();
            this.chkCurrentOverload = new CheckBox();
            this.groupBox5 = new GroupBox();
            this.currUpDown = new DomainUpDown();
            this.mainMenu1 = new MainMenu(this.components);
            this.menuItem1 = new MenuItem();
            this.menuItem2 = new MenuItem();
            this.menuItem3 = new MenuItem();
            this.menuItem4 = new MenuItem();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButton1);
            this.groupBox1.Controls.Add(this.radioButton2);
            this.groupBox1.Location = new Point(6, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(87, 62);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Mode";
            // 
            // radioButton1
            // 
            this.radioButton1.Location = new Point(7, 16);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new Size(73, 20);
            this.radioButton1.TabIndex = 0;
            this.radioButton1.Text = "Pmode";
            this.radioButton1.CheckedChanged += new EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.Location = new Point(7, 36);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new Size(73, 21);
            this.radioButton2.TabIndex = 0;
            this.radioButton2.Text = "Gmode";
            this.radioButton2.CheckedChanged += new EventHandler(this.radioButton1_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.radioButton3);
            this.groupBox2.Controls.Add(this.radioButton4);
            this.groupBox2.Location = new Point(6, 62);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(87, 63);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "BandWidth";
            // 
            // radioButton3
            // 
            this.radioButton3.Location = new Point(7, 16);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new Size(73, 20);
            this.radioButton3.TabIndex = 0;
            this.radioButton3.Text = "HStab";
            this.radioButton3.CheckedChanged += new EventHandler(this.radioButton3_CheckedChanged);
            // 
            // radioButton4
            // 
            this.radioButton4.Location = new Point(7, 36);
            this.radioButton4.Name = "radioButton4";
            this.radioButton4.Size = new Size(73, 21);
            this.radioButton4.TabIndex = 0;
            this.radioButton4.Text = "HSpeed";
            this.radioButton4.CheckedChanged += new EventHandler(this.radioButton3_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.checkBox1);
            this.groupBox3.Controls.Add(this.chkCell);
            this.groupBox3.Controls.Add(this.checkBox2);
            this.groupBox3.Location = new Point(99, 0);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(100, 125);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Cell";
            // 
            // checkBox1
            // 
            this.checkBox1.CheckAlign = ContentAlignment.TopLeft;
            this.checkBox1.Location = new Point(9, 60);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new Size(80, 18);
            this.checkBox1.TabIndex = 3;
            this.checkBox1.Text = "Closed Cell relay";
            this.checkBox1.Click += new EventHandler(this.checkBox1_Click);
            // 
            // chkCell
            // 
            this.chkCell.Appearance = Appearance.Button;
            this.chkCell.FlatStyle = FlatStyle.System;
            this.chkCell.Location = new Point(30, 14);
            this.chkCell.Name = "chkCell";
            this.chkCell.Size = new Size(40, 35);
            this.chkCell.TabIndex = 2;
            this.chkCell.Text = "Cell";
            this.chkCell.TextAlign = ContentAlignment.MiddleCenter;
            this.chkCell.CheckedChanged += new EventHandler(this.chkCell_CheckedChanged);
            // 
            // checkBox2
            // 
            this.checkBox2.CheckAlign = ContentAlignment.TopLeft;
            this.checkBox2.Location = new Point(9, 94);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new Size(80, 16);
            this.checkBox2.TabIndex = 3;
            this.checkBox2.Text = "Closed FB relay";
            this.checkBox2.Click += new EventHandler(this.checkBox2_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.btnRead);
            this.groupBox4.Controls.Add(this.chkCellStatus);
            this.groupBox4.Controls.Add(this.chkCurrentOverload);
            this.groupBox4.Location = new Point(206, 0);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new Size(127, 69);
            this.groupBox4.TabIndex = 5;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Readings";
            // 
            // btnRead
            // 
            this.btnRead.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnRead.Location = new Point(101, 43);
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new Size(22, 20);
            this.btnRead.TabIndex = 1;
            this.btnRead.Text = "R";
            this.btnRead.Click += new EventHandler(this.btnRead_Click);
            // 
            // chkCellStatus
            // 
            this.chkCellStatus.Enabled = false;
            this.chkCellStatus.Location = new Point(7, 21);
            this.chkCellStatus.Name = "chkCellStatus";
            this.chkCellStatus.Size = new Size(113, 22);
            this.chkCellStatus.TabIndex = 0;
            this.chkCellStatus.Text = "Cell status";
            // 
            // chkCurrentOverload
            // 
            this.chkCurrentOverload.Enabled = false;
            this.chkCurrentOverload.Location = new Point(7, 41);
            this.chkCurrentOverload.Name = "chkCurrentOverload";
            this.chkCurrentOverload.Size = new Size(89, 21);
            this.chkCurrentOverload.TabIndex = 0;
            this.chkCurrentOverload.Text = "I ovl";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.currUpDown);
            this.groupBox5.Location = new Point(205, 69);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new Size(127, 56);
            this.groupBox5.TabIndex = 7;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "CurrentRange";
            // 
            // currUpDown
            // 
            this.currUpDown.Location = new Point(7, 21);
            this.currUpDown.Name = "currUpDown";
            this.currUpDown.Size = new Size(106, 20);
            this.currUpDown.TabIndex = 7;
            this.currUpDown.Text = "domainUpDown1";
            this.currUpDown.SelectedItemChanged += new EventHandler(this.currUpDown_SelectedItemChanged);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new MenuItem[] { this.menuItem1 });
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new MenuItem[] { this.menuItem2, this.menuItem3, this.menuItem4 });
            this.menuItem1.Text = "Configuration";
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 0;
            this.menuItem2.Text = "Pstat10";
            this.menuItem2.Click += new EventHandler(this.menuItem2_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Checked = true;
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "Pgstat10";
            this.menuItem3.Click += new EventHandler(this.menuItem3_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 2;
            this.menuItem4.Text = "µAutolab/ct797";
            this.menuItem4.Click += new EventHandler(this.menuItem4_Click);
            // 
            // BaseStatWindow
            // 
            this.AutoScaleBaseSize = new Size(5, 13);
            this.ClientSize = new Size(338, 129);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.Name = "BaseStatWindow";
            this.Text = "BaseStatWindow";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void chkCell_CheckedChanged(object sender, EventArgs e)
        {
            _baseStat.CellOn = chkCell.Checked;
            // Switching the cell may change the relays, so both relay boxes are re-read. Assigning
            // Checked does not raise their Click handlers.
            checkBox1.Checked = _baseStat.CellRelayClosed;
            checkBox2.Checked = _baseStat.FeedBackRelayClosed;
        }

        /// <summary>
        /// Both mode buttons share this handler, so it fires twice on a switch. Both calls read
        /// radioButton1, so they write the same mode.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton1.Checked)
                _baseStat.Mode = Mode.Potentiostatic;
            else
                _baseStat.Mode = Mode.Galvanostatic;
        }

        /// <summary>
        /// This is shared by both bandwidth buttons, on the same pattern as the mode handler.
        /// </summary>
        private void radioButton3_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton3.Checked)
                _baseStat.Bandwidth = Bandwidth.High_Stability;
            else
                _baseStat.Bandwidth = Bandwidth.High_Speed;
        }

        /// <summary>
        /// CheckBox toggles Checked before raising Click, so this reads the user's new state.
        /// Programmatic refreshes never reach it.
        /// </summary>
        private void checkBox1_Click(object sender, EventArgs e)
        {
            _baseStat.CellRelayClosed = checkBox1.Checked;
        }

        private void checkBox2_Click(object sender, EventArgs e)
        {
            _baseStat.FeedBackRelayClosed = checkBox2.Checked;
        }

        private void btnRead_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            ReadSettings();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Each reading has its own try block so one failure does not skip the other. On failure,
        /// the error message replaces that box's label and stays there.
        /// </summary>
        private void ReadSettings()
        {
            try
            {
                chkCellStatus.Checked = _baseStat.CellStatusOn;
            }
            catch (Exception ex)
            {
                chkCellStatus.Text = ex.Message;
            }
            try
            {
                chkCurrentOverload.Checked = _baseStat.CurrentOverloadOn;
            }
            catch (Exception ex)
            {
                chkCurrentOverload.Text = ex.Message;
            }
        }

        private void currUpDown_SelectedItemChanged(object sender, EventArgs e)
        {
            // The items are the values from _hbaseStat.CurrentRanges, so the cast matches what
            // SetBaseStat loaded.
            _baseStat.CurrentRange = (Utils.CurrentRange)currUpDown.SelectedItem;
        }

        /// <summary>
        /// All three items are cleared first; a type matching none of them leaves no item checked.
        /// </summary>
        private void SetUITypeModule(RenteriaModule type)
        {
            menuItem2.Checked = false;
            menuItem3.Checked = false;
            menuItem4.Checked = false;
            if (type == RenteriaModule.PSTAT10)
                menuItem2.Checked = true;
            if (type == RenteriaModule.PGSTAT10)
                menuItem3.Checked = true;
            if (type == RenteriaModule.PGSTAT797)
                menuItem4.Checked = true;
        }

        /// <summary>
        /// Choosing the module already in use does nothing. Otherwise the old handle is released
        /// before a new PSTAT10 object is created, initialized, connected to a new handle and shown
        /// by SetBaseStat.
        /// </summary>
        private void menuItem2_Click(object sender, EventArgs e)
        {
            if (menuItem2.Checked)
                return;
            ReleaseBaseStat();

            IBasePgstat newBaseStat = new BaseStat(RenteriaModule.PSTAT10, _fcl);
            newBaseStat.Initialize();

            _hbaseStat = new HBaseStat(RenteriaModule.PSTAT10);
            _hbaseStat.ConnectWithEmbObject(newBaseStat as EObjectBase);
            newBaseStat.Release();

            _baseStat = newBaseStat;
            SetBaseStat();
        }

        /// <summary>
        /// This follows the same release, create, connect and refresh order as menuItem2_Click, for
        /// PGSTAT10.
        /// </summary>
        private void menuItem3_Click(object sender, EventArgs e)
        {
            if (menuItem3.Checked)
                return;
            ReleaseBaseStat();

            IBasePgstat newBaseStat = new BaseStat(RenteriaModule.PGSTAT10, _fcl);
            newBaseStat.Initialize();

            _hbaseStat = new HBaseStat(RenteriaModule.PGSTAT10);
            _hbaseStat.ConnectWithEmbObject(newBaseStat as EObjectBase);
            newBaseStat.Release();

            _baseStat = newBaseStat;
            SetBaseStat();

        }

        /// <summary>
        /// This follows the same sequence for PGSTAT797.
        /// </summary>
        private void menuItem4_Click(object sender, EventArgs e)
        {
            if (menuItem4.Checked)
                return;
            ReleaseBaseStat();

            IBasePgstat newBaseStat = new BaseStat(RenteriaModule.PGSTAT797, _fcl);
            newBaseStat.Initialize();

            _hbaseStat = new HBaseStat(RenteriaModule.PGSTAT797);
            _hbaseStat.ConnectWithEmbObject(newBaseStat as EObjectBase);
            newBaseStat.Release();

            _baseStat = newBaseStat;
            SetBaseStat();
        }
    }
}
