// The start: does the host's part. buildScene makes the objects that the game's Unity scene holds
// and links them; Main then runs frames from typed commands, one a line.
using System;
using UnityEngine;

public static class Program {
	public static CreateTrapez buildScene() {
		GameObject mainCamera = new GameObject("Main Camera");
		mainCamera.AddComponent<Camera>();
		GameObject floor = new GameObject("floor");
		floor.transform.localScale = new Vector3(20, 1, 1);
		mainCamera.AddComponent<CameraMove>().floor = floor;

		GameObject infoTxt = new GameObject("info");
		infoTxt.AddComponent<GUIText>();
		infoTxt.AddComponent<InfoTxt>();
		GameObject scoreTxt = new GameObject("score");
		scoreTxt.AddComponent<GUIText>();

		GameObject audio = new GameObject("audio");
		AudioPlayer player = audio.AddComponent<AudioPlayer>();
		player.pile = new AudioClip[3];
		for(int i = 0; i < player.pile.Length; i++)
			player.pile[i] = new AudioClip { name = "pile " + (i + 1) };
		player.breakPile.name = "break";
		player.tiltPile.name = "tilt";
		player.mainCamera = mainCamera;
		player.infoTxt = infoTxt;

		// Assets stay out of Host.scene, so these originals never run; only their copies do.
		GameObject trapez = new GameObject("trapez", true);
		trapez.AddComponent<MeshFilter>();
		trapez.AddComponent<MeshRenderer>();
		trapez.AddComponent<TrapezFall>();
		GameObject explosion = new GameObject("explosion", true);
		explosion.AddComponent<Explosion>();

		CreateTrapez manager = new GameObject("manager").AddComponent<CreateTrapez>();
		manager.trapez = trapez;
		manager.mainCamera = mainCamera;
		manager.explosion = explosion;
		manager.scoreTxt = scoreTxt;
		manager.infoTxt = infoTxt;
		manager.pileAudioPlayer = audio;
		return manager;
	}

	// A number lets that many frames pass; tap touches the screen and enter, menu or escape holds that key, for one frame.
	public static void command(string line) {
		int frames;
		// A number runs that many frames with no input; zero or a negative runs none. Any other
		// line, even an empty one, is held as a key of that name.
		if(int.TryParse(line, out frames)) {
			for(int i = 0; i < frames; i++)
				Host.Frame();
			return;
		}
		if(line == "tap")
			Input.touchCount = 1;
		else
			Input.keys.Add(line);
		Host.Frame();
		// Input is cleared after the frame, so a tap or key lasts one frame; lastKeys still holds
		// the key, so GetKeyDown fires only once.
		Input.touchCount = 0;
		Input.keys.Clear();
	}

	public static void Main() {
		CreateTrapez manager = buildScene();
		string line;
		while((line = Console.ReadLine()) != null) {
			command(line.Trim());
			// Line breaks in the info text are flattened so each command prints one line.
			Console.WriteLine("score: " + manager.scoreTxt.GetComponent<GUIText>().text + " | info: " + manager.infoTxt.GetComponent<GUIText>().text.Replace("\r\n", " "));
		}
	}
}
