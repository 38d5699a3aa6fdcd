// Stand-in for the Etcetera Android plug-in: the phone's gallery is a folder Gallery in
// Application.persistentDataPath.
using System.IO;
using UnityEngine;

public static class EtceteraAndroid {
	public static bool saveImageToGallery(string pathToPhoto, string title) {
		string gallery = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Gallery")).FullName;
		File.Copy(pathToPhoto, Path.Combine(gallery, title + " " + Path.GetFileName(pathToPhoto)), true);
		return true;
	}
}
