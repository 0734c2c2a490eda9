using UnityEngine;

/// <summary>
/// Scene node where the environment builds monster models.
/// </summary>
public class EnemyGenerator : MonoBehaviour
{
}
