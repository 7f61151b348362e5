/*
 * A sample segment with no embedded object: it creates none, builds no subcomponents and connects
 * to nothing, holding only a SampleSegmentItemCollection whose property names ToString lists.
 */
using System; 
using System.Text;
using LanvaVan.Renteria.Apk;
namespace LanvaVan.Renteria
{
	[Serializable]
	public class SampleSegmentCalcOnly : SampleSegmentBase
	{
		public SampleSegmentCalcOnly()
		{
			SampleSegmentItemCollection items = new SampleSegmentItemCollection();
			// Storing this collection type is what lets the as cast in CalcOnlySegmentItems return
			// it instead of null.
			_items = items;
		}		
		/// <summary>
		/// type save accessor for Items, they are of type SampleSegmentItem.
		/// </summary>
		public SampleSegmentItemCollection CalcOnlySegmentItems
		{
			get { return Items as SampleSegmentItemCollection; }
		}
		#region ISampleSegment Members

		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return null;
		}

		protected override void CreateSubComponents(FunctionCallLayer fcl)
		{
			
		}

		public override int ConnectWithEmbObject( EObjectBase eObject )
		{
			// expects eObject to be null or a H-Object !!!
			return 0;
		}


		public override string ToString()
		{
			// With items whose properties are A and B, the loop builds "Calculated Seg(A,B,";
			// Remove then drops the trailing comma before the closing parenthesis is added.
			StringBuilder builder = new StringBuilder( "Calculated Seg" );
			if (Items.Count == 0)
			{
				return builder.ToString();
			}
			// add items
			builder.Append( "(" );
			foreach( HSampleSegmentItem item in Items )
			{
				if( item.Property != null )
				{
					builder.Append( item.Property.Name + "," );					
				}				
			}
			builder.Remove( builder.Length - 1, 1);
			builder.Append( ")" );
			return builder.ToString();		
		}
		#endregion
	}
}
