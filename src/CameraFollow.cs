/*
 * The camera follows a target in x and y and keeps its starting z. lagPos trails the target, and
 * the camera's x leads ahead of the target by the same amount it lags.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform followObj;
    public float followSpeed;
    public float forwardSpeed;
    protected float zOffset;

    protected Vector3 lagPos;

    void Start()
    {
        zOffset = transform.position.z;
        Vector3 initPos = followObj.position;
        initPos.z = zOffset;
        transform.position = initPos;

        lagPos = transform.position;
    }

    void Update()
    {
        Vector3 destination = followObj.position;
        destination.z = zOffset;

        lagPos = Vector3.Lerp(lagPos, destination, followSpeed * GameTime.deltaTime);
        Vector3 transformPos = transform.position;
        // The x target mirrors the lag past the destination. With lagPos.x 8 and destination.x 10,
        // it aims at 12, so the view leads the motion.
        transformPos.x = Mathf.Lerp(transformPos.x, destination.x - (lagPos.x - destination.x), forwardSpeed * GameTime.deltaTime);
        transformPos.y = lagPos.y;

        transform.position = transformPos;
    }
}
