using UnityEngine;

// This script is designed to remove any remaining menu items in the scene.

public class MenuSceneDestroyer : MonoBehaviour 
{
	
	/// <summary>
	/// Objects are looked up by their exact names, so renaming any of these menu objects in its
	/// scene means it stays alive here.
	/// </summary>
	private void Awake()
	{
		GameObject o = GameObject.Find("Credits");
		Destroy(o);
		
		o = GameObject.Find("FirstChoice");
		Destroy(o);
		
		o = GameObject.Find("Hud Camera");
		Destroy(o);
		
		o = GameObject.Find("MenuMainCamera");
		Destroy(o);
		
		o = GameObject.Find("MainMusic");
		Destroy(o);
		
		o = GameObject.Find("NotificationDisplayer");
		Destroy(o);
		
		o = GameObject.Find("StartMenu");
		Destroy(o);
		
		o = GameObject.Find("UIManager");
		Destroy(o);
		
		o = GameObject.Find("World_Menu_Beautiful(Clone)");
		Destroy(o);
		
		o = GameObject.Find("CellWorld");
		Destroy(o);
	}	
	
	// Update is called once per frame
	void Update () {
	}
}
