/*
 * When an object in hitMask enters this 2D trigger and has a PlayerHealth, this takes one life
 * with Hurt, first spawning the out-of-screen blast if outOfScreenBlast is set.
 */
using UnityEngine;
public class KillPlayerTrigger : MonoBehaviour
{
    public LayerMask hitMask;
    public bool outOfScreenBlast;
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(GameUtility.IsInLayerMask(collision.gameObject, hitMask))
        {
            PlayerHealth health = collision.GetComponent<PlayerHealth>();
            if(health != null)
            {
                if (outOfScreenBlast)
                    health.OutOfScreenBlast();
                health.Hurt();
            }
        }
    }
}
