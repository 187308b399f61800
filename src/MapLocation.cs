/*
 * Represents one selectable location on the episode map and decides what a tap on it does. A
 * location runs match-three, combat or text quest levels, picked by whichever settings array is
 * non-empty first in that order. It reads its progress from GameProgress, keyed by its sibling
 * index. Enter may open a start dialog, a resources or lives dialog, or a path preview, or it may
 * walk the player there through MapManager and call Enter again on arrival. LoadLevel charges
 * fullness and energy, then hands the chosen level settings to GameManager. MapLocationInfo
 * snapshots a location for other systems, and MapLocationProgress is a serialized progress record.
 */
using UnityEngine;
using TextUtils;
using ZExtra;
using ZExtra.SVars;
using GameAnalyticsSDK;

public class MapLocation : MonoBehaviour {
	/// <summary>
	/// Declared in ascending order so SetMapState can compare values and only move a location
	/// forward.
	/// </summary>
	public enum State {
		Hidden,
		Visible,
		Open
	}

	[SerializeField] bool m_isTutorialLocation;
	[SerializeField] Sprite m_icon;
	[SerializeField] MapPoint m_point;
	[SerializeField] string m_locationName;

	/// <summary>
	/// When set, IsCompleted is always false, so the location can be replayed without limit.
	/// </summary>
	[SerializeField] bool m_isInfinit = false;

	[Header("M3 Settings"), SerializeField] M3Level[] m_m3LevelParams;
	[Header("Combat Settings"), SerializeField] CombatSettings[] m_combatLevelParams;
	[Header("TextQuest Settings"), SerializeField] TextQuestActorSettings[] m_textQuestParams;

	State m_state = State.Hidden;

	// Properties

	public bool IsTutorialLocation { get { return m_isTutorialLocation; } }
	/// <summary>
	/// Match-three takes priority over combat, and combat over text quest; a location with only
	/// text quest settings falls through to the last branch.
	/// </summary>
	public int LevelsCount { get { return IsM3Location ? m_m3LevelParams.Length : IsCombatLocation ? m_combatLevelParams.Length : m_textQuestParams.Length; } }
	public bool IsCompleted { get { return IsInfinit ? false : Progress >= LevelsCount; } }
	public bool IsInfinit { get { return m_isInfinit; } }

	public Sprite Icon { get { return m_icon; } }

	public string LocationName { get { return m_locationName; } }
	public MapPoint Point { get { return m_point; } }

	/// <summary>
	/// Progress and visited state are keyed by this sibling index, so reordering locations in the
	/// hierarchy changes which saved progress they read.
	/// </summary>
	public int Index { get { return transform.GetSiblingIndex(); } }
	bool IsM3Location { get { return m_m3LevelParams.Length > 0; } }
	bool IsCombatLocation { get { return m_combatLevelParams.Length > 0; } }
	bool IsTextQuestLocation { get { return m_textQuestParams.Length > 0; } }

	public bool IsVisible { get { return m_state != State.Hidden; } }
	public bool IsOpen { get { return m_state == State.Open; } }

	public int Progress { get { return GameProgress.Instance.GetLocationProgress(Index); } }
	public bool IsVisited { get { return GameProgress.Instance.IsLocationVisited(GameProgress.Instance.EpisodeIndex, Index); } }

	public MapButton MapButton { get; set; }

