/*
 * Drives the on-screen side of a dialogue graph. Awake builds the dialogue tree and actor
 * settings, Start starts the graph, and speaking and options events then fill the top or bottom
 * text panel and the option buttons. Player input comes back through NextSpeech, Skip and
 * SelectOption, which hand control to the current speech or options object. The event handlers
 * share a skip mode flag, the current speech and the current options, and all three are reset when
 * the graph finishes. Option timeouts run as a named coroutine that shows either a sprite sequence
 * or a number.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Achievements;
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;
using System.Linq;
using JsonFx.Json;

public class DialogController : MonoBehaviour
{
    [SerializeField]
    protected RectTransform topTextPanel;
    [SerializeField]
    protected TextUtils.TextLocalization topText;
    [SerializeField]
    protected ScrollRect topTextScrollRect;

    [SerializeField]
    protected RectTransform bottomTextPanel;
    [SerializeField]
    protected TextUtils.TextLocalization bottomText;
    [SerializeField]
    protected ScrollRect bottomTextScrollRect;

    [SerializeField]
    protected ListScrollIndicator topTextTopIndicator;
    [SerializeField]
    protected ListScrollIndicator topTextBottomIndicator;
    [SerializeField]
    protected ListScrollIndicator bottomTextTopIndicator;
    [SerializeField]
    protected ListScrollIndicator bottomTextBottomIndicator;

    [SerializeField]
    protected Text timeoutText;
    [SerializeField]
    protected Image timeoutImage;
    /// <summary>
    /// Indexed by the option slot number from the options event. Each button needs an Image and a
    /// TextLocalization child, and may have an "AnswerImage" child.
    /// </summary>
    [SerializeField]
    protected Button[] optionButtons;
    [SerializeField]
    private Color m_normalButtonColor = Color.white;
    [SerializeField]
    private Color m_disabledButtonColor = Color.gray;

    protected DialogueTreeContainer dialogueTree;
    protected TextQuestActorSettings textQuestSettings;

    [SerializeField]
    protected UIActorForegroundController[] uiActorsForeControl;

    [SerializeField]
    protected TextUtils.TextLocalization heroName;
    [SerializeField]
    protected Image heroAvatar;

    /// <summary>
    /// Source for both answerIcons and answerTexts. Each iconId must be unique, because Awake adds
    /// every descriptor to both dictionaries with Add.
    /// </summary>
    [HideInInspector]
    public IconsDestriptor[] iconDescriptors;
    protected Dictionary<string, Sprite> answerIcons;
    protected Dictionary<string, string> answerTexts;

    /// <summary>
    /// When true, an option with empty text and an Icon meta key shows the text id mapped to that
    /// icon instead.
    /// </summary>
    public bool alternateOptionText = true;

    private DialogueOptionsInfo currentOptions;
    private DialogueSpeechInfo currentSpeech;

    [SerializeField]
    private RectTransform blockPanel;

    /// <summary>
    /// Set to true in Awake and read when the graph finishes, to decide whether the current
    /// location's progress is incremented.
    /// </summary>
    public bool IsIncrementLocationProgressOnFinished { get; set; }

    private void OnEnable()
    {
        // Subscribes this component to the speaking and options events of the dialogue system.
        EventHandler.Subscribe(this, DLGEvents.OnActorSpeaking);
        EventHandler.Subscribe(this, DLGEvents.OnDialogueOptions);
    }

    private void OnDialogueOptions(DialogueOptionsInfo optionsInfo)
    {
        // If speeches were being skipped, the last skipped speech is drawn now so the player sees
        // what led to these options; skip mode ends here.
        if (m_skipMode && currentSpeech != null)
        {
            UpdateSpeech(currentSpeech);
        }

        m_skipMode = false;
        currentSpeech = null;

        // DisableOptions first shows every button grayed out and blank. The loop below re-enables
        // only the used slots, so unused slots stay visible but inert.
        HideBottomText();
        DisableOptions();

        currentOptions = optionsInfo;

        foreach (KeyValuePair<Statement, int> statement in optionsInfo.finalOptions)
        {
            // Meta is a ';'-separated list of key or key=value entries; for example
            // "Icon=sword;Bold" gives Icon→sword and Bold→null. Only the first two parts of the
            // split on '=' are used, and a key repeated in one meta string makes Dictionary.Add
            // throw.
            string[] metaStrings = statement.Key.meta.Split(';');

            Dictionary<string, string> dict = new Dictionary<string, string>();

            foreach (string metaString in metaStrings)
            {
                string[] stringPair = metaString.Split('=');

                if (stringPair.Length > 1)
                {
                    dict.Add(stringPair[0], stringPair[1]);
                }
                else
                {
                    dict.Add(stringPair[0], null);
                }
            }

            // statement.Value is the button slot and must be within optionButtons.
            optionButtons[statement.Value].gameObject.SetActive(true);
            optionButtons[statement.Value].GetComponent<Image>().color = m_normalButtonColor;
            optionButtons[statement.Value].GetComponent<Button>().enabled = true;
            // An icon-only option (empty text) takes its text id from answerTexts, so its Icon
            // value must be a known iconId.
            if (alternateOptionText && dict.ContainsKey("Icon") && statement.Key.text.Length == 0)
            {
                optionButtons[statement.Value].transform.GetComponentInChildren<TextUtils.TextLocalization>().TextID = answerTexts[dict["Icon"]];
            }
            else
            {
                optionButtons[statement.Value].transform.GetComponentInChildren<TextUtils.TextLocalization>().TextID = statement.Key.text;
            }
            // The answer image shows the icon sprite when meta has an Icon key and is hidden
            // otherwise. Buttons without an AnswerImage child skip this step.
            Transform imageTransform = optionButtons[statement.Value].gameObject.transform.FindChild("AnswerImage");

            if (imageTransform)
            {
                Image imageComponent = imageTransform.gameObject.GetComponent<Image>();
                if (dict.ContainsKey("Icon"))
                {
                    imageComponent.sprite = answerIcons[dict["Icon"]];
                    imageComponent.enabled = true;
                }
                else
                {
                    imageComponent.enabled = false;
                }
            }
        }
        // A zero or negative availableTime leaves the countdown unstarted.
        timer = optionsInfo.availableTime;
        if (timer > 0)
        {
            InitCountdown(timer);
        }
    }

    private void OnActorSpeaking(DialogueSpeechInfo speech)
    {
        // Stored even in skip mode, so a later options event can draw it and NextSpeech or Skip
        // can finish it.
        currentSpeech = speech;
        if (m_skipMode)
        {
            // In skip mode the speech ends at once without being drawn, so the graph moves on to
            // its next node.
            currentSpeech.DoneSpeaking();
        } 
        else
        {
            HideTextAndOptions();
            UpdateSpeech(speech);
        }
    }

    private void UpdateSpeech(DialogueSpeechInfo speech)
    {
        // The hero speaks in the bottom panel with every actor sent to the background. Any other
        // actor speaks in the top panel and is brought to the front.
        if (speech.actor.actorName.Equals("MainHero"))
        {
            bottomText.TextID = speech.statement.text;
            bottomTextPanel.gameObject.SetActive(true);

            AllActorsToBack();

            // A normalized position of 1 is the top of a ScrollRect, so each new line starts
            // scrolled to its beginning. The indicators are refreshed after this reset so they
            // reflect the new position.
            bottomTextScrollRect.verticalNormalizedPosition = 1.0f;
            bottomTextTopIndicator.UpdateIndicator();
            bottomTextBottomIndicator.UpdateIndicator();
        }
        else
        {
            topText.TextID = speech.statement.text;
            topTextPanel.gameObject.SetActive(true);

            BringActorToFront(speech.actor.actorName);

            // The descriptor maps the actor id to its name id, which is what the achievement
            // tracker compares. Actors missing from the settings are not tracked.
            var actorDescriptior = textQuestSettings.Actors.FirstOrDefault(a => a.m_actorId == speech.actor.actorName);
            if (actorDescriptior != null)
                TalkedPersonsAchievementTrack(actorDescriptior.m_actorNameId);

            topTextScrollRect.verticalNormalizedPosition = 1.0f;
            topTextTopIndicator.UpdateIndicator();
            topTextBottomIndicator.UpdateIndicator();
        }
    }

    /// <summary>
    /// Name ids that count toward the first-meetings achievement; talking to anyone else is ignored
    /// by the tracker.
    /// </summary>
    private readonly HashSet<string> m_personsForAch01 = new HashSet<string>()
    {
        "ID_Opponent_0",
        "ID_Opponent_01",
        "ID_Opponent_02",
        "ID_Opponent_03",
        "ID_Opponent_04"
    };

    /// <summary>
    /// Keeps the counted persons as a JSON string array in PlayerPrefs. A person is added only
    /// once, and only while the list is below the achievement target; each addition is saved and
    /// reported with the new count. For example, with ["ID_Opponent_01"] stored and a target of 5,
    /// meeting ID_Opponent_02 stores two names and syncs 2 of 5, while meeting ID_Opponent_01 again
    /// changes nothing.
    /// </summary>
    private void TalkedPersonsAchievementTrack(string personId)
    {
        if (!m_personsForAch01.Contains(personId))
            return;

        string jsonRes = PlayerPrefs.GetString("Achievement01TalkedPersons", string.Empty);
        List<string> persons = !string.IsNullOrEmpty(jsonRes)
            ? new List<string>(JsonReader.Deserialize<string[]>(jsonRes))
            : new List<string>();
        if (!persons.Contains(personId) &&
            persons.Count < AchievementsManager.Instance.AchievementsValues.Ach01TalkedCharacters)
        {
            persons.Add(personId);
            PlayerPrefs.SetString("Achievement01TalkedPersons",
                JsonWriter.Serialize(persons.ToArray()));
            AchievementsManager.Instance.SyncAchievement(Achievements.Achievement01FirstMeetings, persons.Count,
                AchievementsManager.Instance.AchievementsValues.Ach01TalkedCharacters);
        }
    }

    private void BringActorToFront(string actorName)
    {
        // Every actor goes to the background first, so only the speaker ends up in front. The
        // search stops at the first controller holding the actor; if none does, all actors stay in
        // the background.
        AllActorsToBack();

        foreach (UIActorForegroundController uiActorController in uiActorsForeControl)
        {
            if (uiActorController.HasActor(actorName))
            {
                uiActorController.BringToForeground(actorName);
                break;
            }
        }
    }

    private void AllActorsToBack()
    {
        foreach (UIActorForegroundController uiActorController in uiActorsForeControl)
        {
            uiActorController.AllToBackground();
        }
    }

    private void Awake()
    {
        IsIncrementLocationProgressOnFinished = true;

        // With a GameManager that has quest settings, a fresh copy of that object is instantiated,
        // and the tree and actor settings are both read from the copy. Otherwise both come from an
        // object already in the scene, which must exist.
        if (GameManager.IsInstantiated && GameManager.Instance.TextQuestSettings != null)
        {
            dialogueTree = Instantiate(GameManager.Instance.TextQuestSettings.gameObject).GetComponent<DialogueTreeContainer>();
            textQuestSettings = dialogueTree.gameObject.GetComponent<TextQuestActorSettings>();
        }
        else
        {
            textQuestSettings = FindObjectOfType<TextQuestActorSettings>();
            dialogueTree = textQuestSettings.gameObject.GetComponent<DialogueTreeContainer>();
        }
        
        // Both lookups are keyed by iconId, so a repeated iconId makes Add throw.
        answerIcons = new Dictionary<string, Sprite>();
        foreach (IconsDestriptor destr in iconDescriptors)
        {
            answerIcons.Add(destr.iconId, destr.iconValue);
        }
        answerTexts = new Dictionary<string, string>();
        foreach (IconsDestriptor destr in iconDescriptors)
        {
            answerTexts.Add(destr.iconId, destr.textId);
        }
    }

    /// <summary>
    /// Start runs after Awake, so the tree and settings are ready before the actors are set and the
    /// graph begins. OnGraphFinished is called when the graph ends.
    /// </summary>
    private void Start()
    {
        HideTextAndOptions();
        SetActors();
        dialogueTree.StartGraph(OnGraphFinished);
    }

    /// <summary>
    /// Runs the same tree again without calling SetActors.
    /// </summary>
    public void RestartDialog()
    {
        HideTextAndOptions();
        dialogueTree.StartGraph(OnGraphFinished);
    }

    private void OnGraphFinished()
    {
        // Clears the shared state, so NextSpeech and Skip have no speech to act on after the end.
        m_skipMode = false;
        currentSpeech = null;
        currentOptions = null;

        SendAnalyticsLevelEnd("complete", GA_Progression.GAProgressionStatus.GAProgressionStatusComplete);

        Debug.Log("The end!");
        // The map is not loaded here when another load has already been scheduled through
        // OnLoadLevelScheduled.
        if (GameManager.IsInstantiated && !m_loadNextLevelScheduled)
            GameManager.Instance.LoadMapLevel();

        if (IsIncrementLocationProgressOnFinished)
            GameProgress.Instance.IncLocationProgress(GameManager.Instance.CurrentLocation.Index);
    }

    private void HideTextAndOptions()
    {
        topTextPanel.gameObject.SetActive(false);
        bottomTextPanel.gameObject.SetActive(false);
        HideCountDown();
        HideOptions();
    }

    private void HideOptions()
    {
        foreach (Button opt in optionButtons)
        {
            opt.gameObject.SetActive(false);
        }
    }

    private void DisableOptions()
    {
        foreach (Button opt in optionButtons)
        {
            opt.gameObject.SetActive(true);
            opt.GetComponentInChildren<TextUtils.TextLocalization>().TextID = string.Empty;
            Transform imageTransform = opt.transform.FindChild("AnswerImage");

            if (imageTransform)
            {
                Image imageComponent = imageTransform.gameObject.GetComponent<Image>();
                imageComponent.enabled = false;
            }

            opt.GetComponent<Image>().color = m_disabledButtonColor;
            opt.GetComponent<Button>().enabled = false;
        }
    }

    private void HideBottomText()
    {
        bottomTextPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Counts the timer down by frame time. In graphical mode the sprite index is the remaining
    /// time divided by the step: with a 10 s timeout and 5 sprites the step is 2, so 9.9 s shows
    /// sprite 4 and 1.5 s shows sprite 0. The int cast truncates toward zero, so a slightly
    /// negative last value still maps to 0.
    /// </summary>
    protected IEnumerator OptionsCountdown()
    {        
        while (timer > 0f)
        {
            timer -= Time.deltaTime;
            if (graphicalCountdow)
            {
                int step = (int)(timer / countDownStep);
                timeoutImage.sprite = countdowSprites[step];
            }
            else
            {
                timeoutText.text = timer.ToString(" 0");
            }
            yield return 0;
        }
    }

    /// <summary>
    /// The countdown was started by name, which lets this string-based call stop it. The choice
    /// then goes to the options object from the last options event.
    /// </summary>
    public void SelectOption(int optionNum)
    {
        StopCoroutine("OptionsCountdown");
        currentOptions.SelectOption(optionNum);
    }

    private void SetActors()
    {
        foreach (UIActorForegroundController actorController in uiActorsForeControl)
        {
            actorController.SetAvailableActors(textQuestSettings.Actors);
        }
        heroName.TextID = textQuestSettings.HeroNameId;
        heroAvatar.sprite = textQuestSettings.HeroAvatar;
    }

    public void OpenSettings()
    {
        // The block panel stays up while the pause dialog is open and is hidden again by the
        // dialog's close callback.
        blockPanel.gameObject.SetActive(true);
        var dialog = DialogManager.Instance.GetDialog<DialogPauseAndSettings>();
        dialog.UpdateData(DialogPauseAndSettings.ConfigMapSettings, null);
        dialog.Open(() =>
        {
            blockPanel.gameObject.SetActive(false);
        });
    }

    #region Countdown

    /// <summary>
    /// Remaining option time in seconds, set from availableTime and lowered each frame by
    /// OptionsCountdown.
    /// </summary>
    private float timer;
    [SerializeField]
    private Sprite[] countdowSprites;
    [SerializeField]
    private bool graphicalCountdow = true;
    /// <summary>
    /// Seconds covered by each countdown sprite, recomputed for every timeout in InitCountdown.
    /// </summary>
    private float countDownStep = 1f;

    /// <summary>
    /// next speech button was clicked
    /// </summary>
    public void NextSpeech()
    {
        if (currentSpeech != null)
            currentSpeech.DoneSpeaking();
    }

    /// <summary>
    /// Set by OnLoadLevelScheduled so that the end of the graph does not start a second load.
    /// </summary>
    private bool m_loadNextLevelScheduled;
    public void OnLoadLevelScheduled()
    {
        m_loadNextLevelScheduled = true;
    }

    private void HideCountDown()
    {
        timeoutText.gameObject.SetActive(false);
        timeoutImage.gameObject.SetActive(false);
    }

    private void ShowCountdown()
    {
        if (graphicalCountdow)
        {
            timeoutText.gameObject.SetActive(false);
            timeoutImage.gameObject.SetActive(true);
        }
        else
        {
            timeoutText.gameObject.SetActive(true);
            timeoutImage.gameObject.SetActive(false);
        }
    }

    private void InitCountdown(float timeout)
    {
        if (graphicalCountdow)
        {
            countDownStep = timeout / countdowSprites.Length;
            // Starts on the last sprite, the one the full timeout maps to.
            timeoutImage.sprite = countdowSprites[countdowSprites.Length - 1];
        }
        else
        {
            timeoutText.text = timeout.ToString(" 0");
        }
        StartCoroutine("OptionsCountdown");
        ShowCountdown();
    }
    #endregion

    private bool m_skipMode;
    /// <summary>
    /// Turns on skip mode and ends the current speech. Later speeches are then finished unseen by
    /// OnActorSpeaking until options arrive or the graph ends. Without a current speech this does
    /// nothing.
    /// </summary>
    public void Skip()
    {
        if (currentSpeech != null)
        {
            m_skipMode = true;
            currentSpeech.DoneSpeaking();
        }
    }

    /// <summary>
    /// Reports the end of the current location to both analytics services with the given result.
    /// </summary>
    private void SendAnalyticsLevelEnd(string hcEndResult, GA_Progression.GAProgressionStatus gaEndResult)
    {
        AnalyticsManager.Instance.Herocraft.LocationEndEvent(GameManager.Instance.CurrentLocation, hcEndResult);
        AnalyticsManager.Instance.GameAnalytics.LocationProgressionEvent(GameManager.Instance.CurrentLocation, gaEndResult);
    }
}
