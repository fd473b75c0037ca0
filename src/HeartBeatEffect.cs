/*
 * Pulses the object's local scale up and back down, one step per frame, then restores the size
 * captured at start or enable. StartBeatCoroutine is the single entry point for Start, OnEnable
 * and the IEffect StartEffect. It skips inactive objects, because coroutines cannot run on them.
 * In continuous mode, each beat ends by waiting BeatPause and then starting a fresh coroutine, so
 * StopAllCoroutines in StopEffect or OnDisable ends the whole chain.
 */
using UnityEngine;
using System.Collections;

public class HeartBeatEffect : MonoBehaviour, IEffect {

	#region settings
	[Header("settings")]
	public int Steps ;
	public float Increment ;
	public float BeatPause ;
	public bool PlayOnAwake ;
	public bool Continious ;
	#endregion
	
	#region constrains
	[Header("constrains")]
	public bool xAxis;
	public bool yAxis;
	public bool zAxis;
	#endregion
	
	#region private properties
	private Transform _target;
	private Vector3 _startSize;
	private Vector3 _nextSize;
	#endregion

	void Start()
	{
		InitTarget();
		// With Continious, OnEnable has started the beat already.
		if (PlayOnAwake && !Continious)
		{
			StartBeatCoroutine();
		}
	}

	/// <summary>
	/// Start size is recaptured on enable; OnDisable puts the scale back first, so a disable
	/// mid-beat leaves no growth.
	/// </summary>
	void OnEnable() 
	{
		InitTarget();

		if (Continious) 
		{
			StartBeatCoroutine();
		}
	}

	void OnDisable()
	{
		_target.transform.localScale = _startSize;
		StopAllCoroutines();
	}

	void InitTarget()
	{
		_target = transform ;
		_startSize = transform.localScale;
		_nextSize = Vector3.one;
	}

	public void StartBeatCoroutine()
	{
		if(gameObject.activeInHierarchy)
		{
			StartCoroutine(BeatCoroutine());
		}
	}
	
	/// <summary>
	/// Coroutine.
	/// </summary>
	/// <returns>The coroutine.</returns>
	IEnumerator BeatCoroutine()
	{
		// The first loop grows with offsets Increment*i for i from 0 to Steps-1, and the second
		// shrinks from Steps down to 0. With Steps 3 and Increment 0.1, the offsets run 0, 0.1,
		// 0.2, 0.3, 0.2, 0.1, 0 over seven frames.
		for (int i = 0; i < Steps; i++)
		{
			_nextSize = new Vector3 (_startSize.x + Increment * i, _startSize.y + Increment * i, _startSize.z + Increment * i);
			if (xAxis) _nextSize.x = _startSize.x;
			if (yAxis) _nextSize.y = _startSize.y;
			if (zAxis) _nextSize.z = _startSize.z;
			
			_target.transform.localScale = _nextSize;
			
			yield return null;
		}
		
		for (int i = Steps; i > -1; i--)
		{
			_nextSize = new Vector3 (_startSize.x + Increment * i, _startSize.y + Increment * i, _startSize.z + Increment * i);
			if (xAxis) _nextSize.x = _startSize.x;
			if (yAxis) _nextSize.y = _startSize.y;
			if (zAxis) _nextSize.z = _startSize.z;
			
			_target.transform.localScale = _nextSize;
			
			yield return null;
		}
		
		_target.transform.localScale = _startSize;
		
		if (Continious)
		{
			yield return new WaitForSeconds(BeatPause);
			StartCoroutine(BeatCoroutine());
		}
	}

	public void StartEffect()
	{
		StartBeatCoroutine();
	}

	public void StopEffect()
	{
		StopAllCoroutines();
	}
}
