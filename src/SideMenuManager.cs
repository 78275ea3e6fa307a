/*
 * Opens the side menu through SideMenuViewController, passing the loaded sprites and UI camera
 * straight on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SideMenuManager : Singleton<SideMenuManager> {

	public void show(Dictionary<string, object> loadSprite, Camera camera) {
		SideMenuViewController.ShowSideMenu(loadSprite, camera);
	}
}