	/// <summary>
	/// Each branch that actually starts something first requires the player to stand on this
	/// location's point; otherwise the first tap only previews the path, and a second tap on the
	/// same target walks there.
	/// </summary>
	public void Enter(MapButton.InputModes inputMode = MapButton.InputModes.Click)
    {
		if(!IsCompleted)
        {
			// The player is already here, so the level start logic runs.
			if(m_point == MapManager.Instance.PlayerPoint)
            {
				MakeLocationVisited();

				if(CanStartNextLevel())
				{
					if(IsM3Location)
					{
						DialogM3LevelStart dialog = DialogManager.Instance.GetDialog<DialogM3LevelStart>();

						dialog.onStartClick = () => {
							dialog.Close();

							LoadLevel();
						};

						// Clamped so a progress past the last level still shows the last level,
						// e.g. 3 levels and progress 5 give index 2.
						int index = Mathf.Min(LevelsCount - 1, GameProgress.Instance.GetLocationProgress(Index));
						M3Level level = m_m3LevelParams[index];

						dialog.UpdateData(this, level);

						// The two-pressure long press skips the dialog and starts the level at
						// once.
						if(inputMode == MapButton.InputModes.LongPressTwoPressure)
						{
							dialog.StartButtonClick();
						}
						else
						{
							dialog.Open(() => { });
						}
					}
					else if(IsCombatLocation)
					{
						DialogCombatLevelStart dialog = DialogManager.Instance.GetDialog<DialogCombatLevelStart>();

						dialog.onStartClick = () => {
							dialog.Close();

							LoadLevel();
						};

						int index = Mathf.Min(LevelsCount - 1, GameProgress.Instance.GetLocationProgress(Index));
						CombatSettings level = m_combatLevelParams[index];

						dialog.UpdateData(this, level);

						if(inputMode == MapButton.InputModes.LongPressTwoPressure)
						{
							dialog.StartButtonClick();
						}
						else
						{
							dialog.Open(() => { });
						}
					}
					else if(IsTextQuestLocation)
					{
						LoadLevel();
					}
				}
				else if(GamePlayer.Instance.GetLivesCount() > 0 || (IsM3Location && !GetNextM3LevelParams().HasTasks))
				{
					DialogNotEnoughParams dialog = DialogManager.Instance.GetDialog<DialogNotEnoughParams>();

					dialog.UpdateData();

					dialog.Open(null);
				}
				else
				{
					DialogAddLives dialog = DialogManager.Instance.GetDialog<DialogAddLives>();
					dialog.AutoCloseIfNonZeroLives = true;
					dialog.UpdateData("ID_YOU_NEED_LIFE_TO_START_LEVEL");

					// After the lives dialog closes, Enter is retried only if lives were actually
					// added.
					dialog.Open(() => {
						if(GamePlayer.Instance.GetLivesCount() > 0)
                        {
							Enter(inputMode);
						}
					});
				}
			}
			else if(m_point != MapManager.Instance.CurrentPathTargetPoint)
			{
				if(inputMode == MapButton.InputModes.LongPressOnePressure || inputMode == MapButton.InputModes.LongPressTwoPressure)
				{
					MapManager.Instance.ShowPathToLocation(this);

					GoToLocation(inputMode);
				}
				else
				{
					// Показать путь до локации
					Vector3[] corners = new Vector3[4];
					MapButton.GetComponent<RectTransform>().GetWorldCorners(corners);
					// GetWorldCorners returns bottom-left first and bottom-right fourth, so this
					// is the middle of the button's bottom edge.
					Vector3 popupPos = (corners[0] + corners[3]) * 0.5f;
					MapManager.Instance.ShowPathPopupToLocation(this, popupPos);

					MapManager.Instance.ShowPathToLocation(this);
				}
			}
			else
			{
				// A tap on the location that is already the path target starts the walk.
				GoToLocation(inputMode);
			}
		}
		else if(!GameManager.IsPremium)
		{
			DialogActionConfirm dialog = DialogManager.Instance.GetDialog<DialogActionConfirm>();
			dialog.ConfirmButtonTextId = "ID_OK";
			dialog.MessageID = "ID_MAP_LOCATION_COMPLETED";
			dialog.CloseOnConfirm = true;
			dialog.Open();
		}
	}
	
	/// <summary>
	/// Once the walk finishes, the player point and current location are stored and Enter runs
	/// again, so the same input mode then goes through the start logic from the new position.
	/// </summary>
	void GoToLocation(MapButton.InputModes inputMode)
    {
		MapManager.Instance.GoToLocation(this, () => {
			// После того как пришли к локации

			GameProgress.Instance.SetPlayerPointId(m_point.m_pointId);
			GameManager.Instance.SetCurrentLocationInfo(this);

			MakeLocationVisited();

			Enter(inputMode);
		});
	}

	/// <summary>
	/// Saves the player point and current location before the price check, so they stay updated
	/// even when the level does not load.
	/// </summary>
	void LoadLevel()
	{
		EventManager.SendEvent(new MapLocationLoading(this));

		GameProgress.Instance.SetPlayerPointId(m_point.m_pointId);
		GameManager.Instance.SetCurrentLocationInfo(this);

		int priceForStart = GamePlayer.Instance.CharacterParams.GetStartLevelFullnessPrice(GetNextLevelBasePrice());
		int priceForStartEnergy = GamePlayer.Instance.CharacterParams.GetStartLevelEnergyPrice(GetNextLevelBasePrice());

		// The comparison is strict, matching CanStartNextLevel: a price equal to the current value
		// is not enough, and the method returns without loading or charging anything.
		if(priceForStart < GamePlayer.Instance.Fullness && priceForStartEnergy < GamePlayer.Instance.Energy)
        {
			GamePlayer.Instance.Fullness -= priceForStart;
			GamePlayer.Instance.Energy -= priceForStartEnergy;
		} else
        {
			return;
        }

		int progressInd = GameProgress.Instance.GetLocationProgress(Index);

		// Same clamp as the dialogs, so the loaded level matches the one the start dialog showed.
		int realLocationLevel = Mathf.Min(LevelsCount - 1, progressInd);

		if(IsM3Location)
		{
			SendAnalyticsLocationStart();

			GameManager.Instance.LoadM3Level(m_m3LevelParams[realLocationLevel]);
		}
		else if(IsCombatLocation)
		{
			SendAnalyticsLocationStart();

			GameManager.Instance.LoadCombatLevel(m_combatLevelParams[realLocationLevel]);
		}
		else if(IsTextQuestLocation)
		{
			SendAnalyticsLocationStart();

			GameManager.Instance.LoadTextQuestLevel(m_textQuestParams[realLocationLevel]);

		}

		
	}

