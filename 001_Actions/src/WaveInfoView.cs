/*
 * Shows a wave caption as rising text. When a chest id is given, it also shows that chest's small
 * icon and plays a reward animation.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WaveInfoView : InstanceBehaviour
{
  public Image icon;
  public RisingText risingText;
  public Animator animator;
  
  Tween tween;

  public void Show(string caption, string chestId)
  {
    icon.SetActiveSafe(!string.IsNullOrEmpty(chestId));
    if (!string.IsNullOrEmpty(chestId))
    {
      // The id is looked up in gameData.chests, and the chest's icon name plus _small picks the
      // sprite.
      Chest chest = ic.root.gameData.chests.FirstOrDefault(ch => ch.id == chestId);
      icon.SetSprite(TagEnum.campaign, chest.icon + "_small");
      animator.SetTrigger("ShowReward");
    }
    risingText.Adjust(caption);
    risingText.textView.color = Color.white;
    risingText.anim.speed = 0.5f;
    risingText.anim.SetTrigger("simple");
  }
}
