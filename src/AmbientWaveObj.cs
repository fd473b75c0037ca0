/*
 * Sways every descendant transform sideways with the shared ambient wave, more the farther it sits
 * from this root. Awake walks the hierarchy once and stores each transform's offset, z angle and
 * root distance, normalized by the largest distance. Update then moves every bit, derives its
 * angle from the new position of its chosen child, and writes all angles last.
 */
using System.Collections.Generic;
using UnityEngine;

public class AmbientWaveObj : MonoBehaviour
{
	protected List<WaveBit> bits;
	protected float max;
	public float maxEffect;
	public float effectScaleMult;
	public float upScaleUse;

	void Awake()
	{
		bits = new List<WaveBit>();
		AddAllSubObjs(transform);

		for(int i = 0; i < bits.Count; i++)
		{
			bits[i].effectScale = bits[i].effectScale/max;
		}
	}

	/// <summary>
	/// Recursive, so a parent is added before its children. It returns the bit of the last child at
	/// this level, which the caller stores as its nextBit; a leaf returns null and keeps none.
	/// </summary>
	protected WaveBit AddAllSubObjs(Transform t)
	{
		WaveBit first = null;
		for(int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			Vector3 dif = c.position-transform.position;
			WaveBit nb = new WaveBit{bit = c, originalPoint = dif, originalRot = c.eulerAngles.z, effectScale = dif.magnitude, setZ = c.eulerAngles.z};
			bits.Add(nb);

			if(max < nb.effectScale)
				max = nb.effectScale;
			
			WaveBit n = AddAllSubObjs(c);
			if(n != null)
				nb.nextBit = n.bit;

			first = nb;
		}
		return first;
	}

	void Update()
	{
		for(int i = 0; i < bits.Count; i++)
		{
			UpdateBit(bits[i]);
		}

		Vector3 diff = Vector3.zero;
		for(int i = 0; i < bits.Count; i++)
		{
			if(bits[i].nextBit != null)
			{
				diff = bits[i].nextBit.position-bits[i].bit.position;
				if(diff != Vector3.zero)
				{
					bits[i].setZ = bits[i].originalRot-GameUtility.GetAngle(diff);
				}
			}
		}

		for(int i = 0; i < bits.Count; i++)
		{
			Vector3 ang = bits[i].bit.eulerAngles;
			ang.z = bits[i].setZ;
			bits[i].bit.eulerAngles = ang;
		}
	}

	protected void UpdateBit(WaveBit bit)
	{
		Vector3 pos = transform.position+bit.originalPoint;
		// Blends plain maxEffect with maxEffect scaled by the root's x scale: maxEffect 2, scale 3
		// and upScaleUse 0.5 give 1 + 3 = 4.
		float actualEffect = maxEffect * (1-upScaleUse) + maxEffect * transform.localScale.x * upScaleUse;
		pos.x += AmbientWaveWorld.instance.WaveX(pos.x,pos.y)*Mathf.Min(1,effectScaleMult * bit.effectScale)*(actualEffect);
		
		bit.bit.position = pos;
	}

	protected class WaveBit
	{
		public Transform bit;
		public Transform nextBit;
		public Vector3 originalPoint;
		public float originalRot;
		public float effectScale;
		public float setZ;
	}
}
