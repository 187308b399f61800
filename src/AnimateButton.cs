/*
 * Sets the Animator's Pressed flag when pressed and clears it on any left-mouse release.
 */
using UnityEngine;

public class AnimateButton : MonoBehaviour
{
	public void Pressed()
	{
		GetComponent<Animator>().SetBool( "Pressed", true );
	}
	public void Update()
	{
		if(Input.GetMouseButtonUp(0))
		{
			GetComponent<Animator>().SetBool( "Pressed", false );

		}
	}
}
