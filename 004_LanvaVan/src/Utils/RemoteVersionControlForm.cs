/*
 * Builds an update-check dialog that lists version entries as stacked labels above an OK button. A
 * caller may first call UseDisplayVersion, then calls Fill. Fill adds, in order: a tester banner
 * for non-production roles, the message, one line per version entry, and, if asked, the notes.
 * Each AddText call appends one control to FillPanel, which flows top-down without wrapping, so
 * call order is display order. An entry that can be downloaded or shown, and is not a new main
 * release, becomes a link that opens its path. Launching a path ending in "exe" closes the dialog
 * with Abort.
 */
using System.Windows.Forms;

namespace LanvaVan.Utils
{
  public class RemoteVersionControlForm : Form
  {
    /// <summary>
    /// Optional override for the running version shown in the banner; it only takes effect if set
    /// before Fill.
    /// </summary>
    private string _displayVersion;

    public RemoteVersionControlForm()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Fills the specified MSG.
    /// </summary>
    /// <param name="msg">The MSG.</param>
    /// <param name="rvc">The rvc.</param>
    /// <param name="showCurrentVersion">if set to <c>true</c> [show current version].</param>
    /// <param name="showNotes">if set to <c>true</c> [show notes].</param>
    public void Fill(string msg, RemoteVersionControl rvc,
      bool showCurrentVersion, bool showNotes)
    {
      if (rvc.Role != RemoteVersionControl.RoleNames.Production)
      {
        // A null or empty override falls back to rvc.VersionCurrentRunningApplication.
        var runningVersion = _displayVersion;
        if (string.IsNullOrEmpty(runningVersion))
        {
          runningVersion = rvc.VersionCurrentRunningApplication.ToString();
        }

        // When the release level equals Last, the level word is left out: "running 2.1" instead of
        // "running <level> 2.1".
        if (rvc.GetReleaseLevel() ==
            RemoteVersionControl.RoleNames.Last)
        {
          AddText("You are a " + rvc.Role + "-tester, running " + runningVersion);
        }
        else
        {
          AddText("You are a " + rvc.Role + "-tester, running " +
                  rvc.GetReleaseLevel() + " " + runningVersion);
        }

        AddText(string.Empty);
      }

      AddText(msg);
      // All version lines are added in a first pass and all notes in a second pass, so every note
      // appears below the full list of versions.
      for (var i = 0; i < rvc.Count; i++)
      {
        AddText(rvc[i]);
      }

      var cvd = rvc.GetCurrentVersionData();
      if (showNotes)
      {
        // Notes for the current version need both flags and existing data, and they come before
        // the entries' notes.
        if ((showCurrentVersion) && (cvd != null))
        {
          doNotes(cvd);
        }

        for (var i = 0; i < rvc.Count; i++)
        {
          doNotes(rvc[i]);
        }
      }
    }

    /// <summary>
    /// Adds the notes of the specified version data.
    /// </summary>
    /// <param name="data">The data.</param>
    private void doNotes(VersionData data)
    {
      // Null data or a null Notes array adds nothing. Otherwise a blank line separates the group,
      // and each note is added in small style.
      if ((data != null) && (data.Notes != null))
      {
        AddText("");
        for (var j = 0; j < data.Notes.Length; j++)
        {
          AddText(data.Notes[j], true);
        }
      }
    }

    /// <summary>
    /// Adds the text.
    /// </summary>
    /// <param name="text">The text.</param>
    public void AddText(string text)
    {
      AddText(text, false);
    }

    /// <summary>
    /// Adds the text.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="small">if set to <c>true</c> [small].</param>
    public void AddText(string text, bool small)
    {
      var l = new Label { AutoSize = true, Text = text };
      if (!small)
      {
        // Normal text is 1.25 times the default font size. Small text keeps the default size and
        // is indented 8 pixels on each side.
        l.Font = new System.Drawing.Font(l.Font.FontFamily, l.Font.Size*1.25f);
      }
      else
      {
        l.Padding = new Padding(8, 0, 8, 0);
      }

      FillPanel.Controls.AddRange(new Control[] { l });
    }

    public void AddText(VersionData VersionData)
    {
      // An empty Path, an entry that is neither download nor show, or a new main release all fall
      // through to the plain label at the end.
      if (VersionData.Path != string.Empty)
      {
        if (VersionData.IsDownload() || VersionData.IsShow())
        {
          if (!VersionData.IsNewMainRelease())
          {
            var l = new LinkLabel();
            l.AutoSize = true;
            l.DisabledLinkColor = System.Drawing.Color.Red;
            l.VisitedLinkColor = System.Drawing.Color.Blue;
            l.LinkBehavior = LinkBehavior.AlwaysUnderline;
            l.LinkColor = System.Drawing.Color.Red;
            l.Font = new System.Drawing.Font(
              l.Font.FontFamily, l.Font.Size*1.25f);
            l.TabIndex = 0;
            l.TabStop = false;
            // The handler uses this name to find link labels with Controls.Find.
            l.Name = "LinkLine";
            l.LinkClicked +=
              new LinkLabelLinkClickedEventHandler(linkLabel1_LinkClicked);
            var versionText = GetVersionText(VersionData);
            l.Text = versionText;
            if (VersionData.IsShow())
            {
              l.Text += " (website)";
              // Only the word inside the parentheses is clickable. The start is versionText.Length
              // + 2, which skips the space and the opening parenthesis, and 7 is the length of
              // "website". For example, a 15-character versionText gives a link over characters 17
              // to 23.
              l.LinkArea = new LinkArea(versionText.Length + 2, 7);
              l.Links[0].LinkData = VersionData.Path;
            }
            else
            {
              l.Text += " (download)";
              // Same layout as above, with a length of 8 for "download".
              l.LinkArea = new LinkArea(versionText.Length + 2, 8);
              l.Links[0].LinkData = VersionData.Path;
            }

            var tp = new ToolTip
            {
              AutoPopDelay = 5000,
              InitialDelay = 100,
              ReshowDelay = 500,
              ShowAlways = true
            };
            tp.SetToolTip(l, VersionData.Path);
            FillPanel.Controls.AddRange(new Control[] { l });
            // Returning here keeps the plain-label fallback below from adding a second line for
            // the same entry.
            return;
          }
        }
      }

      AddText(GetVersionText(VersionData));
    }

