using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	///<summary>Provides formdata to be persisted by formdatastorer</summary>
	public interface IFormDataStorage2
	{
		///<summary>Returns control(s) persistable on control level by formdatastorer </summary>
		Control[] GetControlsToPersist();
	}
}
