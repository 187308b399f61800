/*
 * At Start, makes its object the last sibling so Unity UI draws it above the others.
 */
using UnityEngine;



public class MakeWidgetTop : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		gameObject.transform.SetAsLastSibling();

	}
}
