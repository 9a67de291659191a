using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public class ScreenCapper : MonoBehaviour {
	public KeyCode ScreenCapKey = KeyCode.F12;

	// Update is called once per frame
	void Update () 
	{
		if (Input.GetKeyDown (ScreenCapKey))
			SaveScreenCap ();
	}

	[ContextMenu("Screen Cap")]
	public void SaveScreenCap()
	{
		 // Screencaps folder sits beside the Assets folder; the trailing separator lets the file
		 // name be appended directly.
		 string foldername = System.IO.Path.GetFullPath(System.IO.Path.Combine(Application.dataPath, @"..\Screencaps\"));
		 // The date and the milliseconds keep each capture's name its own.
		 string time = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff");
         string filename = foldername + "screencap_" +  time + ".png";
         // Does nothing if the folder already exists.
         System.IO.Directory.CreateDirectory(foldername);
         Application.CaptureScreenshot(filename);
         Debug.Log("Saved screenshot to " + filename);
     }
}
