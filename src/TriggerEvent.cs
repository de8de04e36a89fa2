/*
 * Fires the configured event when an object tagged Player enters this 2D trigger.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerEvent : MonoBehaviour
{
    public UnityEvent Trigger;

    private void OnTriggerEnter2D(Collider2D collision)
    {

        if(collision.tag == "Player")
        {
            Trigger.Invoke();
        }

        Debug.Log("TRIGGER");
    }
}
