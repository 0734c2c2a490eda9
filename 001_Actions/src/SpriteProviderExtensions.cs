using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts a sprite from SpriteProvider on an image or a renderer. When the sprite is not found the
/// fallback is shown (none when not given). The returned handle drops a sprite still downloading.
/// </summary>
public static class SpriteProviderExtensions
{
	public static IDisposable SetSprite(this Image image, TagEnum tag, string name, Sprite fallback = null)
	{
		return SetSprite(image, tag.ToString(), name, fallback);
	}

	public static IDisposable SetSprite(this Image image, string tag, string name, Sprite fallback = null)
	{
		return SpriteProvider.Get(tag, name, sprite => image.sprite = sprite ?? fallback);
	}

	public static void SetSprite(this Image image, Sprite sprite)
	{
		image.sprite = sprite;
	}

	public static IDisposable SetSprite(this SpriteRenderer renderer, TagEnum tag, string name, Sprite fallback = null)
	{
		return SpriteProvider.Get(tag.ToString(), name, sprite => renderer.sprite = sprite ?? fallback);
	}
}
