/*
 * Turns the movement component's landing and wall-hit impacts, each from 0 to 1, into screen
 * shakes scaled by screenShakeLanding or screenShakeWalls.
 */
using UnityEngine;

public class SidePlayerScreenShake : MonoBehaviour
{
	protected SidePlayerMovement playa;

	public float screenShakeLanding = 0.2f;
	public float screenShakeWalls = 0.2f;

	void Awake()
	{
		playa = gameObject.GetComponent<SidePlayerMovement>();

		playa.onLand += LandPlaya;
		playa.onWallHit += WallPlaya;
	}

	void LandPlaya(object sender, ImpactEventArgs e)
	{
		ScreenShake.ShakeAll(e.impact * screenShakeLanding);
	}

	void WallPlaya(object sender, ImpactEventArgs e)
	{
		ScreenShake.ShakeAll(e.impact * screenShakeWalls);
	}
}
