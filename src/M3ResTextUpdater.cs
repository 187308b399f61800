/*
 * Shows one collectable resource's count, and optionally its task target, on the match HUD. Start
 * maps resourceNumber to a branch from the game's collectable list, reads the task and max limits,
 * fills both labels and sets their colors. Later writes through ResourceCount animate the count
 * label, recolor it and mark the task accomplished once the target is reached. The count label's
 * text doubles as the stored value, which the getter parses back.
 */
using UnityEngine;

public class M3ResTextUpdater : MonoBehaviour
{
    public MatchItemParams.MatchBranches Branch
    {
        get
        {
            return branch;
        }
    }

    private MatchItemParams.MatchBranches branch;

    public int resourceNumber;		// which resource we are tasking with showing

    [SerializeField]
    private Color resTextColor = Color.yellow;
    [SerializeField]
    private Color maxResTextColor = Color.gray;
    [SerializeField]
    private TextMesh textMeshRes;
    [SerializeField]
    private TextMesh textMeshTask;
    [SerializeField]
    private GameObject separator;
    [SerializeField]
    private Color taskAccomplishedColor;
    [SerializeField]
    private Color taskInProgressColor;

    [SerializeField]
    private float m_textMeshResAnimScale = 3f;
    [SerializeField]
    private float m_textMeshResAnimTime = 0.25f;

    private bool hasTask;
    private bool isTaskAccomplished;
    private float taskResValue;
    private int maxResValue;
    private Vector3 m_textMeshResStartScale;

    public TextMesh ResourceCountText
    {
        get { return textMeshRes; }
    }

    public float ResourceCount 
    {
        get { 
            float textVal;
            // TryParse leaves 0 when the text is not a number.
            float.TryParse(textMeshRes.text, out textVal);
            return textVal; 
        }
        set
        {
            // Cancelling running tweens and restoring the start scale first stops rapid updates
            // from compounding the growth; the label then grows by m_textMeshResAnimScale and
            // shrinks back.
            LeanTween.cancel(textMeshRes.gameObject);
            textMeshRes.gameObject.transform.localScale = m_textMeshResStartScale;
            LeanTween.scale(textMeshRes.gameObject, textMeshRes.transform.localScale * m_textMeshResAnimScale, m_textMeshResAnimTime).setLoopPingPong().setRepeat(2);

            textMeshRes.text = value.ToString();
            
            // A max of 0 or less means no cap, so the color is left alone.
            if(maxResValue > 0)
            {
                textMeshRes.color = (value >= maxResValue) ? maxResTextColor : resTextColor;
            }

            if (textMeshTask != null)
            {
                textMeshTask.color = (value >= taskResValue) ? taskAccomplishedColor : taskInProgressColor;
            }

            // Once set, isTaskAccomplished stays true even if the value drops later.
            if (hasTask && !isTaskAccomplished && taskResValue <= value)
            {
                isTaskAccomplished = true;
                textMeshTask.color = taskAccomplishedColor;
            }
        }
    }

    // Use this for initialization
    void Start () 
    {
        // Hides the display when there is no resource for this index; e.g. with three
        // collectables, numbers 0 to 2 are shown and 3 is hidden.
        if (resourceNumber >= MatchThemUp.Instance.collactableResources.Length)
        {
            gameObject.SetActive(false);
            return;
        }

        branch = MatchThemUp.Instance.collactableResources[resourceNumber];

        taskResValue = MatchThemUp.Instance.GetTaskResourcesLimit(branch);
        maxResValue = MatchThemUp.Instance.GetResourceMaxLimit(branch);

        float resourceValue = MatchThemUp.Instance.ResourceCount(branch);

        // Falls back to a TextMesh on this object when none is assigned.
        if (textMeshRes == null)
        {
            textMeshRes = gameObject.GetComponent<TextMesh>();
        }

        string myString = resourceValue.ToString();
        if (textMeshTask != null)
        {
            // A positive limit means the level has a task for this resource.
            if (taskResValue > 0)
            {
                hasTask = true;
                textMeshTask.text = taskResValue.ToString();
                textMeshTask.gameObject.SetActive(true);

                if (separator)
                {
                    separator.SetActive(true);
                }

                if (resourceValue < taskResValue)
                {
                    textMeshTask.color = taskInProgressColor;
                    isTaskAccomplished = false;
                }
                else
                {
                    textMeshTask.color = taskAccomplishedColor;
                    isTaskAccomplished = true;
                }
            }
            else
            {
                hasTask = false;
                textMeshTask.gameObject.SetActive(false);
                // Without a task, the display stays visible only on farm levels.
                if (!MatchThemUp.Instance.IsFarmLevel)
                {
                    gameObject.SetActive(false);
                }

                if (separator)
                {
                    separator.SetActive(false);
                }
            }
        }
        textMeshRes.text = myString;
        // The ResourceCount setter resets to this scale before each pop, so it must be captured
        // before the first write; until then it is zero.
        m_textMeshResStartScale = textMeshRes.transform.localScale;
    }
}
