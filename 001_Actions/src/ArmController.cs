/*
 * Drives the first-person arm. An Animator plays hit and flourish triggers, and a hit-request
 * stream is turned into a delayed hit stream. Weapon skins are swapped by loading prefabs under
 * weaponParent. Child mesh sorting order is pushed back at start and raised once a weapon is
 * attached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;

public class ArmController : InstanceBehaviour {

	public Transform weaponParent;

	public GameObject weaponModel;

	Animator cashedAnimator;

	public IObservable<UniRx.Unit> hit;

	float hitTime = 0;

	bool idle = false;
	

	void Awake()
	{
		cashedAnimator = GetComponent<Animator>();

		SetOrder(-100);

	}

	public IObservable<UniRx.Unit> InstallHitRequestEvent(IObservable<UniRx.Unit> hitRequest)
	{
		// Each request plays the swing at once. The returned stream replays the request 200 ms
		// later, so hit effects land after the swing has started. Delay is cold, so each
		// subscriber to hit opens its own subscription to hitRequest.
		hitRequest.Subscribe(_=> {
			HitAnimation();
		});
		
		hit = hitRequest.Delay(System.TimeSpan.FromMilliseconds(200));
		return hit;
	}

	public float HitAnimation()
	{
		cashedAnimator.speed = 1.2f;
		cashedAnimator.SetTrigger("hit");
		hitTime = Time.time;

		return 0.05f;
	}

	public void FluorishAnimation()
	{
		cashedAnimator.SetTrigger("flourish");

	}

	public void ChangeWeapon(string skinId)
	{
		
		// The old weapon is destroyed before the empty check, so an empty skinId leaves the arm
		// with no weapon at all.
		if (weaponModel != null) Destroy(weaponModel);

		if (string.IsNullOrEmpty(skinId))
		{
			//требование было - дефолтное оружие невидимо
			return;
		}
		
		
		var weaponRes = Resources.Load<GameObject>("Prefabs/Weapons/" + skinId);
		weaponModel = Instantiate(weaponRes);
		weaponModel.transform.parent = weaponParent;
		weaponModel.transform.localPosition = Vector3.zero;
		weaponModel.transform.localRotation = Quaternion.identity;
		weaponModel.transform.localScale = new Vector3(0.45f, 0.45f, 0.45f);
		// Copying the layer keeps the weapon visible to the same cameras as the arm. SetOrder then
		// raises every child mesh, the arm included, to 101.
		weaponModel.layer = gameObject.layer;
		SetOrder(101);
	}
	void SetOrder(int order)
	{
		var meshes = GetComponentsInChildren<MeshRenderer>();
		foreach (var mesh in meshes)
		{
			mesh.sortingOrder = order;
		}
	}
	void Update ()
	{
        
	}

    IEnumerator ReturnToIdle()
    {
        float processTime = 0.2f;
        float startTime = Time.time;
        float delta = 0;
        Quaternion startRotation = transform.localRotation;
        while (delta < processTime)
        {
            float ratio = delta / processTime;
            transform.localRotation = Quaternion.Lerp(startRotation, Quaternion.Euler(Vector3.zero), ratio);
            yield return null;
            delta = Time.time - startTime;
        }
    }
}
