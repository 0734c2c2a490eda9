/*
 * Controls the gameplay cameras. Tweens move the animated camera rig and set the orthographic size
 * of every listed camera together, while a separate node carries shake offsets. An animator plays
 * walk, boss-entry and shoot triggers, and boss state blocks zoom changes until Reset clears it.
 * It also places the elite glow at one of three screen slots, corrected for aspect ratio, and
 * publishes the last awakened instance in a static field.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CameraController : MonoBehaviour {	
	
	public Animator cameraAnimator;
	public PrimalBody bear;
	public CameraState state = new CameraState();
	public List<Camera> cams;
	public GameObject shakeNode;


	float defaultZoom = 8.6f;
	RandomObjectPack<int> enterAnimationsGenerator;

	Tweener posTween;
	Tweener zoomTween;
	Tweener shakeTween;


	public static CameraController instance;

	public bool bossState = false;

	public void SetState(CameraState newState, float duration)
	{
	    // A non-null state replaces the reference. Null instead resets the current object's fields
	    // to their defaults and clears boss state.
	    if (newState != null)
	    {
            state = newState; 
	    }
	    else
	    {
	        state.zoom = defaultZoom;
	        state.horizontalOffset = 0;
	        state.verticalOffset = 0;
	        state.boss = false;
	        bossState = false;
	    }
	}

	public void SetZoom(float zoom, float duration, float horizontalOffset = 0, float verticalOffset = 0)
	{
		// Tweens and shake are killed before the boss check, so even a call that is blocked still
		// stops camera motion that is running.
		KillTweens();
		if (bossState) return;
		posTween = cameraAnimator.transform.DOLocalMove(new Vector3(horizontalOffset, verticalOffset), duration);
		// The tween starts from the first camera's size and applies each value to all cameras, so
		// cams must hold at least one camera.
		zoomTween = DOVirtual.Float(cams[0].orthographicSize, zoom, duration, value =>
		{
			foreach (var cam in cams)
			{
				cam.orthographicSize = value;
			}
		});
	}

    void SetBoss(bool state)
    {
        if (state)
        {
            SetZoom(10.5f, 2f, 0, 4);
            bossState = true;
        }
        else
        {
            Reset();
        }

    }
    public void KillTweens()
    {
        shakeNode.transform.localPosition = Vector3.zero;
        if (shakeTween != null) shakeTween.Kill();
        if (posTween != null) posTween.Kill();
        if (zoomTween != null) zoomTween.Kill();
    }
	public void Reset()
	{
		KillTweens();
		// bossState is cleared first because SetZoom returns early while it is set.
		bossState = false;
        SetZoom(8.6f, .1f, 0, 0);
	}

    
    public Camera eliteGlowCamera;
    public Transform glowNode;
    Shader eliteReplacementShader;
    public Transform downsampleNode;
    public Transform glowRasterizeQuad1;
    public Transform glowRasterizeQuad2;
    public Material glowRasterizeMaterial;
    public Material glowRasterizeMaterialSmall;

    float[] eliteGlowNodeOffsets = new float[] { 0, +8, -8 };
    float[] eliteGlowShaderOffsets = new float[] { 0, +0.525f, -0.525f };

    
    public void Awake()
    {
        instance = this;
        eliteReplacementShader = Resources.Load<Shader>("Shaders/MonsterShaderDummy");
        eliteGlowCamera.SetReplacementShader(eliteReplacementShader, "EntityType");
    }

    // Camera animation events
    public void Walk()
    {
        cameraAnimator.SetTrigger("walk");
    }

    public void BossEnter()
    {
        cameraAnimator.SetTrigger("bossEnter");
    }

    public void Shake(float amount = 1)
    {
        // Killing with complete set to true snaps the previous shake to its end first. An amount
        // of 2 gives a strength of 0.6 on x and y.
        if ((shakeTween != null)) shakeTween.Kill(true);
        shakeTween = shakeNode.transform.DOShakePosition(0.3f, new Vector3(0.3f * amount, 0.3f * amount,0), 20, 90, false)
        .ChangeEndValue(new Vector3(0, 0, 0))
        .OnComplete(()=> {
            shakeNode.transform.localPosition = new Vector3(0,0,0);
        });
    }

    public void ShakeHit()
    {
        // Unlike Shake, this does not kill an earlier shake and adds no completion reset.
        shakeTween = shakeNode.transform.DOShakePosition(0.3f, new Vector3(0.3f, 0.3f,0), 20, 90, false)
        .ChangeEndValue(new Vector3(0, 0, 0));
    }

    public void SetElitePosition(int pos)
    {
        // Ratio of 16:9 to the current aspect: 1 on a 16:9 screen and about 0.89 on a 2:1 screen.
        // It scales the shader offsets and the quad widths.
        float targetAspect = 1.7777778f / Camera.main.aspect;
        // pos indexes three-entry arrays, so it must be 0, 1 or 2. The downsample node moves to
        // the mirrored x.
        glowNode.transform.localPosition = new Vector3(eliteGlowNodeOffsets[pos], 2.2f, -36.85f);
        downsampleNode.transform.localPosition = new Vector3(-eliteGlowNodeOffsets[pos], 00, 55);
        glowRasterizeMaterial.SetFloat("HorizontalOffset", eliteGlowShaderOffsets[pos] * targetAspect);
        glowRasterizeMaterialSmall.SetFloat("HorizontalOffset", eliteGlowShaderOffsets[pos] * targetAspect);
        glowRasterizeQuad1.localScale = new Vector3(targetAspect * 1.14f, 1, 1);
        glowRasterizeQuad2.localScale = new Vector3(targetAspect * 1.14f, 1, 1);
    }

    public void Shoot()
    {
        cameraAnimator.SetTrigger("shoot");
    }
    public bool shakeTrigger = false;
    public void Update()
    {
        // Setting shakeTrigger to true fires one Shake(2) on the next frame, and the flag is then
        // cleared.
        if(shakeTrigger)
        {
            Shake(2);
            shakeTrigger = false;
        }
    }
}
