using UnityEngine;

public class InfoTxt : MonoBehaviour {
	private int decay = 0;
	private string nextTxt = string.Empty;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		GetComponent<GUIText>().text = nextTxt;
		decay = Mathf.Max(decay-1, 0);
		// Text is held for 200 frames, then drops its first character each frame until empty.
		if(decay <= 0 && GetComponent<GUIText>().text.Length > 0) {
			nextTxt = GetComponent<GUIText>().text.Substring(1);
		}
	}

	public void setNextTxt(string txt) {
		this.nextTxt = txt;
		this.decay = 200;
	}
}
