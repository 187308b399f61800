/*
 * At start, spawns the icon for the resource at index resourceNumber as a child of this object.
 * Indices past the end are skipped, and so are resources with no positive task limit unless the
 * level is a farm level.
 */
using UnityEngine;
using static MatchItemParams;

public class ResIconSetter : MonoBehaviour
{
	[SerializeField]
	private int resourceNumber;

	void Start()
	{
		if (resourceNumber >= MatchThemUp.Instance.collactableResources.Length)
		{
			return;
		}
		var resBranch = MatchThemUp.Instance.collactableResources[resourceNumber];
		var taskResLimit = MatchThemUp.Instance.GetTaskResourcesLimit(resBranch);
		if (taskResLimit <= 0 && !MatchThemUp.Instance.IsFarmLevel)
			return;

		var resIconPrefab = MatchThemUp.Instance.getResIconPrefab(resBranch);
		var resIcon = Instantiate(resIconPrefab, transform.position, transform.rotation);
		resIcon.transform.parent = transform;
	}
}
