/*
 * Shows a parameter as "Name = Value", reformatting values that parse as numbers.
 */
using System.Globalization;
using System.Windows.Forms;

namespace LanvaVan.Scpi.ScpiViews
{
	/// <summary>
	/// Visualize a ScpiParameter in a TreeNode 
	/// </summary>
	public class ScpiParameterNode:ScpiNode
	{
		private ScpiParameter _scpiParameter;
		
		public ScpiParameterNode(ScpiParameter sp):base()
		{
			ScpiParameter = sp ;			
		}

		public override object DataSource
		{
			get
			{
				return ScpiParameter;
			}
		}
		
		public ScpiParameter ScpiParameter
		{
			get
			{
				return _scpiParameter;
			}
			set
			{
				_scpiParameter = value;
				
				if(ScpiEngine.StringIsDouble(_scpiParameter.Value))
				{
					// The value is re-read with "." as the decimal separator and printed in the
					// current culture's format, so "1.11" shows as 1,11 where a comma is the
					// decimal mark.
					NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
					numberFormatInfo.NumberDecimalSeparator = ".";
					double d=double.Parse(_scpiParameter.Value,numberFormatInfo);
					Text = string.Format("{0} = {1}",_scpiParameter.Name,d);
				}
				else
				{
					Text = string.Format("{0} = {1}",_scpiParameter.Name,_scpiParameter.Value);
				}
			}
		}
	}
}
