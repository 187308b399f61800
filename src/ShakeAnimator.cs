/*
 * Rocks the object back and forth around Z without end by looping a LeanTween rotation to
 * m_rotationDegrees in ping-pong mode.
 */
using UnityEngine;

public class ShakeAnimator : MonoBehaviour
{
   [SerializeField]
   private float m_rotationDegrees = 5f;
   [SerializeField]
   private float m_rotationTime = 0.15f;

    // Use this for initialization
    void Start()
    {
        LeanTween.rotateZ(gameObject, m_rotationDegrees, m_rotationTime).setLoopPingPong();
    }
}
