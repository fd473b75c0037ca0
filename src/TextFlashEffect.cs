using UnityEngine;
using UnityEngine.UI ;
using System.Collections;

/// <summary>
/// Fades a Text out and in over _delay seconds each, repeating when Continious.
/// </summary>
public class TextFlashEffect : MonoBehaviour, IEffect {
	#region settings
	[Header("settings")]
	public bool FlashOnStart ;
	public bool Continious ;
	public float Speed ;
	#endregion

	#region private properties
	private Text _textToFlash ;
	private float _delay ;
	#endregion

	void Start () 
	{
		_textToFlash = GetComponent <Text>();
		
		//calculate delay for fade and pause
		_delay = 1f ;

		//change speed to make delay longer / smaller
		if (Speed != 0.0f) 
		{
			_delay /= Speed;
		}

		// Flash only once Speed is applied: the coroutine's first fade reads _delay at once.
		if (FlashOnStart) 
		{
			Flash();
		}
	}
	
	public void Flash()
	{
		StartCoroutine(FlashText());
	}
	
	IEnumerator FlashText()
	{
		//fade to zero
		_textToFlash.CrossFadeAlpha(0f, _delay, true);
		yield return new WaitForSeconds(_delay);

		//fade back
		_textToFlash.CrossFadeAlpha(1f, _delay, true);
		yield return new WaitForSeconds(_delay);

		if (Continious) 
		{
			StartCoroutine(FlashText());
		}
	}

	public void StartEffect()
	{
		Flash();
	}
	
	public void StopEffect()
	{
		StopAllCoroutines();
	}
}
