/*
 * Runs the stacking game: it spawns each trapezoid at the top of the view and waits for it to
 * land. A landed piece sets the seat position and accumulated angle for the next piece, which is
 * spawned slightly taller and narrower while the camera follows the top of the stack. If a landed
 * corner falls outside the screen, the phase switches to 1 and the camera zooms out over the whole
 * pile. A new high score then triggers a screenshot, and the next tap restarts. oneFrameInput is
 * true only for the frame of a new tap, and falling pieces read it to flip themselves.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class CreateTrapez : MonoBehaviour {
	public GameObject trapez;
	public GameObject mainCamera;
	public GameObject explosion;
	private GameObject lastTrapez;
	private float currentTrapezWidth;
	private float currentTrapezHeight;
	public float fallFrom;
	private Vector2 currentSeatPosition = new Vector2(0, 0);
	private float seatAngle;
	/// <summary>
	/// 0 while stacking, 1 once the pile has broken.
	/// </summary>
	private int gamePhase = 0;
	public GameObject scoreTxt;
	public GameObject infoTxt;
	private bool inputOn = false;
	public bool oneFrameInput = false;
	private bool pictureTaken = false;
	private List<GameObject> pillar = new List<GameObject>();

	private int sessionNb = -1;
	private int highScore;
	private String scoreFileName = String.Empty;
	public GameObject pileAudioPlayer;
	/// <summary>
	/// Frame countdown; -1 means idle, and reaching 0 shows the saved-screenshot message.
	/// </summary>
	private int infoScreenWait = -1;
	
	// Use this for initialization
	void Start () {
		highScore = PlayerPrefs.GetInt("highscore", 0);
		// The default of -1 becomes 0 in reset, so the first-ever session is 0, which softens
		// gravity in newTrapez.
		sessionNb = PlayerPrefs.GetInt("nbSessions", -1);
		// When a screenshot finishes saving, infoScreenshot starts a 5-frame countdown.
		ScreenshotManager.ScreenshotFinishedSaving += this.infoScreenshot;
		if(sessionNb < 20)
			infoTxt.GetComponent<InfoTxt>().setNextTxt ("Tap the screen \r\nto flip shapes.");
		else
			infoTxt.GetComponent<InfoTxt>().setNextTxt ("games : " + sessionNb + "\r\nhighscore :"+highScore);
		reset();
	}

	/// <summary>
	/// Joins all lines with no separators between them; any exception returns null.
	/// </summary>
	string load(string fileName){
    try{
      string data = String.Empty;
      string line;

      StreamReader reader = new StreamReader(fileName, System.Text.Encoding.Default);

      using(reader) {
        do {
          line = reader.ReadLine();
          if (line != null) {
            data += line;
          }
        }
        while(line != null);

        reader.Close();

        return data;
      }
    }
    catch{
      return null;
    }
	}

	void reset() {
		// Each reset counts as a new session and is persisted.
		sessionNb++;
		PlayerPrefs.SetInt("nbSessions", sessionNb);
		gamePhase = 0;
		seatAngle = 0;
		currentSeatPosition = new Vector2(0, 0);
		currentTrapezWidth = 8;
		currentTrapezHeight = 4;
		// Removes the previous pillar's objects before building a new one.
		foreach(GameObject g in pillar)
			Destroy(g);
		pillar = new List<GameObject>();
		mainCamera.GetComponent<CameraMove>().reset();
		pictureTaken = false;
		newTrapez();
	}

	// Update is called once per frame
	void Update () {
		if(infoScreenWait >= 0)
			infoScreenWait --;
		if(infoScreenWait == 0)
			infoTxt.GetComponent<InfoTxt>().setNextTxt ("high score \r\nsaved as \r\n/folders\r\n/"+scoreFileName+".png");

		oneFrameInput = false;
		if(Input.GetKey(KeyCode.Escape))
			Application.Quit();
		// inputOn stays set while the touch or key is held, so oneFrameInput fires only on the
		// first frame.
		if(Input.touchCount == 1 || Input.GetKeyDown("enter")) {
			if(!inputOn) {
				inputOn = true;
				oneFrameInput = true;
			}
		}
		else {
			inputOn = false;
		}
		if(gamePhase == 0 && lastTrapez) {
			TrapezFall tf = lastTrapez.GetComponent<TrapezFall>();

			if(tf.isSeated()) {
				float pW = mainCamera.GetComponent<Camera>().pixelWidth;
				Vector3[] vertices = lastTrapez.GetComponent<MeshFilter>().mesh.vertices;
				int i = 0;
				while(i < vertices.Length) {
					Vector3 worldP = lastTrapez.transform.TransformPoint(vertices[i]);
					Vector3 screenP = mainCamera.GetComponent<Camera>().WorldToScreenPoint(worldP);
					float screenX = screenP.x;
					// Any vertex outside the screen's left or right edge ends the game; the sound
					// and the 10 explosions run once for each offending vertex.
					if(screenX < 0 || screenX > pW) {
						pileAudioPlayer.GetComponent<AudioPlayer>().playBreakPile();
						gamePhase = 1;
						for(int j = 0; j < 10; j++) {
							Vector3 expPos = lastTrapez.GetComponent<TrapezFall>().getFurthestPoint();
							GameObject expl = Instantiate(explosion, expPos, Quaternion.identity) as GameObject;
							expl.transform.localScale *= UnityEngine.Random.Range(1, 10);
						}
					}
					
					i++;
				}
				currentSeatPosition = tf.getTopSeatPosition();
				seatAngle += tf.getTopAngle();
				// Centres the view half an initial height above the new top, but never below the
				// start position, e.g. top 10 with half-size 6 gives a centre of 13.
				mainCamera.GetComponent<CameraMove>().setTarget(new Vector3(0, Mathf.Max(mainCamera.GetComponent<CameraMove>().startingYPos, currentSeatPosition.y + mainCamera.GetComponent<CameraMove>().targetOrthoSizeH/2), -10));
				// Zooms in 1% per landing down to half the starting size, e.g. 6 becomes 5.94,
				// stopping at 3.
				mainCamera.GetComponent<CameraMove>().setOrthoTarget(Mathf.Max(mainCamera.GetComponent<Camera>().orthographicSize * 0.99f, mainCamera.GetComponent<CameraMove>().targetOrthoSizeH/2));
				// Each landing makes the next piece 0.3% taller and 0.3% narrower.
				currentTrapezHeight *= 1.003f;
				currentTrapezWidth *= 0.997f;
				if(gamePhase == 0)
					newTrapez();
			}
		}
		if(gamePhase == 1) {
			// Frames at least 50 units, e.g. a top at 80 gives a centre of 40 and a size of 40.5.
			float highestPos = Mathf.Max(lastTrapez.GetComponent<TrapezFall>().getHighestPosition().y, 50);
			mainCamera.GetComponent<CameraMove>().setTarget(new Vector3(0, highestPos/2, -10));
			mainCamera.GetComponent<CameraMove>().setOrthoTarget(highestPos/2 + 0.5f);
			// The screenshot waits until the zoom is within 0.01 of its target.
			if(mainCamera.GetComponent<CameraMove>().getOrthoStability() < 0.01 && !pictureTaken && pillar.Count > highScore) {
				highScore = pillar.Count - 1;
				PlayerPrefs.SetInt("highscore", highScore);
				scoreFileName = "score_" + highScore.ToString();
				StartCoroutine(ScreenshotManager.Save(scoreFileName, "folders", true));
				
				pictureTaken = true;
			}
			if(oneFrameInput) {
        // A tap restarts only after the screenshot is taken, or when there is no new record.
        if(pictureTaken || pillar.Count <= highScore) {
					reset();
				}
			}
		}	
	}

	public void infoScreenshot(){ 
		infoScreenWait = 5; 
	}
	private void newTrapez() {

		// Spawns the piece at the top edge of the current view.
		fallFrom = mainCamera.transform.position.y + mainCamera.GetComponent<Camera>().orthographicSize;
		lastTrapez = Instantiate(trapez, new Vector3(mainCamera.transform.position.x, fallFrom, -1), Quaternion.identity) as GameObject;
		lastTrapez.GetComponent<TrapezFall>().manager = this;
		lastTrapez.GetComponent<TrapezFall>().setSeatPosition(currentSeatPosition);
		lastTrapez.GetComponent<MeshRenderer>().material.SetColor("_fill", new Color(UnityEngine.Random.Range(0.5f, 0.9f), UnityEngine.Random.Range(0.3f, 0.8f), UnityEngine.Random.Range(0.0f, 0.5f)));
		lastTrapez.GetComponent<MeshRenderer>().material.SetColor("_stroke", new Color(1, 1, 1));
		lastTrapez.GetComponent<MeshRenderer>().material.SetFloat("_weight", 0.03f);
		lastTrapez.GetComponent<TrapezFall>().createTrapez(currentTrapezWidth, currentTrapezHeight);
		lastTrapez.GetComponent<TrapezFall>().seatAngle = seatAngle;
		// Gravity is proportional to the drop distance, so at 50 fps every fall takes about 37.5
		// frames. In session 0 the first pieces are slowed by (count+1)/5, e.g. 0.2 for the first
		// piece.
		lastTrapez.GetComponent<TrapezFall>().setGravity(-(fallFrom - currentSeatPosition.y) * ( sessionNb != 0 ? 1 : Mathf.Min((pillar.Count+1)/5.0f, 1)) / 37.5f);
		pillar.Add(lastTrapez);
		// The displayed score excludes the piece just spawned.
		scoreTxt.GetComponent<GUIText>().text = (pillar.Count - 1) + "";
	}

}
