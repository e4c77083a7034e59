using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// These are public parameterless methods, so UI buttons can use them as click handlers.
/// </summary>
public class Banner : MonoBehaviour {


	public void GoToMarket() {
		
	}

	
	public void CloseBunner() {
		
	}
}
