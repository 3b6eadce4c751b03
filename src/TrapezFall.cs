/*
 * Drives one trapezoid as it falls toward its seat position by a fixed per-frame gravity step. Its
 * x position and rotation blend from the spawn values to the seat values according to the fraction
 * of the drop already covered. A tap before landing mirrors its slanted top. On reaching the seat
 * it snaps into place and sets seated; CreateTrapez polls this flag before reading the top
 * position and angle it uses to place the next piece.
 */
using UnityEngine;
using System;

public class TrapezFall : MonoBehaviour {
	private bool seated = false;
	private Vector2 seatPosition = new Vector2(0,0);
	private bool reversed = false;
	private float currentTrapezWidth;
	private float currentTrapezHeight;
	public float topAngle;
	public float seatAngle;
	private float rightBorder;
	private float leftBorder;
	private float currentRotation;
	private float startX;
	private float gravity;
	public CreateTrapez manager;
	private bool pileSoundPlayed = false;

	// Use this for initialization
	void Start () {
		startX = transform.position.x;
	}
	
	// Update is called once per frame
	void Update () {
		if(manager.oneFrameInput && !seated) {
			manager.pileAudioPlayer.GetComponent<AudioPlayer>().playTiltPile();
			reverse();
		}
		if(!seated) {
			// Runs from 0 at spawn height to 1 at the seat, e.g. fallFrom 20, seat 10 and y 15
			// give 0.5.
			float rat = 1 - (transform.position.y - seatPosition.y) / (manager.fallFrom - seatPosition.y);

			// seatAngle is in radians, while eulerAngles needs degrees.
			currentRotation = this.seatAngle * rat * 180 / Mathf.PI;
			transform.eulerAngles = new Vector3(0, 0, currentRotation);
			transform.position = new Vector3(startX * (1 - rat) + seatPosition.x * rat, transform.position.y, transform.position.z);
			// Plays the landing sound once, at 90% of the drop.
			if(rat > 0.9 && !pileSoundPlayed) {
          pileSoundPlayed = true;
          manager.pileAudioPlayer.GetComponent<AudioPlayer>().playPile();
			}
		}

		Vector3 pos = transform.position;
		// Moves by gravity per frame at 50 fps, scaled by deltaTime, only while above the seat.
		if(pos.y > seatPosition.y) {
			Vector3 add = new Vector3(0, gravity, 0);
			transform.position += add * Time.deltaTime * 50;
		}
		if(!seated) {
			// The last step can overshoot, so the piece is snapped to the exact seat at z 0.
			if(transform.position.y <= seatPosition.y) {
				currentRotation = this.seatAngle * 180 / Mathf.PI;
				transform.eulerAngles = new Vector3(0, 0, currentRotation);
				Vector3 tmp = transform.position;
				tmp.y = seatPosition.y;
				tmp.x = seatPosition.x;
				tmp.z = 0;
				transform.position = tmp;
				seated = true;
			}
		}
	}

	public bool isSeated() {
		return seated;
	}

	public void setSeatPosition(Vector2 sP) {
		seatPosition = sP;
	}

	public void reverse() {
		reversed = !reversed;
		// Mirroring negates the slope and swaps the heights of the left and right edges.
		topAngle *= -1;
		float tmp = rightBorder;
		rightBorder = leftBorder;
		leftBorder = tmp;
		rebuildMesh();
	}

	public void createTrapez(float currentTrapezWidth, float currentTrapezHeight) {
		this.currentTrapezWidth = currentTrapezWidth;
		this.currentTrapezHeight = currentTrapezHeight;
		// The slope limit is the angle from bottom centre to a top corner, reduced by 2/3 so both
		// edges stay above zero, e.g. 8x4 gives a range of ±30° and edges of about 6.31 and 1.69.
		float maxHeightDiff = Mathf.Atan(currentTrapezHeight/(currentTrapezWidth/2));
		topAngle = UnityEngine.Random.Range(-maxHeightDiff, maxHeightDiff) * 2.0f / 3.0f;
		float heightDiff = Mathf.Tan(topAngle) * currentTrapezWidth / 2;
		rightBorder = currentTrapezHeight + heightDiff;
		leftBorder = currentTrapezHeight - heightDiff;
		rebuildMesh();
	}

	public void setGravity(float gravity) {
		this.gravity = gravity;
	}

	private void rebuildMesh() {
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = new Vector3[4];
		// The local origin is the bottom centre; vertices 2 and 3 are the top-left and top-right
		// corners.
		vertices[0] = new Vector3(-currentTrapezWidth/2, 0, 0);
		vertices[1] = new Vector3(currentTrapezWidth/2, 0, 0);
		vertices[2] = new Vector3(-currentTrapezWidth/2, leftBorder, 0);
		vertices[3] = new Vector3(currentTrapezWidth/2, rightBorder, 0);
		mesh.vertices = vertices;
		
		int[] triangles = new int[6];
		// Two triangles cover the quad.
		triangles[0] = 0;
		triangles[1] = 2;
		triangles[2] = 1;
		triangles[3] = 2;
		triangles[4] = 3;
		triangles[5] = 1;
		mesh.triangles = triangles;
	}

	public float getTopAngle() {
		return topAngle;
	}
	
	public Vector2 getTopSeatPosition() {
		Vector3 currentPos = transform.position;
		// Steps the height along the rotated up axis (-sin, cos), e.g. angle 0 gives a point
		// straight above.
		return new Vector2(currentPos.x - (Mathf.Sin(seatAngle) * currentTrapezHeight), transform.position.y + (Mathf.Cos (seatAngle) * currentTrapezHeight));
	}

	public float getScreenspaceHeight() {
		return Mathf.Cos(seatAngle) * currentTrapezHeight;
	}

	public Vector3 getHighestPosition() {
		Vector3[] vertices = gameObject.GetComponent<MeshFilter>().mesh.vertices;
		// Keeps vertex 0's x and z, takes the largest local y, and adds the position without
		// applying rotation.
		Vector3 highest = vertices[0];
		for(int i = 1; i < vertices.Length; i++) {
			if(highest.y < vertices[i].y) {
				highest.y = vertices[i].y;
			}
		}
		return highest + transform.position;
	}

	public Vector3 getFurthestPoint() {
		// Returns the top-left corner when the piece is left of centre, otherwise the top-right
		// corner.
		if(this.transform.position.x < 0)
			return transform.TransformPoint(transform.GetComponent<MeshFilter>().mesh.vertices[2]);
		return transform.TransformPoint(transform.GetComponent<MeshFilter>().mesh.vertices[3]);
	}
}
