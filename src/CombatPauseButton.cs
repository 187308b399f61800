/*
 * Combat pause button: freezes game time, opens the pause dialog, and offers a surrender
 * confirmation from inside that dialog. Other code shows or hides the button through
 * CombatPauseButtonEvent.
 */
using UnityEngine;

public class CombatPauseButton : MonoBehaviour
{
    [SerializeField] private Sprite m_lifeIcon;
    
    private void Awake()
    {
        EventManager.Connect<CombatPauseButtonEvent>(OnEvent);
    }

    private void OnDestroy()
    {
        EventManager.Disconnect<CombatPauseButtonEvent>(OnEvent);
    }

    private void OnEvent(CombatPauseButtonEvent eventData)
    {
        GetComponent<SpriteRenderer>().enabled = eventData.isEnabled;
        GetComponent<BoxCollider2D>().enabled = eventData.isEnabled;
        // Disabling the component also stops Update, so the Escape shortcut is off while the
        // button is hidden.
        enabled = eventData.isEnabled;
    }
    
    public void OnClick()
    {
        Pause();
        var dialog = DialogManager.Instance.GetDialog<DialogPauseAndSettings>();
        // The callback runs when surrender is chosen in the pause dialog. It sets up a yes/no
        // confirmation whose text depends on premium status; the life icon appears only for
        // non-premium players.
        dialog.UpdateData(DialogPauseAndSettings.ConfigCombatPause, () =>
        {
            var dialogSurrender = DialogManager.Instance.GetDialog<DialogActionConfirm>();
            if (GameManager.IsPremium)
            {
                dialogSurrender.MessageID = "ID_SURRENDER_PREMIUM";
            }
            else
            {
                dialogSurrender.MessageID = "ID_SURRENDER_COMBAT";
                dialogSurrender.Icon.sprite = m_lifeIcon;
            }
            dialogSurrender.SendSimpleConfirmEvent = false;
            dialogSurrender.CloseOnConfirm = true;
            dialogSurrender.ConfirmButtonTextId = "ID_YES";

            dialogSurrender.SetConfirmHandler(() =>
            {
                // Closes the pause dialog and restores time before surrendering, so surrender runs
                // at normal time scale.
                dialog.Close();
                Resume();
                CombatManager.Instance.Surrender();
            });

            dialogSurrender.Open(() =>
            {
            });
        }
        );
        
        // Resume is passed as the pause dialog's close callback, so closing it any other way also
        // unpauses.
        dialog.Open(Resume);
        AudioManager.PlaySfx(DialogManager.ButtonClick);
    }

    private void Pause()
    {
        Time.timeScale = 0;
        Camera.main.GetComponent<GUILayer>().enabled = false;
    }

    private void Resume()
    {
        Time.timeScale = 1;
        Camera.main.GetComponent<GUILayer>().enabled = true;
    }

    void Update()
    {
        // Escape opens the pause only when no dialog is open and no tutorial is active, so it
        // never layers over other dialogs.
        if (Input.GetKeyUp(KeyCode.Escape) && DialogManager.Instance.OpenedDialogs.Count == 0 && !TutorialBase.IsAnyTutorialsEnable)
        {
            OnClick();
        }

    }
}

public class CombatPauseButtonEvent //событие нажатия кнопки паузы
{
    public bool isEnabled = false; //кнопка видна/невидна (и становится доступной/недоступной)
}
