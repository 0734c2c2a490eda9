/*
 * Holds the count text and resource image of one reward entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResRewardView :
  AbstractGameObject
{
  public Text countText;
  public Image resImage;
}
