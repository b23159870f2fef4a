/*
 * Hides its own object the first time a collider tagged Player enters its trigger.
 */
using UnityEngine;

public class InactivateScoreTrigger : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.CompareTag("Player"))
        {
            this.gameObject.SetActive(false);
        }
    }
}
