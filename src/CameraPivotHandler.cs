/*
 * Eases a camera pivot between a menu pose, tilted to upX on x at upPos, and a game pose, level at
 * downPos, choosing each frame by ShockwaveGame's gamePrep flag. Its y angle sways with sideWave
 * at a frequency that the same flag picks. Awake snaps straight to the menu pose.
 */
using UnityEngine;
public class CameraPivotHandler : MonoBehaviour
{
    public float upX;
    public float lerpRotateSpeed;
    public float moveRotateSpeed;
    public Vector3 upPos, downPos;
    public float lerpMoveSpeed, moveMoveSpeed;
    public LivelyEffects.SinusValue sideWave;
    public float menuFrequency, gameFrequency;
    void Awake()
    {
        Vector3 r = transform.localEulerAngles;
        r.x = upX;
        transform.localEulerAngles = r;

        transform.position = upPos;
    }

    void Update()
    {
        sideWave.frequency.valueTarget = BaseManager<ShockwaveGame>.instance.gamePrep ? gameFrequency : menuFrequency;
        sideWave.Update(GameTime.deltaTime);
        float upXt = BaseManager<ShockwaveGame>.instance.gamePrep ? 0f : upX;

        Vector3 r = transform.localEulerAngles;
        // Lerp covers a share of the gap and slows near the target, then MoveTowards adds a
        // fixed-rate step so the target is reached exactly.
        r.x = Mathf.Lerp(r.x, upXt, lerpRotateSpeed * GameTime.deltaTime);
        r.x = Mathf.MoveTowards(r.x, upXt, moveRotateSpeed * GameTime.deltaTime);
        r.y = sideWave.value;
        transform.localEulerAngles = r;

        Vector3 p = BaseManager<ShockwaveGame>.instance.gamePrep ? downPos : upPos;
        transform.position = Vector3.Lerp(transform.position, p, lerpMoveSpeed * GameTime.deltaTime);
        transform.position = Vector3.MoveTowards(transform.position, p, moveMoveSpeed * GameTime.deltaTime);
    }
}
