/*
 * Grows the sphere from nothing to endScale over sphereTime while fading its alpha from 1 to 0,
 * and destroys the whole object once timer reaches time.
 */
using UnityEngine;
public class OutScreenBlast : MonoBehaviour
{
    public Transform sphere;
    public MeshRenderer sphereRender;
    public float sphereTime;
    public float time;
    protected float timer;
    public float endScale;
    void Start()
    {
        timer = 0;
    }

    void Update()
    {
        timer += GameTime.deltaTime;
        if (timer >= time)
            Destroy(gameObject);
        // With sphereTime 0.5, at 0.25 s the sphere is half of endScale at alpha 0.5.
        float percentage = Mathf.Clamp(timer / sphereTime, 0, 1);
        sphere.transform.localScale = Vector3.one * percentage * endScale;
        sphereRender.material.color = GameUtility.SetAlpha(sphereRender.material.color, 1 - percentage);
    }

    void OnDestroy()
    {
        // The copy goes with the blast.
        Destroy(sphereRender.material);
    }
}
