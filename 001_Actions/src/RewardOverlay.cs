using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds a reward grid and an accept button for a reward overlay; no behaviour of its own.
/// </summary>
public class RewardOverlay : MonoBehaviour {
	public AbstractGrid grid;
	public Button accept;

	// Use this for initialization
	void Start(){

	}

	// Update is called once per frame
	void Update(){

	}
}
