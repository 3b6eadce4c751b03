using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static: the tests of this one class run one at a time, each from clean prefs.
public class GameTests {
	const string startText = "Tap the screen \r\nto flip shapes.";
	StringWriter output = new StringWriter();
	CreateTrapez manager;

	public GameTests() {
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
		Console.SetOut(output);
		Input.touchCount = 0;
		UnityEngine.Random.InitState(1);
	}

	void newScene() {
		Host.scene.Clear();
		manager = Program.buildScene();
	}

	string score() { return manager.scoreTxt.GetComponent<GUIText>().text; }
	string info() { return manager.infoTxt.GetComponent<GUIText>().text; }
	float cameraSize() { return manager.mainCamera.GetComponent<Camera>().orthographicSize; }
	List<TrapezFall> shapes() { return Host.scene.Select(g => g.GetComponent<TrapezFall>()).Where(t => t != null).ToList(); }

	int framesUntil(Func<bool> done) {
		int frames = 0;
		for(; !done(); frames++) {
			Assert.True(frames < 20000);
			Host.Frame();
		}
		return frames;
	}

	void breakPile() {
		framesUntil(() => output.ToString().Contains("sound: break"));
	}

	[Fact]
	public void shapeFallsAndSeatsOnThePile() {
		newScene();
		Program.command("1");
		TrapezFall first = shapes().Single();
		framesUntil(() => score() == "1");
		Assert.True(first.isSeated());
		Assert.Equal(new Vector3(0, 0, 0), first.transform.position);
		Assert.Contains("sound: pile", output.ToString());
		TrapezFall next = shapes().Last();
		float top = next.transform.position.y;
		Program.command("10");
		Assert.True(next.transform.position.y < top && !next.isSeated());
	}

	[Fact]
	public void higherScoreSavesPictureAndHighScore() {
		PlayerPrefs.SetInt("highscore", 5);
		newScene();
		breakPile();
		Assert.Equal("6", score());
		framesUntil(() => File.Exists("folders/score_6.png"));
		Assert.Equal(6, PlayerPrefs.GetInt("highscore", 0));
		Program.command("6");
		Assert.Equal("high score \r\nsaved as \r\n/folders\r\n/score_6.png", info());
		Program.command("tap");
		Assert.Equal("0", score());
	}

	[Fact]
	public void lowerScoreKeepsHighScoreAndTapStartsNewGame() {
		PlayerPrefs.SetInt("highscore", 7);
		newScene();
		breakPile();
		List<TrapezFall> old = shapes();
		Program.command("200");
		Assert.Equal(7, PlayerPrefs.GetInt("highscore", 0));
		Assert.False(Directory.Exists("folders"));
		Program.command("tap");
		Assert.DoesNotContain(shapes(), old.Contains);
		Assert.Equal("0", score());
		Assert.False(shapes().Single().isSeated());
		Assert.Equal(1, PlayerPrefs.GetInt("nbSessions", -1));
	}
}
