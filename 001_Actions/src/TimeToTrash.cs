/*
 * On tap, parses the GameObject's name as an integer, using Convert.ToInt32, and stores it in
 * EnemyController.SwitchEnemyIsPassiveAbility.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeToTrash : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Button>().ClickStream("TapButton").Listen(() =>
        {
            EnemyController.SwitchEnemyIsPassiveAbility = System.Convert.ToInt32(gameObject.name);


        });
    }

    void Update()
    {
    }

}