	public int GetNextLevelBasePrice()
    {
		// Uses the same mode priority as LevelsCount to pick which settings type supplies the base
		// price.
		return IsM3Location ? GetNextM3LevelParams().basePrice : IsCombatLocation ? GetNextCombatLevelParams().m_basePrice : GetNextTextQuestLevelParams().BasePrice;
    }

	/// <summary>
	/// Needs energy and fullness strictly above their start prices, plus at least one life and
	/// positive health.
	/// </summary>
	public bool CanStartNextLevel()
    {
		int baseLevelPrice = GetNextLevelBasePrice();

		int priceForStartEnergy = GamePlayer.Instance.CharacterParams.GetStartLevelEnergyPrice(baseLevelPrice);
		int priceForStartFullness = GamePlayer.Instance.CharacterParams.GetStartLevelFullnessPrice(baseLevelPrice);

		return priceForStartEnergy < GamePlayer.Instance.Energy && priceForStartFullness < GamePlayer.Instance.Fullness && GamePlayer.Instance.GetLivesCount() > 0 && GamePlayer.Instance.Health > 0;
	}

	M3Level GetNextM3LevelParams()
    {
		int levelIndex = Mathf.Min(LevelsCount - 1, GameProgress.Instance.GetLocationProgress(Index));

		return m_m3LevelParams[levelIndex];
    }

	CombatSettings GetNextCombatLevelParams()
    {
		int levelIndex = Mathf.Min(LevelsCount - 1, GameProgress.Instance.GetLocationProgress(Index));

		return m_combatLevelParams[levelIndex];
	}

	TextQuestActorSettings GetNextTextQuestLevelParams()
	{
		int levelIndex = Mathf.Min(LevelsCount - 1, GameProgress.Instance.GetLocationProgress(Index));

		return m_textQuestParams[levelIndex];
	}

	/// <summary>
	/// Moves the state forward only: calling Open and then Visible leaves the location Open.
	/// </summary>
	public void SetMapState(State newState)
	{
		if(newState > m_state)
		{
			m_state = newState;
		}
	}

	public void OnDrawGizmosSelected()
	{
		if(m_point)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(m_point.transform.position, 0.35f);
		}
	}

	void SendAnalyticsLocationStart()
	{
		AnalyticsManager.Instance.Herocraft.LocationStartEvent(GameManager.Instance.CurrentLocation);

		// GA
		AnalyticsManager.Instance.GameAnalytics.LocationProgressionEvent(GameManager.Instance.CurrentLocation, GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusStart);
	}

	void MakeLocationVisited()
    {
		GameProgress.Instance.AddVisitedLocation(GameProgress.Instance.EpisodeIndex, Index);

		MapButton.UpdateAnimation();
	}
}

/// <summary>
/// Captures a location's index, name id, English name and current episode at construction time;
/// only Progress is read live.
/// </summary>
public class MapLocationInfo 
{
	public MapLocationInfo(MapLocation mapLocation) : this(mapLocation.Index, mapLocation.LocationName)
	{
		IsTutorialLocation = mapLocation.IsTutorialLocation;
	}

	public MapLocationInfo(int index, string id)
    {
		Index = index;
		Id = id;

		LocationEnglishName = Singleton<LocalizationManager, SingletoPolicyCreate>.Instance.GetString(Id, "en").stringValue;

		int episodeIndex = GameProgress.Instance.EpisodeIndex;

		// Episode stays null when the stored episode index is outside the episode list.
		Episode = (episodeIndex < 0 || episodeIndex >= GameData.Instance.Episodes.Length) ? null : GameData.Instance.Episodes[episodeIndex];
    }

	public int Index { get; private set; }
	public string Id { get; private set; }
	public string LocationEnglishName { get; private set; }
	public int Progress { get { return GameProgress.Instance.GetLocationProgress(Index); } }
	public EpisodeParams Episode { get; private set; }
	public bool IsTutorialLocation { get; private set; }
}

/// <summary>
/// Serialized record tying a progress value to an episode and a location index.
/// </summary>
[System.Serializable]
public class MapLocationProgress
{
	[SerializeField] int m_episodeIndex;
	[SerializeField] int m_locationIndex;
	[SerializeField] int m_locationProgress;

	public int EpisodeIndex { get { return m_episodeIndex; } }
	public int LocationIndex { get { return m_locationIndex; } }
	public int LocationProgress { get { return m_locationProgress; } }
}
