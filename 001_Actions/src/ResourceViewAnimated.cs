/*
 * UI references for an animated resource: an icon, a count text and particles.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceViewAnimated : MonoBehaviour
{
    public Image icon;
    public Text count;
    public ParticleSystem particles;
}
