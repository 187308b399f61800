/*
 * Drives the episode selection screen: a horizontal snapping scroller of episode buttons, the
 * description of the centred episode, and the menu buttons around it. Start builds one button per
 * episode, or just the first in premium games. It marks each button as open or locked from saved
 * progress, then centres the scroller on the latest episode once the frame's layout is done. When
 * the EpisodeComplete event has set its flag by the time the buttons are built, the newest episode
 * is drawn locked first and then revealed with an unlock animation. Start also opens the daily
 * bonus and a purchase offer when they can open. Update tracks description changes and the Escape
 * exit prompt.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TextUtils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class EpisodeSelection : MonoBehaviour
{
    /// <summary>
    /// Starts at -1 so the first Update always loads a description.
    /// </summary>
    private int m_lastSelectedEpisode = -1;

    [SerializeField]
    private HorizontalScrollSnap m_screenScroller;

    [SerializeField]
    private Text m_descriptionText;
    [SerializeField]
    private RectTransform m_content;
    [SerializeField]
    private GameObject m_episodeButtonPrefab;
    [SerializeField]
    private Sprite m_lockedEpisodeIcon;
    [SerializeField]
    private RectTransform m_buttonsPanel;
    /// <summary>
    /// Highest episode index that can be played; episodes past it stay closed even if progress
    /// reaches them.
    /// </summary>
    [SerializeField]
    private int m_lastAvailableEpisodeIndex = 0;
    [SerializeField]
    private Button m_dailyBonusesButton;

    private bool m_isEpisodeUnlocked;

    private DialogActionConfirm m_dialogActionConfirm;

    void Awake()
    {
        EventManager.Connect(SimpleEvents.EpisodeComplete, OnEpisodeComplete);
    }

    void OnDestroy()
    {
        EventManager.Disconnect(SimpleEvents.EpisodeComplete, OnEpisodeComplete);
    }

    private void OnEpisodeComplete()
    {
        // Read while the buttons are built and by SetScreenToCurrentEpisode, which clears it after
        // starting the unlock animation.
        m_isEpisodeUnlocked = true;
    }

    private void Start()
    {
        var data = !GameManager.IsPremium ? GameData.Instance.Episodes.Select(x => new UIItemListUtils.ItemData { customData = x }).ToList() :
             new List<UIItemListUtils.ItemData> { new UIItemListUtils.ItemData { customData = GameData.Instance.Episodes[0] } };

        // Premium play always treats progress as episode 0.
        var lastEpisodeIndex = 0;
        if (!GameManager.IsPremium)
        {
            lastEpisodeIndex = GameProgress.Instance.LastEpisodeIndex;
        }
        Debug.Log("lastEpisodeIndex = " + lastEpisodeIndex);

        UIItemListUtils.UpdateItemsList(data, m_content, m_episodeButtonPrefab, false, (UIItemListUtils.ItemData itemData, RectTransform item, Image icon) =>
        {
            var episodeIndex = item.GetSiblingIndex();
            var episodeParams = (EpisodeParams)itemData.customData;

            // Open means the player may enter the episode: it lies within saved progress and
            // within the available range.
            var isOpen = episodeIndex <= lastEpisodeIndex &&  episodeIndex <= m_lastAvailableEpisodeIndex;
            // After a fresh completion the newest episode is drawn locked so the unlock animation
            // can reveal it. For example, with progress 2 and the flag set, episodes 0 and 1 show
            // their art while 2 shows the lock icon, yet still counts as open.
            var isUnlocked = isOpen && episodeIndex <= (!m_isEpisodeUnlocked ? lastEpisodeIndex : lastEpisodeIndex - 1);

            var title = item.FindChild("Title/Text").GetComponent<Text>();
            title.GetComponent<TextLocalization>().TextID = episodeParams.NameTextId;

            var itemIcon = item.FindChild("ItemIcon").GetComponent<Image>();
            itemIcon.sprite = isUnlocked ? episodeParams.SelectionSprite : m_lockedEpisodeIcon;

            // Registers the icon with the frame's mask so it is clipped to the frame.
            item.FindChild("Frame").GetComponent<RectMask2D>().AddClippable(itemIcon);

            item.FindChild("Lock").gameObject.SetActive(!isUnlocked);

            // The handler reads m_dialogActionConfirm at click time, so the field can still be
            // assigned later in Start.
            item.GetComponent<Button>().onClick.AddListener(() =>
            {
                if (isOpen)
                {
                    Debug.Log(episodeParams.MapSceneName);
                    GameProgress.Instance.SetCurrentEpisode(episodeIndex);
                    GameManager.Instance.LoadLevel(episodeParams.MapSceneName);
                }
                else
                {
                    // An episode beyond progress asks the player to finish the previous one; an
                    // episode within progress but past m_lastAvailableEpisodeIndex says it will be
                    // added in updates.
                    m_dialogActionConfirm.MessageID = episodeIndex > lastEpisodeIndex ? "ID_NEED_COMPLETE_PREV_EPISODE" : "ID_WILL_BE_ADDED_IN_UPDATES";
                    m_dialogActionConfirm.ConfirmButtonTextId = "ID_OK";
                    m_dialogActionConfirm.CloseOnConfirm = true;
                    m_dialogActionConfirm.Open();
                }
            });

            if (GameManager.IsPremium && episodeIndex > 0)
            {
                item.gameObject.SetActive(false);
            }
        });

        UpdateContentPaddings();
        StartCoroutine(SetScreenToCurrentEpisode());

        m_dialogActionConfirm = DialogManager.Instance.GetDialog<DialogActionConfirm>();

        var dailyBonusDialog = DialogManager.Instance.GetDialog<DialogDailyBonus>();

        // The starter pack is offered if it can open, otherwise the gift offer.
        var autoOfferDialog = (DialogIapAutoOffer)DialogManager.Instance.GetDialog<DialogBuyStarterPack>();
        if (!autoOfferDialog.CanOpen)
        {
            autoOfferDialog = DialogManager.Instance.GetDialog<DialogBuyGift>();
        }

        m_dailyBonusesButton.gameObject.SetActive(dailyBonusDialog.CanOpen);

        //Always show Daily Bonus first and Offers after
        if (dailyBonusDialog.CanOpen && dailyBonusDialog.CurrentDayInfo.BonusState == BonusStates.Available)
        {
            //If an offer is available show it after the daily bonus is done
            dailyBonusDialog.Open(()=>
            {
                if (autoOfferDialog.CanOpen)
                {
                    autoOfferDialog.OpenAsOffer();
                }
            });
        }
        else if (autoOfferDialog.CanOpen)
        {
            //If available show normally
            autoOfferDialog.OpenAsOffer();
        }

        // Each direct child of the buttons panel that has a Button plays the click sound; other
        // children are skipped.
        for (int i = 0; i < m_buttonsPanel.childCount; i++)
        {
            var button = m_buttonsPanel.GetChild(i).GetComponent<Button>();
            if (button)
            {
                button.onClick.AddListener(() =>
                {
                    AudioManager.PlaySfx(DialogManager.ButtonClick);
                });
            }
        }
    }

    private IEnumerator SetScreenToCurrentEpisode()
    {
        // Waits until the end of the frame so the scroller has laid out its pages before jumping.
        yield return new WaitForEndOfFrame();

        // If progress is past the available episodes, the scroller keeps its default page and no
        // unlock animation plays.
        if (GameProgress.Instance.LastEpisodeIndex <= m_lastAvailableEpisodeIndex)
        {
            m_screenScroller.SetScreen(GameProgress.Instance.LastEpisodeIndex);

            if (m_isEpisodeUnlocked)
            {
                m_isEpisodeUnlocked = false;
                StartCoroutine(UnlockEpisode(GameProgress.Instance.LastEpisodeIndex));
            }
        }
    }

    private IEnumerator UnlockEpisode(int episodeIndex)
    {
        var item = m_content.GetChild(episodeIndex);
        var anim = item.FindChild("Lock").GetComponent<Animator>();

        if (anim.gameObject.activeSelf)
        {
            anim.SetTrigger("Unlock");
            // Waits for the animator to enter the Unlocking state, then for that state to finish
            // one play, before swapping in the episode art.
            while (!anim.GetCurrentAnimatorStateInfo(0).IsName("Unlocking"))
            {
                yield return null;
            }

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return null;
            }

            var iconImage = item.FindChild("ItemIcon").GetComponent<Image>();
            iconImage.sprite = GameData.Instance.Episodes[episodeIndex].SelectionSprite;
            // The button becomes interactable and the lock is hidden only after the animation, so
            // the activeSelf check stops the sequence from running again.
            item.GetComponent<Button>().interactable = true;

            anim.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Pads the layout group equally on both sides by half the leftover width so the first and last
    /// buttons can scroll to the centre. For example, a 1000-wide screen and a 400-wide button give
    /// 300 on each side. The first child's width is used for every button.
    /// </summary>
    private void UpdateContentPaddings()
    {
        var contentChildWidth = ((RectTransform)m_content.GetChild(0)).rect.width;
        var rectWithoutContent = ((RectTransform)transform).rect.width - contentChildWidth;
        var group = m_content.GetComponent<HorizontalLayoutGroup>();
        group.padding.left = (int)(rectWithoutContent / 2);
        group.padding.right = group.padding.left;
    }

    void Update()
    {
        // Premium games show only episode 0, so the scroller page is ignored.
        var currentEpisode = GameManager.IsPremium ? 0 : m_screenScroller.CurrentScreen();

        if (m_lastSelectedEpisode != currentEpisode)
        {
            m_lastSelectedEpisode = currentEpisode;
            m_descriptionText.GetComponent<TextLocalization>().TextID = GameData.Instance.Episodes[m_lastSelectedEpisode].ShortDescriptionTextId;
        }

        // Editor-only shortcut: key 1 replays the unlock animation on episode 1.
        if (Application.isEditor && Input.GetKeyUp(KeyCode.Alpha1))
        {
            StartCoroutine(UnlockEpisode(1));
        }

        // Escape asks to quit only when no dialog is open and input is not locked.
        if (Input.GetKeyUp(KeyCode.Escape) && DialogManager.Instance.OpenedDialogs.Count == 0 && !GameManager.Instance.InputLocked)
        {
            m_dialogActionConfirm.MessageID = "ID_EXIT_GAME_CONFIRMATION";
            m_dialogActionConfirm.ConfirmButtonTextId = "ID_YES";
            m_dialogActionConfirm.CloseOnConfirm = true;
            m_dialogActionConfirm.SetConfirmHandler(() =>
            {
                Application.Quit();
            });
            m_dialogActionConfirm.Open();
        }
    }

    public void BtnPromocodeClick()
    {
        HeroCraftSDK.API.Promo.ShowPromocodeForm();
    }

    public void OnHelp()
    {
        var dialog = DialogManager.Instance.GetDialog<DialogHelp>();
        dialog.UpdateData();
        dialog.Open();
    }

    public void OnInfo()
    {
        var dialog = DialogManager.Instance.GetDialog<DialogActionConfirm>();
        dialog.MessageID = "ID_GAME_INFO";
        // The confirm button is hidden so the dialog shows only the game info text.
        dialog.HideConfirmButton = true;
        dialog.Open();
    }

    public void OnAchievements()
    {
        HeroCraftSDK.API.SocialNetwork.ShowAchievements(PlatformSpecific.SocialNetworkProfiler, null);
    }

    public void OnRecords()
    {
        HeroCraftSDK.API.SocialNetwork.GetScores(HeroCraftSDK.Data.SocialNetworkTableType.GLOBAL,
            PlatformSpecific.SocialNetworkProfiler, 0, 10, 10, 10, null);
    }

    public void OnDailyBonus()
    {
        var dialog = DialogManager.Instance.GetDialog<DialogDailyBonus>();
        dialog.Open();
    }
}
