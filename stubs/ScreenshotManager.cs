// A stand-in for ScreenshotManager, an outside asset that is not here: the two members that CreateTrapez calls.
// There is no renderer, so the picture of the screen is a blank PNG of the screen's size.
using System;
using System.Collections;
using System.IO;
using StbImageWriteSharp;
using UnityEngine;

public static class ScreenshotManager {
	public static event Action ScreenshotFinishedSaving;

	// Writes albumName/fileName.png, then raises ScreenshotFinishedSaving when callback is true.
	public static IEnumerator Save(string fileName, string albumName, bool callback) {
		Directory.CreateDirectory(albumName);
		using(FileStream file = File.Create(Path.Combine(albumName, fileName + ".png")))
			new ImageWriter().WritePng(new byte[Screen.width * Screen.height * 3], Screen.width, Screen.height, ColorComponents.RedGreenBlue, file);
		if(callback && ScreenshotFinishedSaving != null)
			ScreenshotFinishedSaving();
		yield break;
	}
}
