/*
 * Plays the game through Program.command and Host.Frame, then checks the scene, the GUIText
 * strings, printed "sound:" lines, the prefs file and saved pictures. The constructor gives each
 * test a fresh temporary working directory, captures console output and seeds Random. Each test
 * then builds a scene with newScene. framesUntil is the usual way to wait for an outcome, and
 * fails rather than looping for ever.
 */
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
		// PlayerPrefs and the screenshot folder use relative paths, so a new directory means no
		// prefs.txt and no folders from an earlier test.
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
		// Sound lines and everything else the program prints go into output, which tests search or
		// clear.
		Console.SetOut(output);
		Input.touchCount = 0;
		// A fixed seed makes the random draws repeat from run to run.
		UnityEngine.Random.InitState(1);
	}

	void newScene() {
		// Without this, shapes from the previous scene would stay in Host.scene and keep running
		// next to the new ones.
		Host.scene.Clear();
		manager = Program.buildScene();
	}

	string score() { return manager.scoreTxt.GetComponent<GUIText>().text; }
	string info() { return manager.infoTxt.GetComponent<GUIText>().text; }
	float cameraSize() { return manager.mainCamera.GetComponent<Camera>().orthographicSize; }
	List<TrapezFall> shapes() { return Host.scene.Select(g => g.GetComponent<TrapezFall>()).Where(t => t != null).ToList(); }

	/// <summary>
	/// Checks done before each frame and returns how many frames ran. It returns 0 when done holds
	/// at once, and fails after 20000 frames.
	/// </summary>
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
		// One frame runs Start and Update once. Only clones are in Host.scene, so shapes() finds
		// just the first falling shape.
		Program.command("1");
		TrapezFall first = shapes().Single();
		framesUntil(() => score() == "1");
		Assert.True(first.isSeated());
		Assert.Equal(new Vector3(0, 0, 0), first.transform.position);
		Assert.Contains("sound: pile", output.ToString());
		// Once the first shape is seated, the last shape is a new one. Ten frames later it must be
		// lower and still falling.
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
		// Score 6 beats the stored 5, so a picture named after the score appears under folders.
		framesUntil(() => File.Exists("folders/score_6.png"));
		Assert.Equal(6, PlayerPrefs.GetInt("highscore", 0));
		Program.command("6");
		// The info text uses \r\n breaks, which Main turns into spaces when it prints.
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
		// A score below the stored 7 saves no picture, so the folder is never made.
		Assert.False(Directory.Exists("folders"));
		Program.command("tap");
		Assert.DoesNotContain(shapes(), old.Contains);
		Assert.Equal("0", score());
		Assert.False(shapes().Single().isSeated());
		Assert.Equal(1, PlayerPrefs.GetInt("nbSessions", -1));
	}

	[Fact]
	public void startMessageShowsGamesAndHighScoreAfterTwentyGames() {
		// The sessions count is 18 before the first scene and 20 before the third. The third scene
		// reports 20 games and stores 21.
		PlayerPrefs.SetInt("nbSessions", 18);
		newScene();
		Program.command("1");
		Assert.Equal(startText, info());
		Assert.Equal(19, PlayerPrefs.GetInt("nbSessions", -1));
		PlayerPrefs.SetInt("highscore", 7);
		newScene();
		Program.command("1");
		Assert.Equal(startText, info());
		newScene();
		Program.command("1");
		Assert.Equal("games : 20\r\nhighscore :7", info());
		Assert.Equal(21, PlayerPrefs.GetInt("nbSessions", -1));
	}

	[Fact]
	public void tapFlipsTheFallingShapeOnce() {
		newScene();
		Program.command("1");
		TrapezFall shape = shapes().Single();
		float angle = shape.topAngle;
		Vector3[] before = shape.GetComponent<MeshFilter>().mesh.vertices;
		Program.command("tap");
		Assert.Contains("sound: tilt", output.ToString());
		Assert.Equal(-angle, shape.topAngle);
		Vector3[] after = shape.GetComponent<MeshFilter>().mesh.vertices;
		// A flip swaps the heights of vertices 2 and 3.
		Assert.Equal((before[2].y, before[3].y), (after[3].y, after[2].y));
		Program.command("1");
		// Holding the touch for five frames flips only once, bringing the angle back. A new press
		// of enter then flips it again.
		Input.touchCount = 1;
		Program.command("5");
		Assert.Equal(angle, shape.topAngle);
		Input.touchCount = 0;
		Program.command("1");
		Program.command("enter");
		Assert.Equal(-angle, shape.topAngle);
	}

	[Fact]
	public void pileBreaksWhenAShapeSticksOut() {
		newScene();
		breakPile();
		TrapezFall last = shapes().Last();
		List<GameObject> pieces = Host.scene.Where(g => g.GetComponent<Explosion>() != null).ToList();
		Assert.NotEmpty(pieces);
		// All the pieces start at the furthest point of the shape that broke the pile.
		Assert.All(pieces, p => Assert.Equal(last.getFurthestPoint(), p.transform.position));
		float size = cameraSize();
		Program.command("100");
		Assert.All(shapes(), s => Assert.True(s.isSeated()));
		Assert.Equal(last, shapes().Last());
		Assert.True(cameraSize() > size + 5);
	}

	[Fact]
	public void breakCheckUsesTheScreenEdges() {
		// Each pair is an x for the seated first shape and whether one frame later the pile should
		// break, just inside and just outside 6 on each side.
		foreach((float x, bool breaks) in new[] { (5.99f, false), (6.01f, true), (-5.99f, false), (-6.01f, true) }) {
			output.GetStringBuilder().Clear();
			newScene();
			Program.command("1");
			framesUntil(() => shapes()[0].isSeated());
			shapes()[0].transform.position = new Vector3(x, 0, 0);
			Program.command("1");
			Assert.Equal(breaks, output.ToString().Contains("sound: break"));
		}
	}

	[Fact]
	public void firstGameStartsWithSlowerShapes() {
		newScene();
		// The second newScene runs after the first game has written its prefs, so it is not the
		// first game and scores sooner.
		Assert.Equal(190, framesUntil(() => score() == "1"));
		Assert.Equal(95, framesUntil(() => score() == "2"));
		newScene();
		Assert.Equal(40, framesUntil(() => score() == "1"));
	}

	[Fact]
	public void menuTurnsSoundOffAndOn() {
		newScene();
		Program.command("menu");
		Program.command("1");
		Assert.Equal("sound off", info());
		output.GetStringBuilder().Clear();
		newScene();
		framesUntil(() => score() == "1");
		Program.command("tap");
		Assert.DoesNotContain("sound:", output.ToString());
		Program.command("menu");
		Program.command("1");
		Assert.Equal("sound on", info());
		Assert.Equal(1, PlayerPrefs.GetInt("soundOn", 0));
		Program.command("tap");
		Assert.Contains("sound: tilt", output.ToString());
	}

	[Fact]
	public void infoTextStaysThenLosesALetterEachFrame() {
		newScene();
		Program.command("200");
		Assert.Equal(startText, info());
		Program.command("1");
		Assert.Equal(startText.Substring(1), info());
		Program.command((startText.Length - 1).ToString());
		Assert.Equal("", info());
	}

	[Fact]
	public void explosionDriftsShrinksAndGoes() {
		newScene();
		// The explosion is an asset outside the scene, so only its clone runs.
		GameObject piece = (GameObject)GameObject.Instantiate(manager.explosion, new Vector3(0, 0, 0), Quaternion.identity);
		Program.command("1");
		Vector3 first = piece.transform.position;
		Program.command("1");
		Vector3 second = piece.transform.position;
		Program.command("1");
		Assert.NotEqual(first, second);
		// The two steps must match, so the piece drifts at a steady rate. 0.729 is 0.9 cubed after
		// three frames.
		Assert.Equal(second.x - first.x, piece.transform.position.x - second.x, 4);
		Assert.Equal(0.729f, piece.transform.localScale.x, 4);
		Program.command("13");
		// Destroy only marks the piece, and Host.Frame drops it from the scene at the end of that
		// frame.
		Assert.Contains(piece, Host.scene);
		Program.command("1");
		Assert.DoesNotContain(piece, Host.scene);
		// With twenty pieces, at least one must move right and one must move up.
		List<GameObject> pieces = Enumerable.Range(0, 20).Select(i => (GameObject)GameObject.Instantiate(manager.explosion, new Vector3(0, 0, 0), Quaternion.identity)).ToList();
		Program.command("1");
		Vector3[] starts = pieces.Select(p => p.transform.position).ToArray();
		Program.command("1");
		Assert.Contains(pieces, p => p.transform.position.x > starts[pieces.IndexOf(p)].x);
		Assert.Contains(pieces, p => p.transform.position.y > starts[pieces.IndexOf(p)].y);
	}

	[Fact]
	public void escapeEndsTheProgram() {
		// Application.Quit calls Environment.Exit, so the program runs in its own process to avoid
		// ending the test runner.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", typeof(Program).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true };
		using(Process game = Process.Start(start)) {
			// One frame, then escape; the test waits up to thirty seconds for exit code 0.
			game.StandardInput.WriteLine("1\nescape");
			bool ended = game.WaitForExit(30000);
			if(!ended)
				game.Kill();
			Assert.True(ended);
			Assert.Equal(0, game.ExitCode);
		}
	}
}
