using UnityEngine;

public class TimeGroup : AutoInstanceObj<TimeGroup>
{
	//A source of time that is dependant or independant and will adjust the time of everything in this group.
	public TimeGroup parentGroup;
	public float freezeTime;
	protected float freezeTimer;
	public float maxDeltaTime = (1/3f); //How long can our frames be incase the frame lags to long (usually when stepping through code to debug).

	//Time
	protected float _passedTime;
	protected float _passedFixedTime;

	//set the local time scale
	[SerializeField] protected float _timeScale = 1;
	
	//Allow our time scale to change automatically over time to a set time scale.
	[SerializeField] protected float _desiredTimeScale = 1;
	[SerializeField] protected float _timeScaleAdjustSpeed = 1;

	public float timeScale
	{
		set
		{
			// Sets the target too, so the new scale holds instead of easing back to the old
			// target.
			instance._timeScale = value;
			instance._desiredTimeScale = value;
		}
		get
		{
			//Return an absolute time scale
			float absTimeScale = instance._timeScale;
			// Scales multiply up the parent chain: 0.5 here under a parent at 2 gives 1.
			if(parentGroup != null)
			{
				absTimeScale *= parentGroup.timeScale;
			}

			return absTimeScale;
		}
	}

	public float desiredTimeScale
	{
		set
		{
			instance._desiredTimeScale = value;
		}
		get
		{
			return instance._desiredTimeScale;
		}
	}

	public float timeScaleAdjustSpeed //The speed at which our timescale will alter itself to get to a desired time scale.
	{
		set
		{
			instance._timeScaleAdjustSpeed = value;
		}
		get
		{
			return instance._timeScaleAdjustSpeed;
		}
	}

	//Get time!
	public float deltaTime
	{
		get
		{
			// Frozen groups report zero deltas until freezeTimer runs out.
			if(instance.freezeTimer > 0)
			{
				return 0;
			}
			// Unscaled time keeps Time.timeScale from compounding with this scale. The cap means a
			// 1s hitch at scale 1 yields 0.333.
			return Mathf.Min(Time.unscaledDeltaTime * timeScale, maxDeltaTime);
		}
	}
	public float fixedDeltaTime
	{
		get
		{
			if(instance.freezeTimer > 0)
			{
				return 0;
			}
			// Time.timeScale is divided out: a 0.02 step with group scale 0.5 and Time.timeScale
			// 0.5 gives 0.02. A zero Time.timeScale returns 0.
			return Time.timeScale > 0 ? Time.fixedDeltaTime * (timeScale / Time.timeScale) : 0;
		}
	}
	public float passedTime
	{
		get
		{
			return instance._passedTime;
		}
	}
	public float passedFixedTime
	{
		get
		{
			return instance._passedFixedTime;
		}
	}

	public void FreezeTime()
	{
		instance.freezeTimer = freezeTime;
	}

	public void AdjustTimeScale(float desiredTimeScale, float timeAdjustSpeed)
	{
		instance._timeScaleAdjustSpeed = timeAdjustSpeed;
		instance._desiredTimeScale = desiredTimeScale;
	}

	void Awake()
	{
		// Groups are parented under GameTime's object.
		transform.parent = GameTime.instance.transform;
	}

	void Update()
	{
		TimeGroupUpdate();
	}

	void FixedUpdate()
	{
		TimeGroupFixedUpdate();
	}

	protected virtual void TimeGroupUpdate()
	{
		//Update time
		freezeTimer -= Mathf.Min(Time.unscaledDeltaTime, maxDeltaTime);
		_passedTime += deltaTime;

		//Update time scale
		if(_timeScale != _desiredTimeScale)
		{
			// At speed 1 the scale moves at most 1 per real second, so going from 0.25 to 1 takes
			// 0.75s.
			_timeScale = Mathf.MoveTowards(_timeScale, _desiredTimeScale, timeScaleAdjustSpeed * Mathf.Min(Time.unscaledDeltaTime, maxDeltaTime));
		}
	}

	protected void TimeGroupFixedUpdate()
	{
		//Update time
		_passedFixedTime += fixedDeltaTime;
	}
}
