/*
 * Keeps an ink effect over the charge background of an enemy's status bar. Init binds the proxy's
 * position parameter to look up that enemy's UI and its canvas, and a die listener clears the bar.
 * Update converts the charge background into a screen point and casts a ray from the first camera.
 * It places the effect 14 units along that ray, with z set to 0.
 */
using System.Linq;
using UnityEngine;

public class EnemyEffectViewInk : VisualEffectView
{
	private EnemyStatusBar enemyStatusBar;
	private Canvas _canvasUi;

	public override System.IDisposable Init()
	{
		var collect = new ConnectionCollector();

		collect.add = EffectViewProxy.GetParameter("position").Bind(s =>
		{
			int pos;
			// If the text cannot be parsed, pos stays 0, so the UI at position 0 is used.
			int.TryParse(s, out pos);
			enemyStatusBar = visuals.FindEnemyUI(pos);
			_canvasUi = enemyStatusBar.GetComponentInParent<Canvas>();
		});

		collect.add = EffectViewProxy.die.Listen(unit =>
		{
			enemyStatusBar = null;
		});

		return collect;
	}

	private void Update()
	{
		if (enemyStatusBar != null && enemyStatusBar.gameObject.activeSelf)
		{
			Vector2 pos = RectTransformUtility.WorldToScreenPoint(_canvasUi.worldCamera,
				enemyStatusBar.chargeBg.rectTransform.position);
			Camera cameraMain = cameraController.cams.First();
			Ray inkRay = cameraMain.ScreenPointToRay(pos);
			Vector3 point = inkRay.origin + inkRay.direction * 14f;

			transform.position = new Vector3(point.x, point.y, 0);
		}
		else
			transform.position = Vector3.right * 88888;
	}
}
