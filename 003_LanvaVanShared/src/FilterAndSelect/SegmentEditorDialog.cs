/*
 * Lets the user choose between the whole list and a numbered range. The range is held in the
 * Segment property. The radio buttons switch the two text boxes on or off. Each box is checked as
 * an integer of at least 1 and then written into the segment. When the dialog closes with "all"
 * chosen, Segment becomes null, which callers read as no range.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace LanvaVan.Shared.FilterAndSelect
{
	public partial class SegmentEditorDialog : Form
	{
	    private IndexedCommandParameterSegment _segment;
		public SegmentEditorDialog()
		{
			InitializeComponent();
		}

		private void radioAll_Click(object sender, EventArgs e)
		{
			ShowSegment();
		}

		private void radioSegment_Click(object sender, EventArgs e)
		{
		    // A segment is created only the first time range mode is picked, so a segment passed
		    // in keeps its indices.
		    if(_segment == null)
		    {
                _segment = new IndexedCommandParameterSegment();
		    }
			ShowSegment();
		}

		/// <summary>
		/// Cancelling here keeps focus in the box, so Validated, which converts the text again,
		/// only runs on text that parsed as 1 or larger.
		/// </summary>
		private void txtTo_Validating(object sender, CancelEventArgs e)
		{
			try
			{
                if (Convert.ToInt32(txtTo.Text) < 1)
                {
                    MessageBox.Show("Index must be 1 or larger");
                    e.Cancel = true;
                }
			}
			catch(Exception ex)
			{
                MessageBox.Show(ex.Message, "Illegal value");
				e.Cancel = true;
			}
		}

		private void txtTo_Validated(object sender, EventArgs e)
		{
		    // In "all" mode there is no segment, so the typed value is not stored.
		    if (_segment == null) return;
            _segment.EndIndex = Convert.ToInt32(txtTo.Text);
		}

		private void txtFrom_Validating(object sender, CancelEventArgs e)
		{
			try
			{
                if (Convert.ToInt32(txtFrom.Text) < 1)
                {
                    MessageBox.Show("Index must be 1 or larger");
                    e.Cancel = true;
                }
			}
			catch(Exception ex)
			{
                MessageBox.Show(ex.Message, "Illegal value");
				e.Cancel = true;
			}
		}

		private void txtFrom_Validated(object sender, EventArgs e)
		{
            if (_segment == null) return;
            _segment.StartIndex = Convert.ToInt32(txtFrom.Text);
		}

		public IndexedCommandParameterSegment Segment
		{
			get
			{
				return _segment;
			}	
			set
			{
				_segment = value;
        	    // Only the range radio is set here. A null segment unchecks it but does not check
        	    // radioAll.
        	    radioSegment.Checked = _segment != null;
				ShowSegment();
			}	
		}
		private void ShowSegment()
		{
		    txtFrom.Enabled = radioSegment.Checked;
		    txtTo.Enabled = radioSegment.Checked;
            // With no segment, the boxes keep whatever text they had.
            if (_segment == null) return;
			txtFrom.Text = _segment.StartIndex.ToString();
			txtTo.Text = _segment.EndIndex.ToString();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Dropping the segment here is what lets callers tell "whole list" apart from a range.
			if(radioAll.Checked)
			{
				_segment = null;
			}
			base.OnClosing (e);
		}
	}
}
