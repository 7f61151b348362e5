namespace LanvaVan.Shared.ProcedureEditor
{
   partial class ProcedureEditorControl
   {
      private System.ComponentModel.IContainer components;

      protected override void Dispose( bool disposing )
      {
         if( disposing && components != null )
         {
            components.Dispose();
         }
         base.Dispose( disposing );
      }

      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ProcedureEditorControl ) );
         this.splitContainerMain = new System.Windows.Forms.SplitContainer();
         this.tabControlCommandProcedureBrowser = new System.Windows.Forms.TabControl();
         this.tabPageCommands = new System.Windows.Forms.TabPage();
         this.TreeViewData = new System.Windows.Forms.TreeView();
         this.tabPageProcedure = new System.Windows.Forms.TabPage();
         this.splitContainerEditor = new System.Windows.Forms.SplitContainer();
         this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
         this.procedureBrowserTreeview1 = new LanvaVan.Shared.ProcedureBrowserTreeview.ProcedureBrowserTreeview();
         this.ProcedureSetupControl = new LanvaVan.Shared.ProcedureSetup.ProcedureSetupControl();
         this.splitContainerMain.Panel1.SuspendLayout();
         this.splitContainerMain.Panel2.SuspendLayout();
         this.splitContainerMain.SuspendLayout();
         this.tabControlCommandProcedureBrowser.SuspendLayout();
         this.tabPageCommands.SuspendLayout();
         this.tabPageProcedure.SuspendLayout();
         this.splitContainerEditor.Panel1.SuspendLayout();
         this.splitContainerEditor.Panel2.SuspendLayout();
         this.splitContainerEditor.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.ProcedureSetupControl)).BeginInit();
         this.SuspendLayout();
         // 
         // splitContainerMain
         // 
         this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
         this.splitContainerMain.Location = new System.Drawing.Point( 0, 0 );
         this.splitContainerMain.Margin = new System.Windows.Forms.Padding( 4, 5, 4, 5 );
         this.splitContainerMain.Name = "splitContainerMain";
         // 
         // splitContainerMain.Panel1
         // 
         this.splitContainerMain.Panel1.Controls.Add( this.tabControlCommandProcedureBrowser );
         this.splitContainerMain.Panel1.Padding = new System.Windows.Forms.Padding( 3, 0, 0, 0 );
         // 
         // splitContainerMain.Panel2
         // 
         this.splitContainerMain.Panel2.Controls.Add( this.splitContainerEditor );
         this.splitContainerMain.Panel2.Padding = new System.Windows.Forms.Padding( 0, 0, 0, 3 );
         this.splitContainerMain.Size = new System.Drawing.Size( 814, 540 );
         this.splitContainerMain.SplitterDistance = 302;
         this.splitContainerMain.SplitterWidth = 6;
         this.splitContainerMain.TabIndex = 0;
         // 
         // tabControlCommandProcedureBrowser
         // 
         this.tabControlCommandProcedureBrowser.Controls.Add( this.tabPageCommands );
         this.tabControlCommandProcedureBrowser.Controls.Add( this.tabPageProcedure );
         this.tabControlCommandProcedureBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
         this.tabControlCommandProcedureBrowser.Location = new System.Drawing.Point( 3, 0 );
         this.tabControlCommandProcedureBrowser.Margin = new System.Windows.Forms.Padding( 4, 5, 4, 5 );
         this.tabControlCommandProcedureBrowser.Name = "tabControlCommandProcedureBrowser";
         this.tabControlCommandProcedureBrowser.SelectedIndex = 0;
         this.tabControlCommandProcedureBrowser.Size = new System.Drawing.Size( 299, 540 );
         this.tabControlCommandProcedureBrowser.TabIndex = 3;
         // 
         // tabPageCommands
         // 
         this.tabPageCommands.Controls.Add( this.TreeViewData );
         this.tabPageCommands.Location = new System.Drawing.Point( 4, 29 );
         this.tabPageCommands.Margin = new System.Windows.Forms.Padding( 4, 5, 4, 5 );
         this.tabPageCommands.Name = "tabPageCommands";
         this.tabPageCommands.Padding = new System.Windows.Forms.Padding( 0, 2, 0, 0 );
         this.tabPageCommands.Size = new System.Drawing.Size( 291, 507 );
         this.tabPageCommands.TabIndex = 0;
         this.tabPageCommands.Text = "Commands";
         this.tabPageCommands.UseVisualStyleBackColor = true;
         // 
         // TreeViewData
         // 
         this.TreeViewData.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.TreeViewData.Dock = System.Windows.Forms.DockStyle.Fill;
         this.TreeViewData.Location = new System.Drawing.Point( 0, 2 );
         this.TreeViewData.Margin = new System.Windows.Forms.Padding( 4, 5, 4, 5 );
         this.TreeViewData.Name = "TreeViewData";
         this.TreeViewData.ShowNodeToolTips = true;
         this.TreeViewData.Size = new System.Drawing.Size( 291, 505 );
         this.TreeViewData.TabIndex = 1;
         this.TreeViewData.AfterSelect += new System.Windows.Forms.TreeViewEventHandler( this.treeViewData_AfterSelect );
         this.TreeViewData.ItemDrag += new System.Windows.Forms.ItemDragEventHandler( this.treeViewData_ItemDrag );
         // 
         // tabPageProcedure
         // 
         this.tabPageProcedure.Controls.Add( this.procedureBrowserTreeview1 );
         this.tabPageProcedure.Location = new System.Drawing.Point( 4, 29 );
         this.tabPageProcedure.Margin = new System.Windows.Forms.Padding( 4, 5, 4, 5 );
         this.tabPageProcedure.Name = "tabPageProcedure";
         this.tabPageProcedure.Padding = new System.Windows.Forms.Padding( 0, 2, 0, 0 );
         this.tabPageProcedure.Size = new System.Drawing.Size( 291, 507 );
         this.tabPageProcedure.TabIndex = 1;
         this.tabPageProcedure.Text = "Procedures";
         this.tabPageProcedure.UseVisualStyleBackColor = true;
         // 
         // splitContainerEditor
         // 
         this.splitContainerEditor.Dock = System.Windows.Forms.DockStyle.Fill;
         this.splitContainerEditor.Location = new System.Drawing.Point( 0, 0 );
         this.splitContainerEditor.Margin = new System.Windows.Forms.Padding( 4, 5, 4, 5 );
         this.splitContainerEditor.Name = "splitContainerEditor";
         // 
         // splitContainerEditor.Panel1
         // 
         this.splitContainerEditor.Panel1.Controls.Add( this.ProcedureSetupControl );
         // 
         // splitContainerEditor.Panel2
         // 
         this.splitContainerEditor.Panel2.Controls.Add( this.propertyGrid1 );
         this.splitContainerEditor.Size = new System.Drawing.Size( 506, 537 );
         this.splitContainerEditor.MinimumSize = new System.Drawing.Size( 64, 24 );
         this.splitContainerEditor.SplitterDistance = 336;
         this.splitContainerEditor.SplitterWidth = 6;
         this.splitContainerEditor.TabIndex = 0;
         // 
         // propertyGrid1
         // 
         this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.propertyGrid1.LineColor = System.Drawing.SystemColors.ControlLight;
         this.propertyGrid1.Location = new System.Drawing.Point( 0, 0 );
         this.propertyGrid1.Margin = new System.Windows.Forms.Padding( 4, 5, 4, 5 );
         this.propertyGrid1.Name = "propertyGrid1";
         this.propertyGrid1.Size = new System.Drawing.Size( 164, 537 );
         this.propertyGrid1.Size = new System.Drawing.Size( 32, 24 );
         this.propertyGrid1.TabIndex = 0;
         this.propertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler( this.propertyGrid1_PropertyValueChanged );
         // 
         // procedureBrowserTreeview1
         // 
         this.procedureBrowserTreeview1.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.procedureBrowserTreeview1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.procedureBrowserTreeview1.Location = new System.Drawing.Point( 0, 2 );
         this.procedureBrowserTreeview1.Margin = new System.Windows.Forms.Padding( 4, 5, 4, 5 );
         this.procedureBrowserTreeview1.Name = "procedureBrowserTreeview1";
         this.procedureBrowserTreeview1.SelectedNodes = ((System.Collections.Generic.List<System.Windows.Forms.TreeNode>)(resources.GetObject( "procedureBrowserTreeview1.SelectedNodes" )));
         this.procedureBrowserTreeview1.ShowNodeToolTips = true;
         this.procedureBrowserTreeview1.Size = new System.Drawing.Size( 291, 505 );
         this.procedureBrowserTreeview1.TabIndex = 2;
         this.procedureBrowserTreeview1.TrackedNode = null;
         this.procedureBrowserTreeview1.TrackingColor = System.Drawing.SystemColors.ActiveCaption;
         // 
         // ProcedureSetupControl
         // 
         this.ProcedureSetupControl.AllowDrop = true;
         this.ProcedureSetupControl.Dock = System.Windows.Forms.DockStyle.Fill;
         this.ProcedureSetupControl.EditOnKeyboardFocus = true;
         this.ProcedureSetupControl.EditOnKeyPress = true;
         this.ProcedureSetupControl.IsChanged = false;
         this.ProcedureSetupControl.LineColor = System.Drawing.Color.Silver;
         this.ProcedureSetupControl.LineStyle = (Infralution.Controls.VirtualTree.LineStyle)3;
         this.ProcedureSetupControl.Location = new System.Drawing.Point( 0, 0 );
         this.ProcedureSetupControl.Margin = new System.Windows.Forms.Padding( 4, 5, 4, 5 );
         this.ProcedureSetupControl.Name = "ProcedureSetupControl";
         this.ProcedureSetupControl.RowEvenStyle.BackColor = System.Drawing.SystemColors.ControlLightLight;
         this.ProcedureSetupControl.RowOddStyle.BackColor = System.Drawing.Color.WhiteSmoke;
         this.ProcedureSetupControl.RowStyle.AlphaBlend = 170;
         this.ProcedureSetupControl.RowStyle.BackColor = System.Drawing.SystemColors.ControlLightLight;
         this.ProcedureSetupControl.Size = new System.Drawing.Size( 336, 537 );
         this.ProcedureSetupControl.MinimumSize = new System.Drawing.Size( 32, 24 );
         this.ProcedureSetupControl.SuppressBindingExceptions = false;
         this.ProcedureSetupControl.TabIndex = 0;
         // 
         // ProcedureEditorControl
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF( 9F, 20F );
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add( this.splitContainerMain );
         this.Margin = new System.Windows.Forms.Padding( 4, 5, 4, 5 );
         this.Name = "ProcedureEditorControl";
         this.Size = new System.Drawing.Size( 814, 540 );
         this.splitContainerMain.Panel1.ResumeLayout( false );
         this.splitContainerMain.Panel2.ResumeLayout( false );
         this.splitContainerMain.ResumeLayout( false );
         this.tabControlCommandProcedureBrowser.ResumeLayout( false );
         this.tabPageCommands.ResumeLayout( false );
         this.tabPageProcedure.ResumeLayout( false );
         this.splitContainerEditor.Panel1.ResumeLayout( false );
         this.splitContainerEditor.Panel2.ResumeLayout( false );
         this.splitContainerEditor.ResumeLayout( false );
         ((System.ComponentModel.ISupportInitialize)(this.ProcedureSetupControl)).EndInit();
         this.ResumeLayout( false );
      }

      private System.Windows.Forms.SplitContainer splitContainerMain;
      private System.Windows.Forms.SplitContainer splitContainerEditor;
      private LanvaVan.Shared.ProcedureBrowserTreeview.ProcedureBrowserTreeview procedureBrowserTreeview1;
      private System.Windows.Forms.PropertyGrid propertyGrid1;
      private System.Windows.Forms.TabControl tabControlCommandProcedureBrowser;
      private System.Windows.Forms.TabPage tabPageCommands;
      private System.Windows.Forms.TabPage tabPageProcedure;
   }
}
