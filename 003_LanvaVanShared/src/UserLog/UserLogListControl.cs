/*
 * Mirrors a UserlogMessageCollection into a details-view ListView, one row per message, and keeps
 * the rows in step with the collection's insert, remove and clear events. Setting Messages moves
 * the event subscriptions to the new collection and queues its existing messages for display once
 * a window handle exists; OnHandleCreated does the same if the handle appears later. Event
 * handlers marshal work to the UI thread, inserts with BeginInvoke and removals and clears with
 * Invoke. Each row keeps its message in Tag, which removal lookup and the selection tooltip rely
 * on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Collections.Images;

namespace LanvaVan.Shared.UserLog
{
	/// <summary>
	/// The user control to view the list of userlog messages
	/// </summary>
	public class UserLogListControl : UserControl
	{
		private ListView listView;
		private ColumnHeader columnHeaderMessage;
		private ColumnHeader columnHeaderCommand;
		private ColumnHeader columnHeaderTime;
		private ColumnHeader columnHeaderDate;
		private Panel panelListview;
		private IContainer components;
		private ContextMenuStrip contextMenuHeader;
		private ToolStripMenuItem menuCopy;
		private ToolTip toolTip;
		private ToolStripMenuItem menuClear;
		private UserlogMessageCollection _messages;

		/// <summary>
		/// Creates an instance of <see cref="UserLogListControl"/>
		/// </summary>
		public UserLogListControl()
		{
			InitializeComponent();

			EcoImagelist eil = new EcoImagelist();
			ImageList il = new ImageList();
			// Adding in this order gives indices 0, 1 and 2, which ImageIndex returns for
			// information, warning and error; reordering these lines changes which icon each state
			// shows.
			il.Images.Add(eil.Images16x16[18]); //information
			il.Images.Add(eil.Images16x16[17]); //warning
			il.Images.Add(eil.Images16x16[14]); //error
			listView.SmallImageList = il;
			listView.SelectedIndexChanged += new EventHandler(listView_SelectedIndexChanged);
		
			// Must run after InitializeComponent, because it overwrites the header and menu texts
			// the designer sets.
			InitializeStrings();
		}


		/// <summary>
		/// This method localizes the strings.
		/// </summary>
		public void InitializeStrings()
		{
			columnHeaderMessage.Text = Properties.Resources.UserLogHeaderMessage;
			columnHeaderCommand.Text = Properties.Resources.UserLogHeaderCommand;
			columnHeaderTime.Text = Properties.Resources.UserLogHeaderTime;
			columnHeaderDate.Text = Properties.Resources.UserLogHeaderDate;
			menuClear.Text = Properties.Resources.Clear;
		}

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
            this.panelListview = new System.Windows.Forms.Panel();
            this.listView = new System.Windows.Forms.ListView();
            this.columnHeaderMessage = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderTime = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDate = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderCommand = new System.Windows.Forms.ColumnHeader();
            this.contextMenuHeader = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuClear = new System.Windows.Forms.ToolStripMenuItem();
            this.menuCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelListview.SuspendLayout();
            this.contextMenuHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelListview
            // 
            this.panelListview.Controls.Add(this.listView);
            this.panelListview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelListview.Location = new System.Drawing.Point(0, 0);
            this.panelListview.Name = "panelListview";
            this.panelListview.Size = new System.Drawing.Size(686, 254);
            this.panelListview.TabIndex = 0;
            // 
            // listView
            // 
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderMessage,
            this.columnHeaderTime,
            this.columnHeaderDate,
            this.columnHeaderCommand});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.GridLines = true;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(686, 254);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderMessage
            // 
            this.columnHeaderMessage.Text = "User log message";
            this.columnHeaderMessage.Width = 300;
            // 
            // columnHeaderTime
            // 
            this.columnHeaderTime.Text = "Time";
            this.columnHeaderTime.Width = 80;
            // 
            // columnHeaderDate
            // 
            this.columnHeaderDate.Text = "Date";
            this.columnHeaderDate.Width = 80;
            // 
            // columnHeaderCommand
            // 
            this.columnHeaderCommand.Text = "Column header";
            this.columnHeaderCommand.Width = 110;
            // 
            // contextMenuHeader
            // 
            this.contextMenuHeader.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuClear,
            this.menuCopy});
            this.contextMenuHeader.Name = "contextMenuHeader";
            this.contextMenuHeader.Size = new System.Drawing.Size(153, 70);
            // 
            // menuClear
            // 
            this.menuClear.Name = "menuClear";
            this.menuClear.Size = new System.Drawing.Size(152, 22);
            this.menuClear.Text = "Clear";
            this.menuClear.Click += new System.EventHandler(this.menuClear_Click);
            // 
            // menuCopy
            // 
            this.menuCopy.Name = "menuCopy";
            this.menuCopy.Size = new System.Drawing.Size(152, 22);
            this.menuCopy.Text = "Copy";
            this.menuCopy.Click += new System.EventHandler(this.menuCopy_Click);
            // 
            // UserLogListControl
            // 
            this.ContextMenuStrip = this.contextMenuHeader;
            this.Controls.Add(this.panelListview);
            this.Name = "UserLogListControl";
            this.Size = new System.Drawing.Size(686, 254);
            this.panelListview.ResumeLayout(false);
            this.contextMenuHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		private void menuClear_Click(object sender, EventArgs e)
		{
			// Walking backwards keeps the indices of unvisited items valid while items are
			// removed; each removal reaches the list view through the RemoveComplete handler.
			for(int i = Messages.Count-1; i >= 0; i--)
			{
				if(Messages[i].UserRemovable)
				{
					Messages.Remove(Messages[i]);
				}
			}
		}

		private void menuCopy_Click(object sender, EventArgs e)
		{
			if(Messages.Count == 0)
			{
				return;
			}

			// Each message becomes a block such as "Warning (timestamp, source)", then the full
			// message text and a blank line; unlike the list, all lines of the message are copied.
			string messageToCopy = string.Empty;
			foreach(UserLogMessage message in Messages)
			{
				messageToCopy += message.MessageState + " (" + message.TimeStamp;
				if(message.MessageSource != null)
				{
					messageToCopy += ", " + message.MessageSource;
				}
				messageToCopy += ")";
				messageToCopy += System.Environment.NewLine;
				messageToCopy += message.Message;
				messageToCopy += System.Environment.NewLine;
				messageToCopy += System.Environment.NewLine;
			}

			Clipboard.SetText(messageToCopy);
		}

		/// <summary>
		/// Removes a certain message from the listview and the collection.
		/// </summary>
		/// <param name="message">The message to remove.</param>
		public void Remove(string message)
		{
			// Compares the full text exactly and removes every matching message, not just the
			// first.
			for(int i = Messages.Count-1; i >= 0; i--)
			{
				if(Messages[i].Message == message)
				{
					Messages.Remove(Messages[i]);
				}
			}
		}

		/// <summary>
		/// OnHandleCreated
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			// BeginInvoke needs a handle, so messages present before the handle existed are queued
			// here; the queued adds run after this method returns.
			if(Messages != null)
			{
				lock(_messages)
				{
					foreach(UserLogMessage message in Messages)
					{
						BeginInvoke(new LanvaVan.Utils.PassEventThreadSafeDelegate<UserLogMessage>(OnThreadSafe_InsertComplete), new object[] {message});
					}
				}
			}
			base.OnHandleCreated(e);
		}


		/// <summary>
		/// Gets/Sets the UserlogMessageCollection to use in this UserLogListControl
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public UserlogMessageCollection Messages
		{
			get { return _messages; }
			set
			{
				// Serialises swaps so that one collection is never left subscribed after another
				// has replaced it.
				lock(this)
				{
					if(_messages != null)
					{
						UnsubscribeTo(_messages);
					}

					_messages = value;

					if(_messages != null)
					{
						SubscribeTo(_messages);
					}
				}

				// Without a handle, BeginInvoke cannot be used; OnHandleCreated adds these
				// messages once the handle exists.
				if(!IsHandleCreated || _messages == null)
				{
					return;
				}

				lock(_messages)
				{
					foreach(UserLogMessage message in Messages)
					{
						BeginInvoke(new LanvaVan.Utils.PassEventThreadSafeDelegate<UserLogMessage>(OnThreadSafe_InsertComplete), new object[] {message});
					}
				}
			}

		}

		private void SubscribeTo(UserlogMessageCollection messages)
		{
			messages.InsertComplete += new LanvaVan.Utils.Collections.GenericCollectionChangeEventhandler<UserLogMessage>(messages_InsertComplete);
			messages.RemoveComplete += new LanvaVan.Utils.Collections.GenericCollectionChangeEventhandler<UserLogMessage>(messages_RemoveComplete);
			messages.Cleared += new LanvaVan.Utils.Collections.GenericCollectionChangeEventhandler<UserLogMessage>(messages_Cleared);
		}
		private void UnsubscribeTo(UserlogMessageCollection messages)
		{
			// Removal works with a fresh delegate because delegates compare equal by target and
			// method.
			messages.InsertComplete -= new LanvaVan.Utils.Collections.GenericCollectionChangeEventhandler<UserLogMessage>(messages_InsertComplete);
			messages.RemoveComplete -= new LanvaVan.Utils.Collections.GenericCollectionChangeEventhandler<UserLogMessage>(messages_RemoveComplete);
			messages.Cleared -= new LanvaVan.Utils.Collections.GenericCollectionChangeEventhandler<UserLogMessage>(messages_Cleared);
		}

		private void messages_InsertComplete(object sender, LanvaVan.Utils.Collections.GenericCollectionEventArgs<UserLogMessage> e)
		{
			// Inserts before the handle exists are dropped here; OnHandleCreated adds the whole
			// collection later.
			if(!IsHandleCreated)
			{
				return;
			}
			// BeginInvoke does not block the thread raising the event; the delegate type selects
			// the two-argument OnThreadSafe_InsertComplete overload.
			BeginInvoke(new LanvaVan.Utils.PassGenericCollectionEventThreadSafeDelegate<UserLogMessage>(OnThreadSafe_InsertComplete), new object[] {sender, e});
		}

		private void OnThreadSafe_InsertComplete(object sender, LanvaVan.Utils.Collections.GenericCollectionEventArgs<UserLogMessage> ev)
		{
			AddMessage(ev.Value);
		}
		private void OnThreadSafe_InsertComplete(UserLogMessage msg)
		{
			AddMessage(msg);
		}
		private void messages_RemoveComplete(object sender, LanvaVan.Utils.Collections.GenericCollectionEventArgs<UserLogMessage> e)
		{
			if(!IsHandleCreated)
			{
				return;
			}
			// Invoke waits, so the row is gone from the list view before the collection's removal
			// event finishes.
			Invoke(new LanvaVan.Utils.PassGenericCollectionEventThreadSafeDelegate<UserLogMessage>(OnThreadSafe_RemoveComplete), new object[] {sender, e});
		}

		private void OnThreadSafe_RemoveComplete(object sender, LanvaVan.Utils.Collections.GenericCollectionEventArgs<UserLogMessage> e)
		{
			// Null when the message was never shown, for example when it was removed before its
			// queued add ran.
			ListViewItem item = FindListItem(e.Value);
			if (item == null)
			{
				return;
			}
			listView.Items.Remove(item);
		}

		private void messages_Cleared(object sender, LanvaVan.Utils.Collections.GenericCollectionEventArgs<UserLogMessage> e)
		{
			if(!IsHandleCreated)
			{
				return;
			}
			// Uses the non-generic delegate to match OnThreadSafe_Cleared's (object, EventArgs)
			// signature.
			Invoke(new LanvaVan.Utils.PassEventThreadSafeDelegate(OnThreadSafe_Cleared), new object[] {sender, e});
		}

		private void OnThreadSafe_Cleared(object sender, EventArgs ev)
		{
			listView.Items.Clear();
		}

		#region Aux functions

		private ListViewItem FindListItem(UserLogMessage msg)
		{
			if (msg == null)
			{
				return null;
			}

			foreach (ListViewItem lvi in listView.Items)
			{
				// Matches by the message's Equals against the Tag set in AddMessage and returns
				// the first matching row.
				if (msg.Equals(lvi.Tag))
				{
					return lvi;
				}
			}
			return null;
		}

		private void AddMessage(UserLogMessage msg)
		{
			if (msg == null)
			{
				return;
			}
			// Splits on both CRLF and bare LF so only the first line is shown; "Disk
			// full\r\nRetry" displays as "Disk full", while the tooltip and copy use the full
			// text.
			string[] strMessage = msg.Message.Split(new string[] {Environment.NewLine, "\n"}, StringSplitOptions.None);
			ListViewItem lvi = new ListViewItem(strMessage[0]);
			lvi.SubItems.Add(msg.TimeStamp.ToLongTimeString());
			lvi.SubItems.Add(msg.TimeStamp.ToShortDateString());
			if(msg.MessageSource != null)
			{
				// A command source shows its Text, any other source its ToString, and a missing
				// source "-", so every row keeps four columns.
				if(msg.MessageSource is ICommand)
				{
					lvi.SubItems.Add(((ICommand)msg.MessageSource).Text);
				}
				else
				{
					lvi.SubItems.Add(msg.MessageSource.ToString());
				}
			} 
			else
			{
				lvi.SubItems.Add("-");
			}
			
			lvi.ImageIndex = ImageIndex(msg.MessageState);
			lvi.Tag = msg;
			listView.Items.Add(lvi);
			
			// Scrolls so the newest row is in view.
			lvi.EnsureVisible();
		}

		private int ImageIndex(UserLog.MessageState state)
		{
			switch (state)
			{
				case UserLog.MessageState.Information:
					return 0;
				case UserLog.MessageState.Warning:
					return 1;
				case UserLog.MessageState.Error:
					return 2;
				// Any state not listed falls back to the information icon.
				default:
					return 0;
			}
		}

		#endregion

		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listView.SelectedItems.Count > 0)
			{
				if (listView != null && listView.SelectedItems[0] != null)
				{
					UserLogMessage currentMessage = (UserLogMessage)listView.SelectedItems[0].Tag;
					// Relies on every row's Tag being a UserLogMessage, as AddMessage sets it; the
					// text is wrapped at 80 characters for the tooltip.
					toolTip.SetToolTip(listView, EcoConvert.WordWrap( currentMessage.Message, 80));
				}
			}
			else
			{
				// With nothing selected, the tooltip is removed.
				toolTip.SetToolTip(listView, null);
			}
		}

	}
}
