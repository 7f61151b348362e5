/*
 * Edits the settings of a sample processor with up to two towers, in a WinForms control derived
 * from SettingsControlBase. The constructor builds the controls, fills the rack list from .mtrf
 * files, disables controls the hardware lacks, and then assigns Settings. OnSettingsChanged copies
 * table values into the controls, and OnSettingsRequested writes the controls back into a table,
 * replacing unparsable numbers with fixed fallbacks. ValidateSettings range-checks the same text
 * boxes and adds one message per bad field to the base result.
 */
using System.Windows.Forms;
using System.IO;

namespace LanvaVan.Communication.External
{
  public class SettingsControlSampleProcessor : SettingsControlBase
  {
    public SettingsControlSampleProcessor(Utils.Datastore.SettingsTable settings, bool singleTower, bool hasPerPump)
    {
      // Must run first: every control used below, cbRacks included, is created here, and accessing
      // them earlier would throw NullReferenceException.
      InitializeComponent();
      //
      SingleTower = singleTower;
      // Both flags are set before Settings is assigned, so anything that runs during that
      // assignment sees the values passed in here.
      HasPerPump = hasPerPump;
      //
      cbRacks.Items.Clear();
      // The relative path resolves against the current working directory. Directory.GetFiles
      // throws if the Velvivel folder is missing. The list is cleared first so repeated loading
      // adds no duplicates.
      foreach (var file in Directory.GetFiles(Path.Combine(".", "Velvivel"), "*.mtrf"))  //get all available rack data files
        cbRacks.Items.Add(Path.GetFileNameWithoutExtension(file)); //extract the rack name
      //
      if(SingleTower)groupBoxTower2.Enabled = false;                          //one SP has only one tower
      // The chained assignment disables both the peristaltic pump and injection valve checkboxes
      // with one false.
      if (!HasPerPump) cbPerPump.Enabled = cbInject.Enabled = false;          //only one SP has a per pump option
      // Assigned last, once the controls exist, the rack list is filled and the flags are set.
      Settings = settings;
    }
    //
    public bool SingleTower { get; set; }
    /// <summary>
    /// When false, the InjectValveActive and PerPumpActive keys are neither read nor written.
    /// </summary>
    public bool HasPerPump { get; set; }
    //
    protected override void OnSettingsChanged(Utils.Datastore.SettingsTable settings) //memory->UI
    {
      // Formatting through "{0}" turns a null value into an empty string instead of throwing.
      tbName.Text = string.Format("{0}", settings["Name"]);
      // The direct cast needs each flag stored as a boxed bool; a null or a value of another type
      // throws here.
      cbParallel.Checked = (bool)settings["ParallelOperation"];
      // Setting Text directly shows the stored name even if no file of that name was found in the
      // list.
      cbRacks.Text = string.Format("{0}", settings["RackDataFile"]);
      //
      cbActive.Checked = (bool)settings["Tower1Active"];
      tbLift.Text = string.Format("{0}", settings["Tower1LiftRate"]);
      tbShift.Text = string.Format("{0}", settings["Tower1ShiftRate"]);
      tbSwing.Text = string.Format("{0}", settings["Tower1SwingRate"]);
      tbLimit.Text = string.Format("{0}", settings["Tower1MaxPosition"]);
      tbWork.Text = string.Format("{0}", settings["Tower1WorkPosition"]);
      cbPumps.Checked = (bool)settings["Tower1PumpsActive"];
      cbValves.Checked = (bool)settings["Tower1ValvesActive"];
      cbStirrer.Checked = (bool)settings["Tower1StirrerActive"];
      // The two per-pump flags are read only on hardware that has them, so their keys need not
      // exist otherwise.
      if (HasPerPump)
      {
        cbInject.Checked = (bool)settings["InjectValveActive"];
        cbPerPump.Checked = (bool)settings["PerPumpActive"];
      }
      //
      cbActive1.Checked = (bool)settings["Tower2Active"];
      tbLift1.Text = string.Format("{0}", settings["Tower2LiftRate"]);
      tbShift1.Text = string.Format("{0}", settings["Tower2ShiftRate"]);
      tbSwing1.Text = string.Format("{0}", settings["Tower2SwingRate"]);
      tbLimit1.Text = string.Format("{0}", settings["Tower2MaxPosition"]);
      tbWork1.Text = string.Format("{0}", settings["Tower2WorkPosition"]);
      cbPumps1.Checked = (bool)settings["Tower2PumpsActive"];
      cbValves1.Checked = (bool)settings["Tower2ValvesActive"];
      cbStirrer1.Checked = (bool)settings["Tower2StirrerActive"];
    }
    //
    protected override void OnSettingsRequested(Utils.Datastore.SettingsTable settings) //UI->memory
    {
      settings["Name"] = tbName.Text;
      settings["ParallelOperation"] = cbParallel.Checked;
      settings["RackDataFile"] = cbRacks.Text;
      //
      int val = 3;
      settings["Tower1Active"] = cbActive.Checked;
      // Unparsable text stores the fallback, so "abc" gives 3. Parsed values are not range-checked
      // here, so "99" is stored as 99; only ValidateSettings rejects it.
      settings["Tower1LiftRate"] = int.TryParse(tbLift.Text, out val) ? val : 3;
      settings["Tower1ShiftRate"] = int.TryParse(tbShift.Text, out val) ? val : 3;
      // Fallbacks are 3 for lift and shift, 10 for swing and 100 for both positions; each lies
      // inside its range in ValidateSettings.
      settings["Tower1SwingRate"] = int.TryParse(tbSwing.Text, out val) ? val : 10;
      settings["Tower1MaxPosition"] = int.TryParse(tbLimit.Text, out val) ? val : 100;
      settings["Tower1WorkPosition"] = int.TryParse(tbWork.Text, out val) ? val : 100;
      settings["Tower1PumpsActive"] = cbPumps.Checked;
      settings["Tower1ValvesActive"] = cbValves.Checked;
      settings["Tower1StirrerActive"] = cbStirrer.Checked;
      if (HasPerPump)
      {
        settings["InjectValveActive"] = cbInject.Checked;
        settings["PerPumpActive"] = cbPerPump.Checked;
      }
      //
      settings["Tower2Active"] = cbActive1.Checked;
      settings["Tower2LiftRate"] = int.TryParse(tbLift1.Text, out val) ? val : 3;
      settings["Tower2ShiftRate"] = int.TryParse(tbShift1.Text, out val) ? val : 3;
      settings["Tower2SwingRate"] = int.TryParse(tbSwing1.Text, out val) ? val : 10;
      settings["Tower2MaxPosition"] = int.TryParse(tbLimit1.Text, out val) ? val : 100;
      settings["Tower2WorkPosition"] = int.TryParse(tbWork1.Text, out val) ? val : 100;
      settings["Tower2PumpsActive"] = cbPumps1.Checked;
      settings["Tower2ValvesActive"] = cbValves1.Checked;
      settings["Tower2StirrerActive"] = cbStirrer1.Checked;
    }
    //
    public override string ValidateSettings()
    {
      // Messages are appended to the base result, so base errors come first.
      string errorMessage = base.ValidateSettings();
      //
      if (string.IsNullOrEmpty(tbName.Text) || string.IsNullOrWhiteSpace(tbName.Text))
        errorMessage += string.Format("\n\r {0} is invalid", labelName.Text);
      //
      int val = 3;
      // Bounds are inclusive and match the label text: "25" passes, "26" fails, and "abc" fails
      // because TryParse returns false.
      if (!int.TryParse(tbLift.Text, out val) || val < 3 || val > 25)
        errorMessage += string.Format("\n\r{0} is invalid (tower 1)", labelLift.Text);
      if (!int.TryParse(tbShift.Text, out val) || val < 3 || val > 20)
        errorMessage += string.Format("\n\r{0} is invalid (tower 1)", labelShift.Text);
      if (!int.TryParse(tbSwing.Text, out val) || val < 10 || val > 55)
        errorMessage += string.Format("\n\r{0} is invalid (tower 1)", labelSwing.Text);
      // Position limit and work position are each checked against 0..235 independently.
      if (!int.TryParse(tbLimit.Text, out val) || val < 0 || val > 235)
        errorMessage += string.Format("\n\r{0} is invalid (tower 1)", labelLimit.Text);
      if (!int.TryParse(tbWork.Text, out val) || val < 0 || val > 235)
        errorMessage += string.Format("\n\r{0} is invalid (tower 1)", labelWork.Text);
      //
      if (!int.TryParse(tbLift1.Text, out val) || val < 3 || val > 25)
        errorMessage += string.Format("\n\r{0} is invalid (tower 2)", labelLift1.Text);
      // Tower 2 is checked even when its group is disabled, so bad values there still produce
      // messages.
      if (!int.TryParse(tbShift1.Text, out val) || val < 3 || val > 20)
        errorMessage += string.Format("\n\r{0} is invalid (tower 2)", labelShift1.Text);
      if (!int.TryParse(tbSwing1.Text, out val) || val < 10 || val > 55)
        errorMessage += string.Format("\n\r{0} is invalid (tower 2)", labelSwing1.Text);
      if (!int.TryParse(tbLimit1.Text, out val) || val < 0 || val > 235)
        errorMessage += string.Format("\n\r{0} is invalid (tower 2)", labelLimit1.Text);
      if (!int.TryParse(tbWork1.Text, out val) || val < 0 || val > 235)
        errorMessage += string.Format("\n\r{0} is invalid (tower 2)", labelWork1.Text);
      // Each failed field adds its own line, so two bad fields give two "is invalid" lines naming
      // the label and tower.
      return errorMessage;
    }

