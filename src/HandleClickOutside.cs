/*
 * When the left mouse button is released, this invokes m_outsideClick unless the event system's
 * selected object is one of m_targets or a child of one. It does nothing while an object tagged
 * Tutorial exists.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class HandleClickOutside : MonoBehaviour
{
	[SerializeField] private GameObject[] m_targets;
	[SerializeField] private UnityEvent m_outsideClick;

	void Update()
	{
		if (Input.GetMouseButtonUp(0))
		{
			var clickedOnTarget = false;

			GameObject tut = GameObject.FindGameObjectWithTag("Tutorial");
			if (tut != null)
			{
				return;
			}

			foreach (var target in m_targets)
			{
				// The currently selected object stands for the clicked one, so a release over
				// something that cannot be selected counts as outside.
				var currentSelected = EventSystem.current.currentSelectedGameObject;
				if (currentSelected == target || (currentSelected != null && currentSelected.transform.IsChildOf(target.transform)))
				{
					clickedOnTarget = true;
					break;
				}
			}

			if (!clickedOnTarget)
			{
				m_outsideClick.Invoke();
			}
		}
	}
}
