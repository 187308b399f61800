/*
 * Pause button for the match-three game. OnClick pauses gameplay and opens the pause dialog. The
 * action handed to that dialog opens a confirmation whose text depends on whether surrendering
 * costs a life and on premium status. Confirming closes the pause dialog, resumes gameplay and
 * then surrenders. Escape triggers the same flow, but only when no dialog is open and no tutorial
 * is active.
 */
using UnityEngine;

public class M3PauseButton : MonoBehaviour 
{
    [SerializeField]
    private Sprite m_lifeIcon;

    private void Start()
    {

    }

    public void OnClick()
    {
        Pause();

        DialogPauseAndSettings dialog = DialogManager.Instance.GetDialog<DialogPauseAndSettings>();
        dialog.UpdateData(DialogPauseAndSettings.ConfigM3Pause, () => 
        {
            DialogActionConfirm dialogConfirm = DialogManager.Instance.GetDialog<DialogActionConfirm>();
            // Moved to the end of its siblings so the confirmation draws above the pause dialog.
            dialogConfirm.transform.SetAsLastSibling();
            dialogConfirm.SendSimpleConfirmEvent = false;
            dialogConfirm.CloseOnConfirm = true;
            dialogConfirm.ConfirmButtonTextId = "ID_YES";

            if(MatchThemUp.Instance.WillLoseLifeOnSurrener())
            {
                if(GameManager.IsPremium)
                {
                    dialogConfirm.MessageID = "ID_SURRENDER_PREMIUM";
                }
                else
                {
                    // Only the non-premium life-loss message shows the life icon.
                    dialogConfirm.Icon.sprite = m_lifeIcon;
                    dialogConfirm.MessageID = "ID_SURRENDER_M3";
                }
            }
            else
            {
                dialogConfirm.MessageID = "ID_END_LEVEL_M3";
            }

            dialogConfirm.SetConfirmHandler(() =>
            {
                dialog.Close();
                // Re-enables the confirmation icon after use, since the dialog is shared through
                // DialogManager.
                dialogConfirm.Icon.enabled = true;

                Resume();
                MatchThemUp.Instance.Surrender();
            });

            dialogConfirm.Open(() => { });
        });
        dialog.Open(Resume);

        AudioManager.PlaySfx(DialogManager.ButtonClick);
    }

    private void Pause()
    {
        MatchThemUp.Instance.PauseGameplay();
    }

    private void Resume()
    {
        MatchThemUp.Instance.UnpauseGameplay();
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (DialogManager.Instance.OpenedDialogs.Count == 0 && !TutorialBase.IsAnyTutorialsEnable)
            {
                OnClick();
            }
        }
    }
}
