// Does the Unity player's part: creates Zenvafen as the scene would, then turns each line of
// standard input into one frame (see README.md for the commands).
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Player {
	static readonly string[] tags = { "Zenvafen", "CampNou", "Montjuic", "SagradaFamilia", "TorreAgbar", "FormulaJoven", "EmidioTucci", "ElCorteIngles", "CNH_Movil" };

	public static void Main() {
		bool quit = false;
		Application.quitting += () => quit = true;
		Zenvafen app = Load();
		string line;
		while(!quit && (line = Console.ReadLine()) != null)
			Frame(app, line);
	}

	// Creates Zenvafen with the scene's values and models, and sends Start.
	public static Zenvafen Load() {
		Zenvafen app = new Zenvafen { name = "Zenvafen", yOffeset = 50, languageButtonSize = 500, yLanguageOffest = 60 };
		// Missing art: a blank placeholder named after its field.
		foreach(var field in typeof(Zenvafen).GetFields())
			if(typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)) {
				var asset = (UnityEngine.Object)Activator.CreateInstance(field.FieldType);
				asset.name = field.Name;
				field.SetValue(app, asset);
			}
		// The models stand in a 3 x 3 grid between the bottom buttons and the language choices.
		Physics.models.Clear();
		for(int i = 0; i < tags.Length; i++) {
			Transform model = new Transform { name = tags[i], tag = tags[i], area = new Rect(240 * (i % 3), 200 + 180 * (i / 3), 240, 180) };
			Physics.models.Add(model);
			Console.WriteLine("Model " + model.tag + " " + model.area);
		}
		app.SendMessage("Start");
		return app;
	}

	// One frame: the command sets its input, then Update and OnGUI (layout and repaint) are sent.
	public static void Frame(Zenvafen app, string command) {
		string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string verb = words.Length > 0 ? words[0] : "";
		Input.mouseButtonDown = verb == "tap";
		Input.keyDown = verb == "back" ? KeyCode.Escape : KeyCode.None;
		if(verb == "tap")
			Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
		if(verb == "pause" || verb == "resume") {
			app.SendMessage("OnApplicationPause", verb == "pause");
			app.SendMessage("OnApplicationFocus", verb == "resume");
		}
		if(verb == "found" || verb == "lost")
			app.isVisible = verb == "found";
		if(verb == "wait")
			Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
		app.SendMessage("Update");
		app.SendMessage("OnGUI");
		app.SendMessage("OnGUI");
	}
}
