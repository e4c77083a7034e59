using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// These are public parameterless methods, so UI buttons can use them as click handlers.
/// </summary>
public class Banner : MonoBehaviour {

	public string marketURL;			// Store page that the banner advertises, set in the scene

	public void GoToMarket() {
		Application.OpenURL(marketURL);
	}

	
	public void CloseBunner() {
		gameObject.SetActive(false);
	}
}
