/*
 * Tracks a player's lives: Hurt takes one and calls Die when they reach zero. Die detaches the
 * current trail so it stays behind, spawns the death effect, fires a shockwave at finalWaveSpeed
 * and reports the death to ShockwaveGame. If that call returns true, it starts the respawn pod and
 * refills lives, then shakes the screen and attaches a new trail. OutOfScreenBlast spawns a blast
 * turned by the player's angle from the game center and raises onFallDeath.
 */
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    public event System.EventHandler onFallDeath = delegate { };
    public int maxLives;
    protected int lives;
    protected SidePlayerMovement movement;
    protected PlayerWaveWeapon weapon;
    public GameObject spawnOnDeath;
    public GameObject spawnOnOutOfScreenBlast;
    public GameObject trailObj;
    protected GameObject trailObjCreated;
    public PlayerPod respawnPod;
    public float finalWaveSpeed;

    public float deathScreenShake;
    void Awake()
    {
        movement = gameObject.GetComponent<SidePlayerMovement>();
        weapon = gameObject.GetComponent<PlayerWaveWeapon>();
        lives = maxLives;
        CreateTrailObj();
    }

    public void Hurt()
    {
        // If no respawn follows a death, lives stays 0 and further hurts do nothing.
        if (lives > 0)
        {
            lives--;
            if (lives == 0)
            {
                Die();
            }
        }
    }

    public void Die()
    {
        if (trailObjCreated != null)
        {
            trailObjCreated.transform.parent = null;
        }
        if (spawnOnDeath != null)
        {
            Instantiate(spawnOnDeath, transform.position, Quaternion.identity);
        }
        weapon.FireShockWave(transform.position,finalWaveSpeed,0,360);
        if(BaseManager<ShockwaveGame>.instance.PlayerDed(movement))
        {
            respawnPod.StartPodSpawn(true);
            lives = maxLives;
        }

        ScreenShake.ShakeAll(deathScreenShake);
        CreateTrailObj();
    }

    protected void CreateTrailObj()
    {
        trailObjCreated = Instantiate(trailObj , transform.position,Quaternion.identity);
        // Parented so the trail follows the player until Die detaches it.
        trailObjCreated.transform.parent = transform;
    }

    public void OutOfScreenBlast()
    {
        Vector3 relativePos = transform.position-BaseManager<ShockwaveGame>.instance.gameCenter.position;
        Quaternion rotation = Quaternion.Euler(0,0,-GameUtility.GetAngle(relativePos));
        Instantiate(spawnOnOutOfScreenBlast, transform.position, rotation);
        onFallDeath(this, null);
    }
}
