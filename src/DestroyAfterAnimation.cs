using System.Collections;
using UnityEngine;

/// <summary>
/// On an effect object: when its animation has played once it calls the clip-end callback, if one
/// is set, and destroys the effect.
/// </summary>
public class DestroyAfterAnimation : MonoBehaviour
{
    public delegate void OnClipEnd(GameObject arg);

    private OnClipEnd m_onClipEnd;
    private GameObject m_onClipEndArg;

    public void SetOnClipEnd(OnClipEnd onClipEnd, GameObject arg)
    {
        m_onClipEnd = onClipEnd;
        m_onClipEndArg = arg;
    }

    private IEnumerator Start()
    {
        var animator = GetComponentInChildren<Animator>();
        if (animator)
        {
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
        }

        if (m_onClipEnd != null)
        {
            m_onClipEnd(m_onClipEndArg);
        }
        Destroy(gameObject);
    }
}
