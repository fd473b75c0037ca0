/*
 * Moves the object up by Magnitude in world space and back again along LerpCurve, and can repeat
 * after HoverPause. Each half takes about Duration/2 of summed frame times. The start and end
 * positions are fixed when Start runs, so if the object moves later, each hover jumps it back to
 * that spot.
 */
using UnityEngine;
using System.Collections;

public class HoverEffect : MonoBehaviour, IEffect {

	#region settings
	[Header("settings")]
	public float Magnitude ;
	public float Duration ;
	public float HoverPause ;
	public AnimationCurve LerpCurve ;
	public bool Continious ;
	public bool PlayOnAwake ;
	#endregion

	#region private properties
	private Transform _target ;
	private Vector3 _startPos ;
	private Vector3 _endPos ;
	#endregion
	// Use this for initialization
	void Start () 
	{
		InitTarget();

		if (PlayOnAwake)
		{
			StartEffect();
		}
	}

	// The first enable comes before Start has set the target; Start plays that time.
	void OnEnable()
	{
		if (PlayOnAwake && _target != null)
		{
			StartEffect();
		}
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	void InitTarget()
	{
		_target = transform ;
		_startPos = transform.position ;
		
		_endPos = new Vector3 (_startPos.x, _startPos.y + Magnitude, _startPos.z);
	}

	void StartHoverCoroutine()
	{
		StartCoroutine(Hover());
	}
	
	IEnumerator Hover()
	{
		var timer = 0.0f;
		// The curve input is timer/(Duration/2), which runs from 0 at the start to 1 at the half.
		// The second loop swaps the endpoints, so a curve ending at 1 lands back on the start
		// position.
		while (timer <= Duration/2.0f) 
		{
			timer += Time.deltaTime;
			_target.position = Vector3.Lerp(_startPos, _endPos, LerpCurve.Evaluate(timer/(Duration/2.0f)));
			
			yield return new WaitForSeconds(0.01f);
		}
		
		timer = 0.0f;
		while (timer < Duration/2.0f) 
		{
			timer += Time.deltaTime;
			_target.position = Vector3.Lerp(_endPos, _startPos, LerpCurve.Evaluate(timer/(Duration/2.0f)));
			
			yield return new WaitForSeconds(0.01f);
		}
		
		if (Continious)
		{
			yield return new WaitForSeconds(HoverPause);
			StartCoroutine(Hover());
		}
	}

	public void StartEffect()
	{
		StartHoverCoroutine();
	}
	
	public void StopEffect()
	{
		StopAllCoroutines();
	}
}