    #region Component Designer generated code

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // components is never assigned in InitializeComponent, so it stays null and only the base
      // disposal runs.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.tbName = new System.Windows.Forms.TextBox();
      this.labelName = new System.Windows.Forms.Label();
      this.labelRackFile = new System.Windows.Forms.Label();
      this.groupBoxTower1 = new System.Windows.Forms.GroupBox();
      this.cbActive = new System.Windows.Forms.CheckBox();
      this.tbLimit = new System.Windows.Forms.TextBox();
      this.tbWork = new System.Windows.Forms.TextBox();
      this.labelLimit = new System.Windows.Forms.Label();
      this.labelWork = new System.Windows.Forms.Label();
      this.cbValves = new System.Windows.Forms.CheckBox();
      this.cbPumps = new System.Windows.Forms.CheckBox();
      this.cbInject = new System.Windows.Forms.CheckBox();
      this.cbPerPump = new System.Windows.Forms.CheckBox();
      this.cbStirrer = new System.Windows.Forms.CheckBox();
      this.tbSwing = new System.Windows.Forms.TextBox();
      this.tbShift = new System.Windows.Forms.TextBox();
      this.labelSwing = new System.Windows.Forms.Label();
      this.labelShift = new System.Windows.Forms.Label();
      this.tbLift = new System.Windows.Forms.TextBox();
      this.labelLift = new System.Windows.Forms.Label();
      this.cbParallel = new System.Windows.Forms.CheckBox();
      this.cbRacks = new System.Windows.Forms.ComboBox();
      this.groupBox = new System.Windows.Forms.GroupBox();
      this.groupBoxTower2 = new System.Windows.Forms.GroupBox();
      this.cbActive1 = new System.Windows.Forms.CheckBox();
      this.tbLimit1 = new System.Windows.Forms.TextBox();
      this.tbWork1 = new System.Windows.Forms.TextBox();
      this.labelLimit1 = new System.Windows.Forms.Label();
      this.labelWork1 = new System.Windows.Forms.Label();
      this.cbValves1 = new System.Windows.Forms.CheckBox();
      this.cbPumps1 = new System.Windows.Forms.CheckBox();
      this.cbStirrer1 = new System.Windows.Forms.CheckBox();
      this.tbSwing1 = new System.Windows.Forms.TextBox();
      this.tbShift1 = new System.Windows.Forms.TextBox();
      this.labelSwing1 = new System.Windows.Forms.Label();
      this.labelShift1 = new System.Windows.Forms.Label();
      this.tbLift1 = new System.Windows.Forms.TextBox();
      this.labelLift1 = new System.Windows.Forms.Label();
      this.groupBoxTower1.SuspendLayout();
      this.groupBox.SuspendLayout();
      this.groupBoxTower2.SuspendLayout();
      this.SuspendLayout();
      // 
      // tbName
      // 
      this.tbName.Location = new System.Drawing.Point(220, 19);
      this.tbName.Name = "tbName";
      this.tbName.Size = new System.Drawing.Size(100, 20);
      this.tbName.TabIndex = 1;
      // 
      // labelName
      // 
      this.labelName.AutoSize = true;
      this.labelName.Location = new System.Drawing.Point(6, 22);
      this.labelName.Name = "labelName";
      this.labelName.Size = new System.Drawing.Size(35, 13);
      this.labelName.TabIndex = 0;
      this.labelName.Text = "Name";
      // 
      // labelRackFile
      // 
      this.labelRackFile.AutoSize = true;
      this.labelRackFile.Location = new System.Drawing.Point(6, 48);
      this.labelRackFile.Name = "labelRackFile";
      this.labelRackFile.Size = new System.Drawing.Size(56, 13);
      this.labelRackFile.TabIndex = 0;
      this.labelRackFile.Text = "Rack type";
      // 
      // groupBoxTower1
      // 
      this.groupBoxTower1.Controls.Add(this.cbActive);
      this.groupBoxTower1.Controls.Add(this.tbLimit);
      this.groupBoxTower1.Controls.Add(this.tbWork);
      this.groupBoxTower1.Controls.Add(this.labelLimit);
      this.groupBoxTower1.Controls.Add(this.labelWork);
      this.groupBoxTower1.Controls.Add(this.cbValves);
      this.groupBoxTower1.Controls.Add(this.cbPumps);
      this.groupBoxTower1.Controls.Add(this.cbInject);
      this.groupBoxTower1.Controls.Add(this.cbPerPump);
      this.groupBoxTower1.Controls.Add(this.cbStirrer);
      this.groupBoxTower1.Controls.Add(this.tbSwing);
      this.groupBoxTower1.Controls.Add(this.tbShift);
      this.groupBoxTower1.Controls.Add(this.labelSwing);
      this.groupBoxTower1.Controls.Add(this.labelShift);
      this.groupBoxTower1.Controls.Add(this.tbLift);
      this.groupBoxTower1.Controls.Add(this.labelLift);
      this.groupBoxTower1.Location = new System.Drawing.Point(0, 86);
      this.groupBoxTower1.Name = "groupBoxTower1";
      this.groupBoxTower1.Size = new System.Drawing.Size(480, 170);
      this.groupBoxTower1.TabIndex = 2;
      this.groupBoxTower1.TabStop = false;
      this.groupBoxTower1.Text = "Tower 1 settings";
      // 
      // cbActive
      // 
      this.cbActive.AutoSize = true;
      this.cbActive.Location = new System.Drawing.Point(9, 20);
      this.cbActive.Name = "cbActive";
      this.cbActive.Size = new System.Drawing.Size(56, 17);
      this.cbActive.TabIndex = 16;
      this.cbActive.Text = "Active";
      this.cbActive.UseVisualStyleBackColor = true;
      // 
      // tbLimit
      // 
      this.tbLimit.Location = new System.Drawing.Point(220, 143);
      this.tbLimit.Name = "tbLimit";
      this.tbLimit.Size = new System.Drawing.Size(60, 20);
      this.tbLimit.TabIndex = 15;
      // 
      // tbWork
      // 
      this.tbWork.Location = new System.Drawing.Point(220, 117);
      this.tbWork.Name = "tbWork";
      this.tbWork.Size = new System.Drawing.Size(60, 20);
      this.tbWork.TabIndex = 13;
      // 
      // labelLimit
      // 
      this.labelLimit.AutoSize = true;
      this.labelLimit.Location = new System.Drawing.Point(6, 146);
      this.labelLimit.Name = "labelLimit";
      this.labelLimit.Size = new System.Drawing.Size(135, 13);
      this.labelLimit.TabIndex = 14;
      this.labelLimit.Text = "Position limit (0mm..235mm)";
      // 
      // labelWork
      // 
      this.labelWork.AutoSize = true;
      this.labelWork.Location = new System.Drawing.Point(6, 120);
      this.labelWork.Name = "labelWork";
      this.labelWork.Size = new System.Drawing.Size(143, 13);
      this.labelWork.TabIndex = 12;
      this.labelWork.Text = "Work position (0mm..235mm)";
      // 
      // cbValves
      // 
      this.cbValves.AutoSize = true;
      this.cbValves.Location = new System.Drawing.Point(350, 67);
      this.cbValves.Name = "cbValves";
      this.cbValves.Size = new System.Drawing.Size(58, 17);
      this.cbValves.TabIndex = 11;
      this.cbValves.Text = "Valves";
      this.cbValves.UseVisualStyleBackColor = true;
      // 
      // cbPumps
      // 
      this.cbPumps.AutoSize = true;
      this.cbPumps.Location = new System.Drawing.Point(350, 41);
      this.cbPumps.Name = "cbPumps";
      this.cbPumps.Size = new System.Drawing.Size(58, 17);
      this.cbPumps.TabIndex = 10;
      this.cbPumps.Text = "Pumps";
      this.cbPumps.UseVisualStyleBackColor = true;
      // 
      // cbInject
      // 
      this.cbInject.AutoSize = true;
      this.cbInject.Location = new System.Drawing.Point(350, 145);
      this.cbInject.Name = "cbInject";
      this.cbInject.Size = new System.Drawing.Size(95, 17);
      this.cbInject.TabIndex = 9;
      this.cbInject.Text = "Injection valve";
      this.cbInject.UseVisualStyleBackColor = true;
      // 
      // cbPerPump
      // 
      this.cbPerPump.AutoSize = true;
      this.cbPerPump.Location = new System.Drawing.Point(350, 119);
      this.cbPerPump.Name = "cbPerPump";
      this.cbPerPump.Size = new System.Drawing.Size(100, 17);
      this.cbPerPump.TabIndex = 8;
      this.cbPerPump.Text = "Peristaltic pump";
      this.cbPerPump.UseVisualStyleBackColor = true;
      // 
      // cbStirrer
      // 
      this.cbStirrer.AutoSize = true;
      this.cbStirrer.Location = new System.Drawing.Point(350, 93);
      this.cbStirrer.Name = "cbStirrer";
      this.cbStirrer.Size = new System.Drawing.Size(53, 17);
      this.cbStirrer.TabIndex = 7;
      this.cbStirrer.Text = "Stirrer";
      this.cbStirrer.UseVisualStyleBackColor = true;
      // 
      // tbSwing
      // 
      this.tbSwing.Location = new System.Drawing.Point(220, 91);
      this.tbSwing.Name = "tbSwing";
      this.tbSwing.Size = new System.Drawing.Size(60, 20);
      this.tbSwing.TabIndex = 5;
      // 
      // tbShift
      // 
      this.tbShift.Location = new System.Drawing.Point(220, 65);
      this.tbShift.Name = "tbShift";
      this.tbShift.Size = new System.Drawing.Size(60, 20);
      this.tbShift.TabIndex = 3;
      // 
      // labelSwing
      // 
      this.labelSwing.AutoSize = true;
      this.labelSwing.Location = new System.Drawing.Point(6, 94);
      this.labelSwing.Name = "labelSwing";
      this.labelSwing.Size = new System.Drawing.Size(136, 13);
      this.labelSwing.TabIndex = 4;
      this.labelSwing.Text = "Swing rate (10 °/s - 55 °/s) ";
      // 
      // labelShift
      // 
      this.labelShift.AutoSize = true;
      this.labelShift.Location = new System.Drawing.Point(6, 68);
      this.labelShift.Name = "labelShift";
      this.labelShift.Size = new System.Drawing.Size(119, 13);
      this.labelShift.TabIndex = 2;
      this.labelShift.Text = "Shift rate (3 °/s - 20 °/s)";
      // 
      // tbLift
      // 
      this.tbLift.Location = new System.Drawing.Point(220, 39);
      this.tbLift.Name = "tbLift";
      this.tbLift.Size = new System.Drawing.Size(60, 20);
      this.tbLift.TabIndex = 1;
      // 
      // labelLift
      // 
      this.labelLift.AutoSize = true;
      this.labelLift.Location = new System.Drawing.Point(6, 42);
      this.labelLift.Name = "labelLift";
      this.labelLift.Size = new System.Drawing.Size(136, 13);
      this.labelLift.TabIndex = 0;
      this.labelLift.Text = "Lift rate (3 mm/s - 25 mm/s)";
      // 
      // cbParallel
      // 
      this.cbParallel.AutoSize = true;
      this.cbParallel.Location = new System.Drawing.Point(350, 21);
      this.cbParallel.Name = "cbParallel";
      this.cbParallel.Size = new System.Drawing.Size(109, 17);
      this.cbParallel.TabIndex = 3;
      this.cbParallel.Text = "Parallel execution";
      this.cbParallel.UseVisualStyleBackColor = true;
      // 
      // cbRacks
      // 
      this.cbRacks.FormattingEnabled = true;
      this.cbRacks.Location = new System.Drawing.Point(220, 45);
      this.cbRacks.Name = "cbRacks";
      this.cbRacks.Size = new System.Drawing.Size(100, 21);
      this.cbRacks.TabIndex = 4;
      // 
      // groupBox
      // 
      this.groupBox.Controls.Add(this.labelName);
      this.groupBox.Controls.Add(this.cbParallel);
      this.groupBox.Controls.Add(this.cbRacks);
      this.groupBox.Controls.Add(this.tbName);
      this.groupBox.Controls.Add(this.labelRackFile);
      this.groupBox.Location = new System.Drawing.Point(0, 3);
      this.groupBox.Name = "groupBox";
      this.groupBox.Size = new System.Drawing.Size(480, 77);
      this.groupBox.TabIndex = 5;
      this.groupBox.TabStop = false;
      // 
      // groupBoxTower2
      // 
      this.groupBoxTower2.Controls.Add(this.cbActive1);
      this.groupBoxTower2.Controls.Add(this.tbLimit1);
      this.groupBoxTower2.Controls.Add(this.tbWork1);
      this.groupBoxTower2.Controls.Add(this.labelLimit1);
      this.groupBoxTower2.Controls.Add(this.labelWork1);
      this.groupBoxTower2.Controls.Add(this.cbValves1);
      this.groupBoxTower2.Controls.Add(this.cbPumps1);
      this.groupBoxTower2.Controls.Add(this.cbStirrer1);
      this.groupBoxTower2.Controls.Add(this.tbSwing1);
      this.groupBoxTower2.Controls.Add(this.tbShift1);
      this.groupBoxTower2.Controls.Add(this.labelSwing1);
      this.groupBoxTower2.Controls.Add(this.labelShift1);
      this.groupBoxTower2.Controls.Add(this.tbLift1);
      this.groupBoxTower2.Controls.Add(this.labelLift1);
      this.groupBoxTower2.Location = new System.Drawing.Point(0, 262);
      this.groupBoxTower2.Name = "groupBoxTower2";
      this.groupBoxTower2.Size = new System.Drawing.Size(480, 170);
      this.groupBoxTower2.TabIndex = 6;
      this.groupBoxTower2.TabStop = false;
      this.groupBoxTower2.Text = "Tower 2 settings";
      // 
      // cbActive1
      // 
      this.cbActive1.AutoSize = true;
      this.cbActive1.Location = new System.Drawing.Point(9, 19);
      this.cbActive1.Name = "cbActive1";
      this.cbActive1.Size = new System.Drawing.Size(56, 17);
      this.cbActive1.TabIndex = 16;
      this.cbActive1.Text = "Active";
      this.cbActive1.UseVisualStyleBackColor = true;
      // 
      // tbLimit1
      // 
      this.tbLimit1.Location = new System.Drawing.Point(220, 142);
      this.tbLimit1.Name = "tbLimit1";
      this.tbLimit1.Size = new System.Drawing.Size(60, 20);
      this.tbLimit1.TabIndex = 15;
      // 
      // tbWork1
      // 
      this.tbWork1.Location = new System.Drawing.Point(220, 116);
      this.tbWork1.Name = "tbWork1";
      this.tbWork1.Size = new System.Drawing.Size(60, 20);
      this.tbWork1.TabIndex = 13;
      // 
      // labelLimit1
      // 
      this.labelLimit1.AutoSize = true;
      this.labelLimit1.Location = new System.Drawing.Point(6, 145);
      this.labelLimit1.Name = "labelLimit1";
      this.labelLimit1.Size = new System.Drawing.Size(135, 13);
      this.labelLimit1.TabIndex = 14;
      this.labelLimit1.Text = "Position limit (0mm..235mm)";
      // 
      // labelWork1
      // 
      this.labelWork1.AutoSize = true;
      this.labelWork1.Location = new System.Drawing.Point(6, 119);
      this.labelWork1.Name = "labelWork1";
      this.labelWork1.Size = new System.Drawing.Size(143, 13);
      this.labelWork1.TabIndex = 12;
      this.labelWork1.Text = "Work position (0mm..235mm)";
      // 
      // cbValves1
      // 
      this.cbValves1.AutoSize = true;
      this.cbValves1.Location = new System.Drawing.Point(350, 66);
      this.cbValves1.Name = "cbValves1";
      this.cbValves1.Size = new System.Drawing.Size(58, 17);
      this.cbValves1.TabIndex = 11;
      this.cbValves1.Text = "Valves";
      this.cbValves1.UseVisualStyleBackColor = true;
      // 
      // cbPumps1
      // 
      this.cbPumps1.AutoSize = true;
      this.cbPumps1.Location = new System.Drawing.Point(350, 40);
      this.cbPumps1.Name = "cbPumps1";
      this.cbPumps1.Size = new System.Drawing.Size(58, 17);
      this.cbPumps1.TabIndex = 10;
      this.cbPumps1.Text = "Pumps";
      this.cbPumps1.UseVisualStyleBackColor = true;
      // 
      // cbStirrer1
      // 
      this.cbStirrer1.AutoSize = true;
      this.cbStirrer1.Location = new System.Drawing.Point(350, 92);
      this.cbStirrer1.Name = "cbStirrer1";
      this.cbStirrer1.Size = new System.Drawing.Size(53, 17);
      this.cbStirrer1.TabIndex = 7;
      this.cbStirrer1.Text = "Stirrer";
      this.cbStirrer1.UseVisualStyleBackColor = true;
      // 
      // tbSwing1
      // 
      this.tbSwing1.Location = new System.Drawing.Point(220, 90);
      this.tbSwing1.Name = "tbSwing1";
      this.tbSwing1.Size = new System.Drawing.Size(60, 20);
      this.tbSwing1.TabIndex = 5;
      // 
      // tbShift1
      // 
      this.tbShift1.Location = new System.Drawing.Point(220, 64);
      this.tbShift1.Name = "tbShift1";
      this.tbShift1.Size = new System.Drawing.Size(60, 20);
      this.tbShift1.TabIndex = 3;
      // 
      // labelSwing1
      // 
      this.labelSwing1.AutoSize = true;
      this.labelSwing1.Location = new System.Drawing.Point(6, 93);
      this.labelSwing1.Name = "labelSwing1";
      this.labelSwing1.Size = new System.Drawing.Size(136, 13);
      this.labelSwing1.TabIndex = 4;
      this.labelSwing1.Text = "Swing rate (10 °/s - 55 °/s) ";
      // 
      // labelShift1
      // 
      this.labelShift1.AutoSize = true;
      this.labelShift1.Location = new System.Drawing.Point(6, 67);
      this.labelShift1.Name = "labelShift1";
      this.labelShift1.Size = new System.Drawing.Size(119, 13);
      this.labelShift1.TabIndex = 2;
      this.labelShift1.Text = "Shift rate (3 °/s - 20 °/s)";
      // 
      // tbLift1
      // 
      this.tbLift1.Location = new System.Drawing.Point(220, 38);
      this.tbLift1.Name = "tbLift1";
      this.tbLift1.Size = new System.Drawing.Size(60, 20);
      this.tbLift1.TabIndex = 1;
      // 
      // labelLift1
      // 
      this.labelLift1.AutoSize = true;
      this.labelLift1.Location = new System.Drawing.Point(6, 41);
      this.labelLift1.Name = "labelLift1";
      this.labelLift1.Size = new System.Drawing.Size(136, 13);
      this.labelLift1.TabIndex = 0;
      this.labelLift1.Text = "Lift rate (3 mm/s - 25 mm/s)";
      // 
      // SettingsControlSampleProcessor
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.groupBoxTower2);
      this.Controls.Add(this.groupBox);
      this.Controls.Add(this.groupBoxTower1);
      this.Name = "SettingsControlSampleProcessor";
      this.groupBoxTower1.ResumeLayout(false);
      this.groupBoxTower1.PerformLayout();
      this.groupBox.ResumeLayout(false);
      this.groupBox.PerformLayout();
      this.groupBoxTower2.ResumeLayout(false);
      this.groupBoxTower2.PerformLayout();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Only read by Dispose.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TextBox tbName;
    private System.Windows.Forms.Label labelName;
    private System.Windows.Forms.Label labelRackFile;
    private System.Windows.Forms.GroupBox groupBoxTower1;
    private System.Windows.Forms.TextBox tbSwing;
    private System.Windows.Forms.TextBox tbShift;
    private System.Windows.Forms.Label labelSwing;
    private System.Windows.Forms.Label labelShift;
    private System.Windows.Forms.TextBox tbLift;
    private System.Windows.Forms.Label labelLift;
    private System.Windows.Forms.CheckBox cbValves;
    private System.Windows.Forms.CheckBox cbPumps;
    /// <summary>
    /// The injection and peristaltic pump checkboxes exist on the tower 1 group only; tower 2 has
    /// no counterparts.
    /// </summary>
    private System.Windows.Forms.CheckBox cbInject;
    private System.Windows.Forms.CheckBox cbPerPump;
    private System.Windows.Forms.CheckBox cbStirrer;
    private System.Windows.Forms.CheckBox cbParallel;
    private System.Windows.Forms.ComboBox cbRacks;
    private System.Windows.Forms.TextBox tbLimit;
    private System.Windows.Forms.TextBox tbWork;
    private System.Windows.Forms.Label labelLimit;
    private System.Windows.Forms.Label labelWork;
    private System.Windows.Forms.CheckBox cbActive;
    private System.Windows.Forms.GroupBox groupBox;
    private System.Windows.Forms.GroupBox groupBoxTower2;
    /// <summary>
    /// Fields ending in 1 belong to the tower 2 group and mirror the tower 1 fields above.
    /// </summary>
    private System.Windows.Forms.CheckBox cbActive1;
    private System.Windows.Forms.TextBox tbLimit1;
    private System.Windows.Forms.TextBox tbWork1;
    private System.Windows.Forms.Label labelLimit1;
    private System.Windows.Forms.Label labelWork1;
    private System.Windows.Forms.CheckBox cbValves1;
    private System.Windows.Forms.CheckBox cbPumps1;
    private System.Windows.Forms.CheckBox cbStirrer1;
    private System.Windows.Forms.TextBox tbSwing1;
    private System.Windows.Forms.TextBox tbShift1;
    private System.Windows.Forms.Label labelSwing1;
    private System.Windows.Forms.Label labelShift1;
    private System.Windows.Forms.TextBox tbLift1;
    private System.Windows.Forms.Label labelLift1;
    #endregion
  }
}
