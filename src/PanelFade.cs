/*
 * Fades a CanvasGroup's alpha in or out by FadePerFrame each frame, and can deactivate the object
 * once a fade out ends.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (CanvasGroup))]
public class PanelFade : MonoBehaviour, IFade {
	#region fadePerFrame
	public float FadePerFrame ;
	#endregion

	public bool DisableOnFadeOut ;

	#region private properties
	private CanvasGroup _panel ;
	/// <summary>
	/// Fetches the CanvasGroup on first use, so a fade started before Start still has a panel.
	/// </summary>
	private CanvasGroup panel
	{
		get 
		{
			if (_panel == null) 
			{
				_panel = GetComponent <CanvasGroup>();
			}
			return _panel;
		}
	}
	#endregion
	
	void Start () 
	{
		_panel = GetComponent <CanvasGroup> ();
		
		if (FadePerFrame <= 0.0f) 
		{
			FadePerFrame = 0.1f;
		}
	}
	
	//external call to StartCoroutine
	public void FadeIn()
	{
		StartCoroutine(FadeInCoroutine());
	}
	
	//external call to StartCoroutine
	public void FadeOut()
	{
		StartCoroutine(FadeOutCoroutine());
	}
	
	public IEnumerator FadeInCoroutine()
	{
		panel.alpha = 0.0f; 
		
		// The bound above 1 lets float drift finish the ramp. With a step of 0.1, alpha climbs 0,
		// 0.1 and so on up to about 1 over eleven frames. A zero step would never end the loop,
		// which is why Start forces 0.1.
		for (float f = 0f; f <= 1.1; f += FadePerFrame) 
		{
			panel.alpha = f;
			yield return null;
		}
	}
	
	public IEnumerator FadeOutCoroutine()
	{
		panel.alpha = 1.0f;
		
		for (float f = 1f; f >= -0.1f; f -= FadePerFrame) 
		{
			panel.alpha = f;
			yield return null;
		}
		
		if (DisableOnFadeOut) 
		{
			gameObject.SetActive(false);
		}
	}
}
