/*
 * On Awake, requests a sprite from SpriteProvider by lowercased tag and id, and assigns it to the
 * Image on the same object, unless doNotRestoreOnAwake is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ImageRef : MonoBehaviour
{
	public String spriteGuid;
	public string spriteTag;
	public string spriteId;

	public bool doNotRestoreOnAwake;

	private IDisposable disp;

	void Awake()
	{
		var image = this.GetComponent<Image>();

		if(!this.doNotRestoreOnAwake)
			this.disp = SpriteProvider.Get(this.spriteTag.ToLower(), this.spriteId, (sprite) => image.sprite = sprite);
	}

	void OnDestroy()
	{
		// The handle exists only when Awake made the request, so it is disposed only in that case.
		if (this.disp != null)
			this.disp.Dispose();
	}

}
