/*
 * Animates a horizontal strip of nodes inside a ScrollRect. After Init, the strip jumps past the
 * last node, slides to the anchor node, and only then allows horizontal scrolling again. Every
 * frame, the node nearest the target centre is tweened to highlightScaleFactor while all others
 * are tweened back to normal scale.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UINodeMover : MonoBehaviour {
	private GameObject[] nodeViews;
    public GameObject MamaGameObjectWithScreen;
    public GameObject closestToCenter;
    public Vector3 highlightScaleFactor = new Vector3(1.15f, 1.15f, 1.0f);
    public RectTransform thisRect;
    public RectTransform targetRect;
    public Vector2 center;
    private string AName;
    private int AnchorEndPosition = 1;
    private float NodePosx;

    private bool StatusCentr;
    private int ActiveNumber;
    private bool StatusMotion;
    private int K;
    private ScrollRect scrollRect;

    /// <summary>
    /// Must run before the mover is used, because Update, OnEnable and the tweens all read
    /// nodeViews, scrollRect and thisRect.
    /// </summary>
    public void Init(GameObject[] ObjectsOnTaskatel, ScrollRect SC,float nodeStartpointX = 100)
    {
        scrollRect = SC;
        StatusMotion = true;
        StatusCentr = false;
        nodeViews = ObjectsOnTaskatel;
        NodePosx = nodeStartpointX;
        thisRect = this.gameObject.GetComponent<RectTransform>();
        // Called directly because Unity's own OnEnable may already have run and returned while
        // nodeViews was still null.
        OnEnable();
    
        if(targetRect != null)
            center = new Vector2(targetRect.position.x + (targetRect.sizeDelta.x * 0.5f), targetRect.position.y + (targetRect.sizeDelta.y * 0.5f));
	}

	public void Update () 
	{
	    if(targetRect != null)
	    {
		    // iterate over all NodePointViews and check which is closest to the center
		    GameObject candidate = null;
		    // Nodes more than 10000 units from the centre are never highlighted.
		    float candidateDistance = 10000;
		    foreach(GameObject NODE in nodeViews)
		    {
                Vector2 CalcCord = new Vector2( NODE.GetComponent<RectTransform>().position.x, NODE.GetComponent<RectTransform>().position.y)
                                  + NODE.GetComponent<RectTransform>().sizeDelta * 0.5f;

			    float distance = Vector2.Distance(CalcCord , center);
                if(distance < candidateDistance){
                    candidate = NODE;
                    candidateDistance = distance;
			    }
                // All nodes are reset each frame, then only the winner is scaled up after the
                // loop.
                NODE.GetComponent<RectTransform>().DOScale(Vector3.one, 0.25f);
            }
		
		    if(candidate != null)
		    {
                // scale up
                candidate.GetComponent<RectTransform>().DOScale(highlightScaleFactor, 0.25f);
		    }
	    }
	}

    //метод устанавливает опорный якорь камеры на позиции по ноду
    public void ClasterToAnchorNoda(int pos)
    {

        // Clamped to the node count: with 5 nodes, pos 8 becomes 5, which selects index 0. The
        // default of 1 selects the last node. The value must be at least 1 for DoAnorch to index
        // inside the array.
        AnchorEndPosition = pos;
        if (pos > nodeViews.Length)
        {
            AnchorEndPosition = nodeViews.Length;
        }
    }

    public void  OnEnable()
    {
        // Skips the animation when there is no strip or only one node.
        if (nodeViews == null || nodeViews.Length <= 1)
            return;

        scrollRect.horizontal = false;

        // A zero-duration move places the strip 1000 units beyond the last node before the visible
        // slide starts.
        thisRect.DOAnchorPosX(- nodeViews[nodeViews.Length - 1].GetComponent<RectTransform>().localPosition.x - 1000, 0).OnComplete(DoAnorch);

    }

    void DoAnorch ()
    {
        if (nodeViews == null  || nodeViews.Length <=1 )
            return;
        this.gameObject.SetActive(true);

        // The slide takes one twentieth of a second per node, so 10 nodes take 0.5 s.
        thisRect.DOAnchorPosX(nodeViews[nodeViews.Length - AnchorEndPosition].GetComponent<RectTransform>().localPosition.x + NodePosx, nodeViews.Length / 20f).OnComplete(OverComplit);
        
    }

    private void OnDisable()
    {
        if (nodeViews == null)
            return;

        // Locks scrolling and moves the strip far off to the left.
        scrollRect.horizontal = false;
        thisRect.DOAnchorPosX(-10000, 0);
        gameObject.SetActive(false);
    }

    void  OverComplit() {
        // Scrolling is allowed again only after the slide has finished.
        scrollRect.horizontal = true;
    }
}
