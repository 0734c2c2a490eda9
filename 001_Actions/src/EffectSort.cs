/*
 * Sets the draw order of background effect sprites by depth and switches the fog, skull and
 * lightning effects on and off. On Start, the sprites under skulls and lightning get sorting
 * orders from 200 upward by z. The front particle renderers are raised above those sprites, the
 * fog is turned on and the effects are hidden. SetColor tints both fog particle materials.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectSort : MonoBehaviour
{
	public GameObject lightning;
	public GameObject skulls;
	public GameObject fog;
	public ParticleSystem bgFog;
	public ParticleSystem fgFog;
	public List<GameObject> frontParticles;

	void Sort(GameObject inObj)
	{
		var gefe = new List<SpriteRenderer>();
		var children = inObj.GetComponentsInChildren<SpriteRenderer>();
		foreach (var child in children)
		{		
			gefe.Add(child);
		}
		// Sorts by ascending z, so farther sprites get higher orders; z values 5, 1 and 3 get
		// orders 202, 200 and 201.
		gefe.Sort((f1, f2) => f1.transform.position.z >= f2.transform.position.z ? 1 : -1);
		

		for (int i = 0; i < gefe.Count; i++)
		{
			gefe[i].sortingOrder = i + 200;
		}

		foreach (var frontParticle in frontParticles)
		{
			var parts = frontParticle.GetComponentsInChildren<ParticleSystem>();
			foreach (var particleSystem in parts)
			{
				// Front particles get an order above every sorted sprite.
				var partRenderer = particleSystem.GetComponent<Renderer>();
				// Max never lowers an order, so after both Sort calls the floor is 200 plus the
				// larger of the two sprite counts.
				partRenderer.sortingOrder = Mathf.Max(partRenderer.sortingOrder, gefe.Count + 200);
			}
		}
	}

	void Start()
	{
		Sort(skulls);
		Sort(lightning);

		fog.gameObject.SetActive(true);

		Show(false);
	} 

	public void SetColor(Color col)
	{
		// Reading .material gives each renderer its own material instance, so the tint changes
		// only these two fog renderers.
		bgFog.GetComponent<Renderer>().material.SetColor("_TintColor", col);
		fgFog.GetComponent<Renderer>().material.SetColor("_TintColor", col);
	}

	public void Show(bool show)
	{
		// Showing turns on skulls and fog but leaves lightning unchanged; hiding turns off
		// lightning and skulls but leaves fog on.
		if (show)
		{
			skulls.gameObject.SetActive(true);

			fog.gameObject.SetActive(true);
		} else
		{
			lightning.gameObject.SetActive(false);
			skulls.gameObject.SetActive(false);
		}
	}
}
