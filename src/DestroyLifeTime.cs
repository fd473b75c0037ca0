/*
 * Destroys its object once lifeTime seconds of GameTime have run out.
 */
using UnityEngine;
public class DestroyLifeTime : MonoBehaviour
{
    public float lifeTime;

    void Update()
    {
        lifeTime -= GameTime.deltaTime;
        if (lifeTime <= 0)
        {
            Destroy(gameObject);
        }
    }
}
