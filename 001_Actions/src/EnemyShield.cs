using UnityEngine;

/// <summary>
/// Shield view placed in front of the enemy line.
/// </summary>
public class EnemyShield : MonoBehaviour
{
}