    /// <summary>
    /// Uses the display version.
    /// </summary>
    /// <param name="displayVersion">The display version.</param>
    public void UseDisplayVersion(string displayVersion)
    {
      _displayVersion = displayVersion;
    }

    /// <summary>
    /// Gets the version text.
    /// </summary>
    /// <param name="VersionData">The version data.</param>
    /// <returns></returns>
    private string GetVersionText(VersionData VersionData)
    {
      string s;
      // A new main release gets its own prefix in place of the level text. Production gives " -
      // version ", and any other level is named, as in " - <level> version ".
      if (VersionData.IsNewMainRelease())
      {
        s = "New main release available: ";
      }
      else
      {
        switch (VersionData.GetLevel())
        {
          case RemoteVersionControl.RoleNames.Production:
            s = " - version ";
            break;
          default:
            s = " - " + VersionData.GetLevel() + " version ";
            break;
        }
      }

      // DisplayVersion is preferred when it is non-empty; otherwise Version is used.
      if (string.IsNullOrEmpty(VersionData.DisplayVersion))
      {
        s += VersionData.Version;
      }
      else
      {
        s += VersionData.DisplayVersion;
      }

      return s;
    }

    /// <summary>
    /// Handles the LinkClicked event of the linkLabel1 control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Forms.LinkLabelLinkClickedEventArgs" /> instance containing the event data.</param>
    private void linkLabel1_LinkClicked(object sender,
      LinkLabelLinkClickedEventArgs e)
    {
      // Searches all nested controls named LinkLine and stops at the first link label whose Links
      // collection contains the clicked link.
      var ctrls = Controls.Find("LinkLine", true);
      LinkLabel ll = null;
      for (var i = 0; i < ctrls.Length; i++)
      {
        ll = ctrls[i] as LinkLabel;
        if ((ll != null) && (ll.Links.Contains(e.Link)))
        {
          break;
        }
      }

      if (ll == null)
      {
        return;
      }

      // Marking the link visited switches it to VisitedLinkColor (blue).
      ll.Links[ll.Links.IndexOf(e.Link)].Visited = true;

      var target = e.Link.LinkData as string;
      if (target != null)
        try
        {
          // Process.Start hands the path to the shell. The dialog closes only when a process
          // object is returned and the path ends in "exe", which makes ShowDialog return Abort.
          if (System.Diagnostics.Process.Start(target) != null)
          {
            if (target.EndsWith("exe"))
            {
              DialogResult = DialogResult.Abort;
              Close();
            }
          }
        }
        catch
        {
          // Any exception from starting the target is reported as a message box instead of
          // propagating.
          MessageBox.Show(string.Format("Cannot find {0}", target));
        }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      // Disposes the designer container only on explicit disposal, not during finalization.
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private System.ComponentModel.IContainer components;
    private Button OKbutton;
    private FlowLayoutPanel FillPanel;
    private FlowLayoutPanel Masterlayout;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      OKbutton = new Button();
      FillPanel = new FlowLayoutPanel();
      Masterlayout = new FlowLayoutPanel();
      Masterlayout.SuspendLayout();
      SuspendLayout();
      // 
      // OKbutton
      // 
      OKbutton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      OKbutton.DialogResult = DialogResult.OK;
      OKbutton.Location = new System.Drawing.Point(3, 9);
      OKbutton.Name = "OKbutton";
      OKbutton.Size = new System.Drawing.Size(75, 23);
      OKbutton.TabIndex = 2;
      OKbutton.Text = "OK";
      OKbutton.UseVisualStyleBackColor = true;
      // 
      // FillPanel
      // 
      FillPanel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
        | AnchorStyles.Right)));
      FillPanel.AutoSize = true;
      FillPanel.BackColor = System.Drawing.SystemColors.Control;
      FillPanel.FlowDirection = FlowDirection.TopDown;
      FillPanel.Location = new System.Drawing.Point(3, 3);
      FillPanel.Name = "FillPanel";
      FillPanel.Size = new System.Drawing.Size(75, 0);
      FillPanel.TabIndex = 3;
      FillPanel.WrapContents = false;
      // 
      // Masterlayout
      // 
      Masterlayout.AutoSize = true;
      Masterlayout.BackColor = System.Drawing.SystemColors.Control;
      Masterlayout.Controls.Add(FillPanel);
      Masterlayout.Controls.Add(OKbutton);
      Masterlayout.Dock = DockStyle.Fill;
      Masterlayout.FlowDirection = FlowDirection.TopDown;
      Masterlayout.Location = new System.Drawing.Point(4, 4);
      Masterlayout.Name = "Masterlayout";
      Masterlayout.Size = new System.Drawing.Size(161, 34);
      Masterlayout.TabIndex = 4;
      Masterlayout.WrapContents = false;
      // 
      // RemoteVersionControlForm
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      AutoSize = true;
      BackColor = System.Drawing.SystemColors.Control;
      ClientSize = new System.Drawing.Size(169, 42);
      Controls.Add(Masterlayout);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "RemoteVersionControlForm";
      Padding = new Padding(4);
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      Text = "Check for updates";
      Masterlayout.ResumeLayout(false);
      Masterlayout.PerformLayout();
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion
  }
}
