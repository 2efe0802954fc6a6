using UnityEngine;

public class Notification : MonoBehaviour {
	public UILabel value;
	/// <summary>
	/// Hidden for 0 or less, shows 1 to 98 as the number, and from 99 up shows "99+".
	/// </summary>
	public void setValue(int valueN) {
		//no notifications
		if (valueN  < 1) {
			//set invisible
			base.gameObject.SetActive (false);
		}
		
		//1 to 98 case
		else if (valueN < 99 && valueN > 0) {
			//set visible
			base.gameObject.SetActive (true);
			//set value
			value.text = valueN.ToString();
		}
		
		//99+ case
		else if (valueN > 98) {
			//set visible
			base.gameObject.SetActive (true);
			//set value
			value.text = "99+";
		}
	}
}
