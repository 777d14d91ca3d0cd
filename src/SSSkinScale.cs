/*
 * Grows a UI element toward a maximum scale as its x nears 500, and restores the scale captured in
 * Awake once it leaves the 23-unit band. Clearing canScale freezes its current scale.
 */
using UnityEngine;

public class SSSkinScale : MonoBehaviour 
{
	public float			SSSkinScale_MaximumScale;
	RectTransform			SSSkinScale_RectTransform;
	Vector3     			SSSkinScale_OriginalScale;
	public bool				canScale;

	bool					SSSkinScale_DoScale;

	void Awake()
	{
		SSSkinScale_OriginalScale = transform.localScale;
		SSSkinScale_RectTransform = GetComponent<RectTransform>();
		SSSkinScale_DoScale = false;
		canScale = true;
	}

	void Update () 
	{
		ClampSkinScale();
	}

	void ClampSkinScale()
	{
		if( !canScale )
		{
			return;
		}
		// At x 511.5 the lerp parameter is 0.5, halfway between the two scales; at exactly 500 it
		// gives the maximum.
		float scale = Mathf.Lerp( SSSkinScale_MaximumScale, SSSkinScale_OriginalScale.x, Mathf.Abs(500 - SSSkinScale_RectTransform.position.x) / 23 );
		if( Mathf.Abs(500 - SSSkinScale_RectTransform.position.x) < 23 )
		{
			if( !SSSkinScale_DoScale )
			{
				SSSkinScale_DoScale = true;
			}
			if( SSSkinScale_DoScale )
			{
				transform.localScale = new Vector3( scale, scale, scale );
			}
		}
		else
		{
			if( SSSkinScale_DoScale )
			{
				SSSkinScale_DoScale = false;
				transform.localScale = SSSkinScale_OriginalScale;
			}
		}
	}
}
