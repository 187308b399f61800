/*
 * On a long press, shows a localized tip, looked up by m_tipTextId, in the shared popup dialog and
 * links the popup to this object.
 */
using UnityEngine;

public class TipLongPressEventTrigger : LongPressEventTrigger
{
    [SerializeField]
    private string m_tipTextId;

    private DialogPopup m_dialogPopup;

    protected override void Start()
    {
        base.Start();

        m_dialogPopup = DialogManager.Instance.GetDialog<DialogPopup>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The listener is added on enable and removed on disable, so it is registered once for
        // each enabled period.
        onLongPress.AddListener(ShowTip);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        onLongPress.RemoveListener(ShowTip);
    }

    public void ShowTip ()
    {
        m_dialogPopup.Text = Singleton<TextUtils.LocalizationManager, SingletoPolicyCreate>.Instance.GetString(m_tipTextId, string.Empty).stringValue;
        m_dialogPopup.LinkedGameObject = gameObject;
        m_dialogPopup.Open ();
    }
}
