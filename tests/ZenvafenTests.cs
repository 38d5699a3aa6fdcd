using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static and the console is one, so the tests stay in this class,
// which xunit runs one test at a time; each gets its own persistentDataPath.
public class ZenvafenTests {
	// Taps, in Input.mousePosition's pixels, on the player's buttons, language choices and models.
	const string Flash = "tap 100 100", CameraButton = "tap 250 100", Language = "tap 400 100", Buy = "tap 550 100";
	const string Spanish = "tap 360 1000", English = "tap 360 850";
	/// <summary>
	/// These points fall on Load's grid. Montjuic, i = 2, covers x 480 to 720 and y 200 to 380, so
	/// (600, 300) hits it. FormulaJoven, i = 5, covers y 380 to 560. CNH_Movil, i = 8, covers y 560
	/// to 740. The grid ends at y 740, so (10, 1270) misses every model.
	/// </summary>
	const string Montjuic = "tap 600 300", FormulaJoven = "tap 600 450", CNH_Movil = "tap 600 650", NoModel = "tap 10 1270";
	StringWriter console = new StringWriter();

	public ZenvafenTests() {
		Application.persistentDataPath = Directory.CreateTempSubdirectory("Zenvafen").FullName;
		CameraDevice.Instance.hasTorch = true;
		Console.SetOut(console);
	}

	// Does the work on a new Zenvafen, loaded as the player does, and returns what it printed.
	string[] Printed(Action<Zenvafen> work) {
		Zenvafen app = Player.Load();
		// Cleared after Load so that the "Model" lines and whatever Start prints are left out.
		console.GetStringBuilder().Clear();
		work(app);
		return console.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
	}

	// Runs the frames, as the player does, and returns what they printed.
	string[] Run(params string[] commands) {
		return Printed(app => Array.ForEach(commands, command => Player.Frame(app, command)));
	}

	// What the engine did, less the draws.
	string[] Actions(params string[] commands) {
		return Run(commands).Where(line => !line.StartsWith("DrawTexture")).ToArray();
	}

	[Fact]
	public void TapOnAModelPlaysItsMovieOrOpensItsStore() {
		Assert.Equal(new[] { "Screen.orientation LandscapeLeft", "PlayFullScreenMovie Montjuic.mp4" }, Actions(Montjuic));
		Assert.Equal(new[] { "OpenURL http://www.store.example/tienda/moda/facet/facetGlossary.jsp?search=busqueda&question=formula+joven" }, Actions(FormulaJoven));
		Assert.Equal(new[] { "Screen.orientation LandscapeLeft", "PlayFullScreenMovie CNH_Movil.mp4" }, Actions(CNH_Movil));
		Assert.Empty(Actions(NoModel));
	}

	[Fact]
	public void PlayVideoPlaysEachMovieInLandscape() {
		string[] movies = { "Zenvafen.mp4", "Camp Nou.mp4", "Montjuic.mp4", "Sagrada Familia.mp4", "Torre Agbar.mp4" };
		// Each Video value is passed to PlayVideo in declaration order, and each one should give
		// an orientation line followed by its movie.
		Assert.Equal(movies.SelectMany(movie => new[] { "Screen.orientation LandscapeLeft", "PlayFullScreenMovie " + movie }), Printed(app => Array.ForEach(Enum.GetValues<Video>(), app.PlayVideo)));
	}

	[Fact]
	public void BackQuitsAndEndsThePlayer() {
		// Main checks the quit flag before reading each line. Once the back frame's Quit raises
		// Application.quitting, the Montjuic line is never read.
		Console.SetIn(new StringReader("back\n" + Montjuic + "\n"));
		Player.Main();
		string output = console.ToString();
		Assert.Contains("Quit", output);
		Assert.DoesNotContain("PlayFullScreenMovie", output);
	}

