/*
 * Turns taps into actions in a mobile augmented-reality view: each frame a click is raycast into
 * the 3D scene, and a tagged hit either plays a full-screen movie or opens a web page. OnGUI draws
 * a background and a row of bottom buttons sized relative to screen width, and on a press runs the
 * first matching button action (screenshot, torch toggle, language picker, shop link). A shared
 * flag, cleared by a timed Invoke, blocks further button presses for a short time after each one.
 * Pause and focus callbacks reset the torch flag and restore portrait after the landscape switch
 * made for movies.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// Each value selects one movie file in PlayVideo.
/// </summary>
public enum Video {
	Zenvafen,
	CampNou,
	Montjuic,
	SagradaFamilia,
	TorreAgbar,
};

/// <summary>
/// Button geometry is rebuilt on every OnGUI call, so screen size changes are picked up without
/// extra code.
/// </summary>
public class Zenvafen : MonoBehaviour {
	
	/// <summary>
	/// Size in units of a 1000-wide screen, scaled to real pixels in OnGUI.
	/// </summary>
	public float buttonSize = 128;
	/// <summary>
	/// Seconds the buttons stay locked after a press before ReleaseButtons clears the lock.
	/// </summary>
	public float buttonsTimeReleaser = 0.6f;

	//Graphics
	public Texture touchModelButton;
	public Texture backgroundRenderMode;
	public Texture flashButton;
	Rect flashRect;
	public Texture cameraButton;
	Rect cameraRect;
	public Texture languageButton;
	Rect languageRect;
	public Texture buyButton;
	Rect buyRect;
	
	public Texture spanish;
	public Texture english;
	Rect spanishRect;
	Rect englishRect;
	bool showLanguage = false;
	
	public float xOffeset;
	public float yOffeset;
	public float languageButtonSize;
	public float yLanguageOffest;

	float fixedLanguageButtonSize;

	[HideInInspector]
	public Video video = Video.Zenvafen;
	[HideInInspector]
	public bool isVisible = false;

	// Tool variables
	float fixedButtonSize;
	float mainButtonWidth;

	public AudioClip cameraClickSound;
	// Models, Texture and Rects

	Rect touchModelRect;
	[HideInInspector]
	public bool mFlashEnabled = false;
	[HideInInspector]
	public bool wasAnyButtonRecentlyTouched = false;
	[HideInInspector]
	public bool isInverted; 
	[HideInInspector]
	public bool isLandscapeRight;
	/// <summary>
	/// Running index used to name saved screenshots, persisted so names keep counting up across
	/// launches.
	/// </summary>
	int pictureCount;

	// Use this for initialization
	void Start () {
		// GetInt returns 0 when the key has never been saved, so the first file is "Picture
		// 0.png".
		pictureCount = PlayerPrefs.GetInt("PictureCount");
	}
	
	// Update is called once per frame
	void Update () {
		// On Android the back key is reported as Escape, so it closes the app.
		if(Input.GetKeyDown(KeyCode.Escape))
			Application.Quit();
			
		if(Input.GetMouseButtonDown(0)) {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			// Tags are tested in order and only the first match acts; a hit on an object with none
			// of these tags does nothing.
			if(Physics.Raycast(ray, out hit, Mathf.Infinity)) {
				if(hit.transform.CompareTag("Zenvafen")) {
					PlayVideo(Video.Zenvafen);
				} else if(hit.transform.CompareTag("CampNou")) {
					PlayVideo(Video.CampNou);
				} else if(hit.transform.CompareTag("Montjuic")) {
					PlayVideo(Video.Montjuic);
				} else if(hit.transform.CompareTag("SagradaFamilia")) {
					PlayVideo(Video.SagradaFamilia);
				} else if(hit.transform.CompareTag("TorreAgbar")) {
					PlayVideo(Video.TorreAgbar);
				} else if(hit.transform.CompareTag("FormulaJoven")) {
					Application.OpenURL("http://www.store.example/tienda/moda/facet/facetGlossary.jsp?search=busqueda&question=formula+joven");
				} else if(hit.transform.CompareTag("EmidioTucci")) {
					Application.OpenURL("http://www.store.example/tienda/moda/facet/facetGlossary.jsp?search=busqueda&question=emidio+tucci");
				} else if(hit.transform.CompareTag("ElCorteIngles")) {
					Application.OpenURL("http://www.store.example");
				} else if(hit.transform.CompareTag("CNH_Movil")) {
					// This movie bypasses PlayVideo, so the torch flag is left unchanged here.
					Screen.orientation = ScreenOrientation.LandscapeLeft;
					Handheld.PlayFullScreenMovie("CNH_Movil.mp4", Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
				}
			}
		}
	}
	
	void OnGUI () {
		// Example: buttonSize 128 on a 1080-wide screen gives 138.24 px, and the top button is
		// four times that, 552.96 px.
		fixedButtonSize = buttonSize * (Screen.width / 1000f);
		mainButtonWidth = fixedButtonSize * 2 * 2;
		
		fixedLanguageButtonSize = languageButtonSize * (Screen.width / 1000f);
		
		GUI.DrawTexture (new Rect (0 , 0, Screen.width, Screen.height), backgroundRenderMode);

		// Centred horizontally; yOffeset is in thousandths of screen height, measured from the
		// top.
		touchModelRect = new Rect (Screen.width / 2f - mainButtonWidth / 2f, yOffeset * (Screen.height / 1000f), mainButtonWidth, fixedButtonSize);
		// The four bottom buttons sit at 1/10, 3/10, 5/10 and 7/10 of the width, e.g. x = 108,
		// 324, 540, 756 on a 1080-wide screen, all lifted by the same yOffeset above the bottom
		// edge.
		flashRect = new Rect (Screen.width/10f * 1,
		                    Screen.height - fixedButtonSize - yOffeset * (Screen.height / 1000f), 
		                    fixedButtonSize, fixedButtonSize);
		
		cameraRect = new Rect (Screen.width/10f * 3,
		                    Screen.height - fixedButtonSize - yOffeset * (Screen.height / 1000f), 
		                    fixedButtonSize, fixedButtonSize);
		
		languageRect = new Rect (Screen.width/10f * 5,
		                      Screen.height - fixedButtonSize - yOffeset * (Screen.height / 1000f), 
		                      fixedButtonSize, fixedButtonSize);
		
		buyRect = new Rect (Screen.width/10f * 7,
		                      Screen.height - fixedButtonSize - yOffeset * (Screen.height / 1000f), 
		                      fixedButtonSize, fixedButtonSize);
		
		// Language choices are a quarter as tall as they are wide, placed above and below the
		// quarter-height line by yLanguageOffest thousandths of screen height.
		spanishRect = new Rect((Screen.width / 2) - fixedLanguageButtonSize / 2, 
		                       (Screen.height / 4) - (Screen.height / 1000f) * yLanguageOffest, 
		                       fixedLanguageButtonSize,fixedLanguageButtonSize / 2 / 2);
		
		englishRect = new Rect((Screen.width / 2) - fixedLanguageButtonSize / 2, 
		                    (Screen.height / 4) + (Screen.height / 1000f) * yLanguageOffest,
		                          fixedLanguageButtonSize,fixedLanguageButtonSize / 2 / 2);

		if(showLanguage) {
			GUI.DrawTexture (spanishRect, spanish);
			GUI.DrawTexture (englishRect, english);
		}
		
		if(isVisible)
			GUI.DrawTexture (touchModelRect, touchModelButton);


		GUI.DrawTexture (flashRect, flashButton);
		GUI.DrawTexture (cameraRect, cameraButton);
		GUI.DrawTexture (languageRect, languageButton);
		GUI.DrawTexture (buyRect, buyButton);


		

		// OnGUI can run several times in one frame while GetMouseButtonDown stays true for that
		// frame, so the lock flag set by each action stops one tap from firing twice.
		if(Input.GetMouseButtonDown(0)) {
			if(wasAnyButtonRecentlyTouched)
				return;

			if(cameraRect.Contains(MousePosition())) {
				// Saves the screenshot first, then hands the file path to the gallery call.
				EtceteraAndroid.saveImageToGallery(SaveScreenshotToSDCard(),"Evo Card");
				wasAnyButtonRecentlyTouched = true;
				Invoke ("ReleaseButtons", buttonsTimeReleaser);
				Camera.main.audio.PlayOneShot(cameraClickSound);
			} else if(flashRect.Contains(MousePosition()) && mFlashEnabled) {
				mFlashEnabled = false;
				CameraDevice.Instance.SetFlashTorchMode(false);
				wasAnyButtonRecentlyTouched = true;
				Invoke ("ReleaseButtons", buttonsTimeReleaser);
			} else if(flashRect.Contains(MousePosition()) && !mFlashEnabled) {
				// The flag takes the call's result, so it stays false if the device does not
				// switch the torch on.
				mFlashEnabled = CameraDevice.Instance.SetFlashTorchMode(true);
				wasAnyButtonRecentlyTouched = true;
				Invoke ("ReleaseButtons", buttonsTimeReleaser);
			} else if(languageRect.Contains(MousePosition())) {
				showLanguage = true;
				wasAnyButtonRecentlyTouched = true;
				Invoke ("ReleaseButtons", buttonsTimeReleaser);
			} else if(showLanguage && spanishRect.Contains(MousePosition())) {
				showLanguage = false;
				PlayerPrefs.SetString("Language", "Spanish");
				wasAnyButtonRecentlyTouched = true;
				Invoke ("ReleaseButtons", buttonsTimeReleaser);
			} else if(showLanguage && englishRect.Contains(MousePosition())) {
				showLanguage = false;
				PlayerPrefs.SetString("Language", "English");
				wasAnyButtonRecentlyTouched = true;
				Invoke ("ReleaseButtons", buttonsTimeReleaser);
			} else if(buyRect.Contains(MousePosition())) {
				Application.OpenURL("http://www.cardshop.example/tienda/");
				wasAnyButtonRecentlyTouched = true;
				Invoke ("ReleaseButtons", buttonsTimeReleaser);
			}
		}
	}

	void OnApplicationPause(bool pause) {
		// On resume the torch flag is cleared and portrait is restored, undoing the landscape
		// orientation set before movies.
		if(!pause) {
			mFlashEnabled = false;
			if (Screen.orientation != ScreenOrientation.Portrait)
				Screen.orientation = ScreenOrientation.Portrait;
		}
	}
	
	void OnApplicationFocus(bool hasFocus) {
		if(hasFocus) {
			// Clearing the flag means the next flash tap takes the turn-on branch.
			mFlashEnabled = false;
		
		}
	}

	/// <summary>
	/// Every case clears the torch flag and forces landscape before starting playback.
	/// </summary>
	public void PlayVideo(Video video) {
		switch(video) {
			case Video.Zenvafen:
				mFlashEnabled = false;
				Screen.orientation = ScreenOrientation.LandscapeLeft;
				Handheld.PlayFullScreenMovie("Zenvafen.mp4", Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
				break;
			case Video.CampNou:
				mFlashEnabled = false;
				Screen.orientation = ScreenOrientation.LandscapeLeft;
				Handheld.PlayFullScreenMovie("Camp Nou.mp4", Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
				break;
			case Video.Montjuic:
				mFlashEnabled = false;
				Screen.orientation = ScreenOrientation.LandscapeLeft;
				Handheld.PlayFullScreenMovie("Montjuic.mp4", Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
				break;
			case Video.SagradaFamilia:
				mFlashEnabled = false;
				Screen.orientation = ScreenOrientation.LandscapeLeft;
				Handheld.PlayFullScreenMovie("Sagrada Familia.mp4", Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
				break;
			case Video.TorreAgbar:
				mFlashEnabled = false;
				Screen.orientation = ScreenOrientation.LandscapeLeft;
				Handheld.PlayFullScreenMovie("Torre Agbar.mp4", Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
				break;
		} 
	}

	/// <summary>
	/// Example: on a 1920-high screen, input y = 100 becomes GUI y = 1820, matching the top-left
	/// origin of the Rects.
	/// </summary>
	public Vector3 MousePosition() {
		// Mouse position with the y axis flipped to GUI coordinates
		return new Vector3(Input.mousePosition.x, (Input.mousePosition.y - Screen.height * 1) * -1, 0);
	}
	
	void ReleaseButtons () {
		wasAnyButtonRecentlyTouched = false;
	}
	
	/// <summary>
	/// Captures the whole screen from the active render target into an RGB texture, writes it as a
	/// PNG under persistentDataPath, then advances and stores the counter.
	/// </summary>
	public string SaveScreenshotToSDCard() {
		// Take screenshot and save as texture2D
		Texture2D sshot = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);
		sshot.ReadPixels (new Rect(0,0, Screen.width, Screen.height), 0, 0, false);
		
		// Encode texture to PNG and delete it
		byte[] bytes = sshot.EncodeToPNG();
		// The texture is only needed for encoding and is destroyed once the PNG bytes exist.
		Destroy(sshot);

		// Save file to the disk
		string screenShotFilePathAndName =Path.Combine(Application.persistentDataPath, "Picture " + pictureCount + ".png");
		File.WriteAllBytes(screenShotFilePathAndName, bytes);
		// The counter is saved only after the write, so a failed write throws before it advances
		// and the same name is used next time.
		pictureCount++;
		PlayerPrefs.SetInt("PictureCount", pictureCount);
		
		return screenShotFilePathAndName;
	}

}
