/*
 * Stores a reference to a public instance method as a target object, a component type name and a
 * method name. Run invokes that method by reflection with no arguments. The component and method
 * are looked up on the first run and cached until SetCall changes the target.
 */
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class MethodCall
{
    [SerializeField]
    private GameObject m_target;

    [SerializeField]
    private string m_targetComponent;

    [SerializeField]
    private string m_targetMethod;

    private MonoBehaviour m_component;
    private MethodInfo m_method;

    private bool m_isReady;

    /// <summary>
    /// DeclaredOnly limits the lookup to methods the component's own class declares, excluding
    /// inherited ones.
    /// </summary>
    public static readonly BindingFlags MethodFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;

    private void Prepare ()
    {
        if (!m_isReady)
        {
            m_component = (MonoBehaviour)m_target.GetComponent(m_targetComponent);
            m_method = m_component.GetType().GetMethod(m_targetMethod, MethodFlags);

            m_isReady = true;
        }
    }

    public object Run ()
    {
        if (m_target != null)
        {
            Debug.Log("Run call " + m_target.name + "." + m_targetComponent + "." + m_targetMethod);
        }
        else
        {
            Debug.LogWarning("Can't run call. Target is not set!");
            return null;
        }

        Prepare ();
        // Returns the method's result boxed, or null for a void method.
        return m_method.Invoke (m_component, null);
    }

    public void SetCall (MonoBehaviour comp, string method)
    {
        m_target = comp.gameObject;
        m_targetComponent = comp.GetType().Name;
        m_targetMethod = method;

        // Clearing the flag makes the next Run resolve the new component and method.
        m_isReady = false;
    }

    public bool IsValid()
    {
        return m_target != null;
    }
}