	[Fact]
	public void ScreenShowsTheButtonsAndTheHintOnlyWhileTheMarkerIsSeen() {
		string[] draws = {
			"DrawTexture backgroundRenderMode (0.00, 0.00, 720.00, 1280.00)",
			"DrawTexture touchModelButton (175.68, 64.00, 368.64, 92.16)",
			"DrawTexture flashButton (72.00, 1123.84, 92.16, 92.16)",
			"DrawTexture cameraButton (216.00, 1123.84, 92.16, 92.16)",
			"DrawTexture languageButton (360.00, 1123.84, 92.16, 92.16)",
			"DrawTexture buyButton (504.00, 1123.84, 92.16, 92.16)",
		};
		// Frame sends OnGUI twice, so one frame's draws appear twice.
		Assert.Equal(draws.Concat(draws), Run("found"));
		// Only the "found" frame draws the hint, once for each of its two OnGUI calls, which gives
		// the count of 2.
		Assert.Equal(2, Run("", "found", "lost").Count(line => line.Contains("touchModelButton")));
	}

	[Fact]
	public void PictureIsSavedCopiedToTheGalleryAndCountedFromTheLastRun() {
		// A count of 4 stands for earlier runs, so the picture is expected as "Picture 4.png" and
		// the count is saved as 5.
		PlayerPrefs.SetInt("PictureCount", 4);
		Assert.Equal(new[] { "PlayerPrefs PictureCount 5", "PlayOneShot cameraClickSound" }, Actions(CameraButton));
		byte[] png = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Picture 4.png"));
		// The PNG signature, then the width 720 and height 1280 of its header.
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
		// Offset 16 skips the 8-byte signature, the 4-byte chunk length and "IHDR". The values are
		// big-endian: 2 * 256 + 208 = 720 and 5 * 256 = 1280.
		Assert.Equal(new byte[] { 0, 0, 2, 208, 0, 0, 5, 0 }, png.Skip(16).Take(8));
		// The gallery stub names the copy from the title, a space and the original file name.
		Assert.Equal(png, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Gallery", "Evo Card Picture 4.png")));
		Assert.Equal(5, PlayerPrefs.GetInt("PictureCount"));
	}

	[Fact]
	public void FlashSwitchesTheTorchAndStaysOffWhenTheDeviceRefuses() {
		Assert.Equal(new[] { "Torch on", "Torch off" }, Actions(Flash, "wait 1", Flash));
		CameraDevice.Instance.hasTorch = false;
		// With hasTorch false, SetFlashTorchMode still prints its request but returns false, so
		// the second tap asks for "on" again.
		Assert.Equal(new[] { "Torch on", "Torch on" }, Actions(Flash, "wait 1", Flash));
	}

	[Fact]
	public void LanguageChoiceIsSavedAndClosesTheList() {
		string[] lines = Run(Spanish, Language, "wait 1", Spanish, "wait 1", Language, "wait 1", English, "wait 1", English);
		Assert.Contains("DrawTexture english (180.00, 396.80, 360.00, 90.00)", lines);
		Assert.Equal(new[] { "PlayerPrefs Language Spanish", "PlayerPrefs Language English" }, lines.Where(line => !line.StartsWith("DrawTexture")));
		// No line after the English choice mentions english, which shows that the list closed.
		Assert.DoesNotContain(lines.SkipWhile(line => line != "PlayerPrefs Language English"), line => line.Contains("english"));
	}

	[Fact]
	public void BuyOpensTheCardShop() {
		Assert.Equal(new[] { "OpenURL http://www.cardshop.example/tienda/" }, Actions(Buy));
	}

	[Fact]
	public void TapActsOnceUntilTheButtonsAreReleased() {
		// Two Buy taps in a row act once; the tap after the wait acts again, giving 2 lines.
		Assert.Equal(2, Actions(Buy, Buy, "wait 1", Buy).Length);
	}

	[Fact]
	public void BackFromTheBackgroundTurnsToPortraitAndClearsTheTorchFlag() {
		string[] expected = { "Torch on", "Screen.orientation LandscapeLeft", "PlayFullScreenMovie CNH_Movil.mp4", "Screen.orientation Portrait", "Torch on" };
		// After pause and resume, the next Flash asks for "on" again, which shows the torch flag
		// was cleared.
		Assert.Equal(expected, Actions(Flash, CNH_Movil, "pause", "resume", "wait 1", Flash));
	}
}
