/*
 * On first launch, seeds PlayerPrefs with a 5000 bank, a guest name and the FirstTime flag; every
 * frame it destroys any objects named Appward or WarpClient.
 */
using System;
using UnityEngine;
public class InitFirstTime : MonoBehaviour {

	void Start () {
		if (PlayerPrefs.GetInt("FirstTime", 0) == 0) {
			PlayerPrefs.SetInt("PlayerBank", 5000);
			PlayerPrefs.SetString("UserName",generateID());
			PlayerPrefs.SetInt("FirstTime", 1);
		}

	}

	private string generateID() {
		// Format "N" gives 32 hex digits with no hyphens; the first four become the suffix after
		// "Guest#".
		string guid = Guid.NewGuid().ToString("N");
		string uniqueId = "Guest#" + guid.Substring(0, 4);
		Debug.Log(uniqueId);
		return uniqueId;
	}

	private void Update() {
		try {
			GameObject appward = GameObject.Find("Appward");
			GameObject warpClient = GameObject.Find("WarpClient");
			if (appward != null) {
				Destroy(appward);
			}
			if (warpClient != null) {
				Destroy(warpClient);
			}
		} catch (Exception ex) {
			Debug.Log(ex);
		}
	}

}
