/*
 * Runs one merge puzzle level as a scene singleton. The player places a drawn next item, or an
 * item stored in the pocket, onto free ground tiles. Three or more connected items of one branch
 * and level merge into one item a level higher, and universal items join any group as wildcards.
 * Items at a branch's top level can be picked up as resources. Awake and Start gather the maps,
 * the level parameters and the probability tables. Each placement runs through PutNewItem,
 * CheckItemConversion and InsertRandomItems inside an undo command, Update routes clicks by input
 * state, and CompleteLevel settles the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using UnityEngine;
using Assets.Scripts.Achievements;
using Assets.Scripts.Advertising;
using Assets.Scripts.Analytics;
using Assets.Scripts.Utils;

using ZExtra.SVars;
using Random = System.Random;

public class MatchThemUp : MonoBehaviour
{
    #region Unity
    /// <summary>
    /// Resolves scene references. Serialized fields are used first, then objects found by tag, and
    /// GameManager level parameters override the items root, the random-spawn root and the time
    /// limit when they exist. Start reads itemsRoot, the maps and the resource dictionary that this
    /// method fills, so it must run first; Unity's Awake-before-Start order provides this.
    /// </summary>
    private void Awake()
    {
        if (tutorial != null)
        {
            tutor_flag = true;
        }

        // Starting one delay in the past lets the first avatar animation pass the throttle in
        // ShowAvatarAnimation. With a delay of 2, the last time is -2, so at Time.time 0 the test
        // -2 + 2 > 0 is false and the animation plays.
        lastAvatarAnimationTime = -avatarAnimationDelaySeconds;

        // A second instance only logs an error and the first stays registered. OnDestroy on either
        // instance clears m_instance unconditionally.
        if (m_instance)
        {
            Debug.LogError("Attempt to initialize singleton " + name + " second time.");
        }
        else
        {
            m_instance = this;
        }

        GameObject timer = GameObject.FindWithTag("M3Timer");
        if (timer != null)
        {
            matchTimer = timer.GetComponent<MatchTimer>();
        }

        if (!itemsRoot)
        {
            itemsRoot = GameObject.FindWithTag("M3ItemsRoot");
        }

        randomItemsRoot = GameObject.FindWithTag("M3RandomItems");

        // With level parameters present, matchTimer is used without a null check. A level loaded
        // this way therefore needs a tagged M3Timer in the scene.
        if (GameManager.IsInstantiated && GameManager.Instance.M3LevelParams != null)
        {
            itemsRoot = GameManager.Instance.M3LevelParams.settings;
            randomItemsRoot = GameManager.Instance.M3LevelParams.randomSpawnSettings;
            matchTimer.SetInitialTimeLimit(GameManager.Instance.M3LevelParams.timeLimit);
        }

        // When the items root carries a sequence component, ChooseNextItem takes next items from
        // that fixed sequence instead of the random tree. Resetting it here starts the sequence
        // from its beginning for this level.
        m_matchSequenceParams = itemsRoot.GetComponent<MatchSequenceParams>();
        if (m_matchSequenceParams)
        {
            m_matchSequenceParams.ResetSequence();
        }

        // Assigning through the MapItems property, not the field, also builds the temporary root
        // that merge animations reparent items into.
        if (!mapItems)
        {
            GameObject root = GameObject.FindGameObjectsWithTag("M3MapRoot")[0];
            MapItems = root.transform.FindChild("MapItems").gameObject.GetComponent<TileMapBase>();
        }

        if (!mapGround)
        {
            GameObject root = GameObject.FindGameObjectsWithTag("M3MapRoot")[0];
            mapGround = root.transform.FindChild("MapGround").gameObject.GetComponent<TileMapBase>();
        }

        // Inactive copies of the starting item and ground maps are kept so RestartLevel can
        // rebuild the board from its initial layout.
        GameObject newObjectMapItems = Instantiate(mapItems.gameObject);
        GameObject newObjectMapGround = Instantiate(mapGround.gameObject);

        newObjectMapItems.SetActive(false);
        newObjectMapGround.SetActive(false);

        startSetMapItems = newObjectMapItems.GetComponent<TileMapBase>();
        startSetMapGround = newObjectMapGround.GetComponent<TileMapBase>();

        if (!mapGroundBack)
        {
            GameObject root = GameObject.FindGameObjectsWithTag("M3MapRoot")[0];
            mapGroundBack = root.transform.FindChild("MapGroundBack").gameObject.GetComponent<TileMapBase>();
        }

        // itemsRoot must carry M3ResourcesSettings. Every listed resource type starts at zero, and
        // a type listed twice would make Dictionary.Add throw.
        M3ResourcesSettings m3ResourcesSettings = itemsRoot.GetComponent<M3ResourcesSettings>();
        ressourceTypes = m3ResourcesSettings.ressourceTypes;

        collectedResources = new Dictionary<MatchItemParams.MatchBranches, SFloat>();

        for (var i = 0; i < ressourceTypes.Length; i++)
        {
            collectedResources.Add(ressourceTypes[i], (SFloat)0f);
        }

        M3Tasks m3Tasks = GetM3LevelTasks();
        if (GameManager.IsInstantiated && GameManager.Instance.M3LevelParams != null)
        {
            matchTimer.SetInitialTimeLimit(GameManager.Instance.M3LevelParams.timeLimit);
        }

        // Task targets cover every branch except Base and Universal. Without a task component
        // every target is 0, which HasTasks treats as a level without tasks.
        taskResourcesToCollect = new Dictionary<MatchItemParams.MatchBranches, float>();

        if (m3Tasks != null)
        {
            foreach (var branch in Enum.GetValues(typeof(MatchItemParams.MatchBranches)))
            {
                if (((MatchItemParams.MatchBranches)branch) == MatchItemParams.MatchBranches.Base ||
                    (MatchItemParams.MatchBranches)branch == MatchItemParams.MatchBranches.Universal)
                {
                    continue;
                }
                // The M3Tasks indexer yields the amount of a branch the player must collect;
                // IsTaskAccomplished and PickupTopItem later compare collected amounts against
                // these values.
                taskResourcesToCollect.Add((MatchItemParams.MatchBranches)branch, m3Tasks[(MatchItemParams.MatchBranches)branch]);
            }
        }
        else
        {
            foreach (var branch in Enum.GetValues(typeof(MatchItemParams.MatchBranches)))
            {
                if (((MatchItemParams.MatchBranches)branch) == MatchItemParams.MatchBranches.Base ||
                    (MatchItemParams.MatchBranches)branch == MatchItemParams.MatchBranches.Universal)
                {
                    continue;
                }
                taskResourcesToCollect.Add((MatchItemParams.MatchBranches)branch, 0);
            }
        }

        m_matchMenu = GameObject.FindGameObjectWithTag("M3GUI").GetComponent<MatchMenu>();
        m_tutorialM3 = FindObjectOfType<TutorialM3>();
        m_appliedBonuses = new HashSet<M3BonusType.BonusType>();

        // A level counts as a farm level when there is no task component or the component reports
        // no task.
        IsFarmLevel = m3Tasks == null || !m3Tasks.HasAnyTask;
    }

    /// <summary>
    /// Level parameters take precedence over a scene object tagged M3Tasks, and the result is null
    /// when neither exists. PickupTopItem and GetResourceMaxLimit call this again, so every call
    /// repeats the lookup.
    /// </summary>
    private M3Tasks GetM3LevelTasks()
    {
        M3Tasks m3Tasks = null;
        if (GameManager.IsInstantiated && GameManager.Instance.M3LevelParams != null)
        {
            m3Tasks = GameManager.Instance.M3LevelParams.GetComponent<M3Tasks>();
        }
        else
        {
            GameObject tasksRoot = GameObject.FindGameObjectWithTag("M3Tasks");
            if (tasksRoot)
            {
                m3Tasks = tasksRoot.GetComponent<M3Tasks>();
            }
        }
        return m3Tasks;
    }

    // calculate random "tree" params for current levele settings(itemsRoot, itemPrefabs)
    // set out params
    // returns calculatedParamsTable
    private static MatchProbabilityParams[] CalculateRandomTreeParams(
        GameObject itemsRoot, GameObject[] itemPrefabs,
        out float childNextTurnProbabilityRange, out float childConersionProbabilityRange,
        out GameObject baseItemObject, out MatchItemParams.MatchItemID baseItemId)
    {
        // Store pointers to the objects that can be converted
        List<MatchProbabilityParams> conversionNodes = new List<MatchProbabilityParams>();

        // Each child of itemsRoot is one top-level node of a two-level tree. Its
        // MatchProbabilityParams gives weights, and its children are the alternatives drawn when
        // that node is chosen.
        Transform itemsTransform = itemsRoot.transform;
        baseItemObject = null;
        baseItemId = null;

        // Calculate parameters for the list of the objects
        childNextTurnProbabilityRange = 0f;
        // Top-level nodes get next-turn slices laid end to end, and the running sum becomes the
        // total range. Weights 0.5, 0.3 and 0.2 give slices 0–0.5, 0.5–0.8 and 0.8–1.0, with a
        // total of 1.0.
        for (int i = 0; i < itemsTransform.childCount; ++i)
        {
            GameObject rootItem = itemsTransform.GetChild(i).gameObject;
            MatchProbabilityParams rootItemProbability = rootItem.GetComponent<MatchProbabilityParams>();

            // PrefabId is an index into itemPrefabs, so each configured node must name a prefab
            // that exists in that array.
            int prefabIndex = (int)rootItemProbability.PrefabId;
            MatchItemParams itemParams = itemPrefabs[prefabIndex].GetComponent<MatchItemParams>();

            if (itemParams)
            {
                if (itemParams.ItemType == MatchItemParams.ItemTypes.Basic)
                {
                    // Exactly one top-level node may be of Basic type. Its id becomes baseItemId,
                    // which CheckItemConversion compares against when a universal item merges.
                    if (baseItemObject)
                    {
                        throw new Exception("Incorrect match game configuration - more than one base object!");
                    }
                    baseItemObject = rootItem;

                    // Initialize default id for the base object
                    baseItemId = itemPrefabs[(int)rootItem.GetComponent<MatchProbabilityParams>().PrefabId]
                        .GetComponent<MatchItemParams>().itemId;
                }
                else if (itemParams.ItemType == MatchItemParams.ItemTypes.Default)
                {
                    // Subscribe subnodes for conversion
                    conversionNodes.Add(rootItemProbability);
                }
            }

            if (rootItemProbability)
            {
                // All objects in the first tree level should walk into next turn
                rootItemProbability.nextTurnProbabilityStart = childNextTurnProbabilityRange;
                rootItemProbability.nextTurnProbabilityEnd = rootItemProbability.nextTurnProbabilityStart +
                    rootItemProbability.NextTurnProbability;
                childNextTurnProbabilityRange += rootItemProbability.NextTurnProbability;

                // Create parameters for all subnodes of list item
                rootItemProbability.childNextTurnProbabilityRange = 0f;
                // Child slices are measured within their own parent's
                // childNextTurnProbabilityRange, independent of the top-level total. Children
                // weighted 2 and 1 get slices 0–2 and 2–3 with a range of 3.
                for (int j = 0; j < rootItem.transform.childCount; ++j)
                {
                    GameObject subItem = rootItem.transform.GetChild(j).gameObject;
                    MatchProbabilityParams childItemPrabability = subItem.GetComponent<MatchProbabilityParams>();

                    if (childItemPrabability)
                    {
                        childItemPrabability.nextTurnProbabilityStart = rootItemProbability.childNextTurnProbabilityRange;
                        childItemPrabability.nextTurnProbabilityEnd = childItemPrabability.nextTurnProbabilityStart +
                            childItemPrabability.NextTurnProbability;
                        rootItemProbability.childNextTurnProbabilityRange += childItemPrabability.NextTurnProbability;
                    }
                }
            }
        }

        // Only top-level Default nodes get conversion slices. ChooseNextDefaultItem draws from
        // these slices when a Basic group merges or Retort upgrades a Basic item.
        childConersionProbabilityRange = 0f;
        foreach (var i in conversionNodes)
        {
            i.conversionProbabilityStart = childConersionProbabilityRange;
            i.conversionProbabilityEnd = i.conversionProbabilityStart + i.ConversionProbability;
            childConersionProbabilityRange += i.ConversionProbability;
        }

        return conversionNodes.ToArray();
    }

    /// <summary>
    /// Creates the undo history root, computes the probability tables, indexes the top item per
    /// branch, subscribes to input events and draws the first next item. The order matters because
    /// ChooseNextItem needs the ranges computed first.
    /// </summary>
    private void Start()
    {
        // Undo commands keep their saved state objects under this static root, so it has to exist
        // before the first command is created.
        URM3CommandBase.HistoryRoot = (new GameObject("HistoryRoot")).transform;

        // Initialize random tree probabilities
        defaultProbParams = CalculateRandomTreeParams(itemsRoot, itemPrefabs,
            out childNextTurnProbabilityRange, out childConersionProbabilityRange,
            out baseItemObject, out baseItemId);

        // Only the next-turn range of the random-spawn tree is kept. Its conversion range, base
        // object and base id go into locals that are never read.
        if (randomItemsRoot != null)
        {
            float r;
            GameObject g;
            MatchItemParams.MatchItemID i;
            spawnProbParams = CalculateRandomTreeParams(randomItemsRoot, itemPrefabs, out spawnChildNextTurnProbabilityRange,
                out r, out g, out i);
            spawnCountInfo = randomItemsRoot.GetComponent<M3RandomInsertSettings>();
        }
        else
        {
            spawnProbParams = null;
            spawnCountInfo = null;
            spawnChildNextTurnProbabilityRange = 0;
        }

        // Initialize Match Items Info list
        foreach (var prefab in itemPrefabs)
        {
            if (!prefab)
            {
                continue;
            }
            MatchItemParams itemParams = prefab.GetComponent<MatchItemParams>();
            int index = (int)itemParams.Branch;
            if (topItemPrefabs[index] == null || topItemPrefabs[index].ItemLevel < itemParams.ItemLevel)
            {
                topItemPrefabs[index] = itemParams;
            }
        }

        {
            GameObject audioController = GameObject.FindGameObjectWithTag("Music");
            if (audioController)
            {
                audioController.GetComponent<AudioSource>().loop = true;
            }

            ChooseNextItem();

            // Every ground tile hides the backing tile at the same cell, so only cells without
            // ground show their back tile. The Mat bonus fills these cells later.
            foreach (Transform transform in mapGround.transform)
            {
                Tile tile = transform.GetComponent<Tile>();
                HideUnderlyingTile(tile);
            }

            // Each event connected here is disconnected in OnDestroy, and the two lists must stay
            // in step so that a destroyed level receives no further callbacks.
            EventManager.Connect(SimpleEvents.M3ActivatePocket, ActivatePocket);
            EventManager.Connect(SimpleEvents.M3AcceptDragNDrop, AcceptDragNDrop);

            EventManager.Connect(SimpleEvents.M3NextItemPress, NextItemPressAnimation);
            EventManager.Connect(SimpleEvents.M3NextItemDragStart, NextItemDragAnimation);
            EventManager.Connect(SimpleEvents.M3NextItemRelease, NextItemReleaseAnimation);

            EventManager.Connect(SimpleEvents.M3BonusClickActivate, BonusClickActivate);

            EventManager.Connect(SimpleEvents.M3NextItemDragStop, NextItemDaragStop);
            EventManager.Connect(SimpleEvents.M3DropToPocket, DropToPocket);
            EventManager.Connect(SimpleEvents.M3PocketItemDragStart, PocketItemFragStart);
            EventManager.Connect(SimpleEvents.M3PocketItemDragStop, PocketItemDragStop);

            EventManager.Connect(SimpleEvents.M3BuyEnergyPressed, RequestBuyEnergy);
            EventManager.Connect(SimpleEvents.M3BuyEnergyConfirmed, OnBuyEnergyRequest);

            // Picks one of the start clips at random and plays it.
            RandomizeListChoice<AudioClip[]> listChoice = new RandomizeListChoice<AudioClip[]>(m_startClips);
            PlaySfx(m_startClips[listChoice.GetRandomIndex(false)]);

	        ShowConvertHelp();

            if (AdvertisingManager.Instance.NeedPrepareInterstitial())
            {
                AdvertisingManager.Instance.PrepareInterstitial();
            }

            // The bonus clock tutorial is created but kept hidden, and only when it is not
            // completed, its trigger location is set, the level has tasks and the timer has a
            // timeout. Update shows it once 5 seconds or less remain.
            TutorialM3BonusClock bc = m_tutorialM3BonusClockPrefab.GetComponentInChildren<TutorialM3BonusClock>();
            if (!bc.IsComplete && bc.TriggerLocation && HasTasks() && matchTimer != null && matchTimer.HasTimeout)
            {
                m_tutorialM3BonusClock = Instantiate(m_tutorialM3BonusClockPrefab);
                m_tutorialM3BonusClock.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Mirrors the subscriptions made in Start and releases the singleton slot.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.Disconnect(SimpleEvents.M3ActivatePocket, ActivatePocket);
        EventManager.Disconnect(SimpleEvents.M3AcceptDragNDrop, AcceptDragNDrop);

        EventManager.Disconnect(SimpleEvents.M3NextItemPress, NextItemPressAnimation);
        EventManager.Disconnect(SimpleEvents.M3NextItemDragStart, NextItemDragAnimation);
        EventManager.Disconnect(SimpleEvents.M3NextItemRelease, NextItemReleaseAnimation);

        EventManager.Disconnect(SimpleEvents.M3BonusClickActivate, BonusClickActivate);

        EventManager.Disconnect(SimpleEvents.M3NextItemDragStop, NextItemDaragStop);
        EventManager.Disconnect(SimpleEvents.M3DropToPocket, DropToPocket);
        EventManager.Disconnect(SimpleEvents.M3PocketItemDragStart, PocketItemFragStart);
        EventManager.Disconnect(SimpleEvents.M3PocketItemDragStop, PocketItemDragStop);

        EventManager.Disconnect(SimpleEvents.M3BuyEnergyPressed, RequestBuyEnergy);
        EventManager.Disconnect(SimpleEvents.M3BuyEnergyConfirmed, OnBuyEnergyRequest);

        m_instance = null;
    }

    // Choose object
    private static MatchThemUpCommon.MatchPrefabs? ChooseRandomObject(GameObject probabilitiesRoot, float topProbabilityRange)
    {
        MatchThemUpCommon.MatchPrefabs? newPrefabId = null;

        float nextitemRandomVal = nextRandomVal(topProbabilityRange);
        float nextSubitemRandomVal = -1;

        for (int i = 0; i < probabilitiesRoot.transform.childCount; ++i)
        {
            GameObject nextObjectParams = probabilitiesRoot.transform.GetChild(i).gameObject;
            MatchProbabilityParams nextItemProbability = nextObjectParams.GetComponent<MatchProbabilityParams>();

            if (nextItemProbability != null && nextItemProbability.IsInNextTurnRange(nextitemRandomVal))
            {
                if (nextObjectParams.transform.childCount > 0)
                {
                    // If subnodes exists
                    nextSubitemRandomVal = MatchThemUp.nextRandomVal(nextItemProbability.childNextTurnProbabilityRange);

                    // Find next item
                    for (int j = 0; j < nextObjectParams.transform.childCount; ++j)
                    {
                        GameObject child = nextObjectParams.transform.GetChild(j).gameObject;
                        MatchProbabilityParams childItemProbability = child.GetComponent<MatchProbabilityParams>();
                        if (childItemProbability != null && childItemProbability.IsInNextTurnRange(nextSubitemRandomVal))
                        {
                            newPrefabId = childItemProbability.PrefabId;
                            break;
                        }
                    }
                }
                else
                {
                    // Else new object is next object
                    newPrefabId = nextItemProbability.PrefabId;
                }
                break;
            }
            if (newPrefabId != null)
            {
                break;
            }
        }

        if (newPrefabId == null)
        {
            throw new System.ArgumentException("Invalid probability arguments!");
        }

        return newPrefabId;
    }

    // Update next item object and update next item view
    private void ChooseNextItem()
    {
        if(m_matchSequenceParams)
        {
            nextItemObject = m_matchSequenceParams.GetNextObject();
        }
        else
        {
            // Choose next prefab
            nextItemObject = ChooseRandomObject(itemsRoot, childNextTurnProbabilityRange);
        }

        if (!isLevelComplete)
        {
            if ((m_tutorialM3 == null) || m_tutorialM3.IsOnLastStep)
            {
                TutorialM3Element.TutorialM3ElementData data = m_tutorialM3ElementsData.FirstOrDefault(d => d.PrefabId == nextItemObject);
                if (data != null && !data.TutorialM3Element.IsPassed)
                {
                    data.TutorialM3Element.IsPassed = true;
                    PauseGameplay();
                    GameObject tutorialElementObject = Instantiate(data.Prefab);
                    TutorialM3Element tutorialElement = tutorialElementObject.GetComponentInChildren<TutorialM3Element>();
                    tutorialElement.m_onDestroy = () =>
                    {
                        UnpauseGameplay();
                    };
                }
            }
        }

        // Update item icon
        UpdateNextItemIcon();
    }

    /// <summary>
    /// Replaces the next-item icon. DestroyImmediate removes the old child at once, so childCount
    /// and IsNextItem see only the new icon. Assigning CurrentNextItemIcon records the start scale
    /// that the press and drag animations scale from. The icon prefab must carry an InputHandler
    /// and a Renderer.
    /// </summary>
    private void UpdateNextItemIcon()
    {
        if (nextItemIcon.transform.childCount > 0)
        {
            DestroyImmediate(nextItemIcon.transform.GetChild(0).gameObject);
        }
        CurrentNextItemIcon = InstantiateIcon(
            nextItemObject.Value, nextItemIcon.transform.position, nextItemIcon.transform.rotation);
        CurrentNextItemIcon.transform.parent = nextItemIcon.transform;
        CurrentNextItemIcon.layer = LayerMask.NameToLayer("HUD");
        CurrentNextItemIcon.ChangeSortingLayer("M3TopItem");

        CurrentNextItemIcon.AddComponent<FloatingButton>();

        FloatingButton floatingButton = CurrentNextItemIcon.GetComponent<FloatingButton>();
        floatingButton.pressEvent = SimpleEvents.M3NextItemPress;
        floatingButton.releaseEvent = SimpleEvents.M3NextItemRelease;
        floatingButton.dragStartEvent = SimpleEvents.M3NextItemDragStart;
        floatingButton.dragStopEvent = SimpleEvents.M3NextItemDragStop;
        Renderer renderer = CurrentNextItemIcon.GetComponent<Renderer>();
        // The drag offset is a fraction of the icon's height. An icon 1.2 units tall with a factor
        // of 0.33 is held about 0.4 units above the touch point.
        floatingButton.DraggingObjectOffset = new Vector3(0, renderer.bounds.size.y * m_draggingItemYOffset, 0);

        // The InputHandler gets four handlers that send the same press, release, drag-start and
        // drag-stop events as the FloatingButton.
        InputHandler inputHandler = CurrentNextItemIcon.GetComponent<InputHandler>();
        InputHandler.EventHandler handler1 = new InputHandler.EventHandler();
        handler1.m_event = InputHandler.InputEvent.DragStart;
        handler1.m_call = new MethodCall();
        handler1.m_sendEvent = true;
        handler1.m_simpleEvent = SimpleEvents.M3NextItemDragStart;

        InputHandler.EventHandler handler2 = new InputHandler.EventHandler();
        handler2.m_event = InputHandler.InputEvent.DragStop;
        handler2.m_call = new MethodCall();
        handler2.m_sendEvent = true;
        handler2.m_simpleEvent = SimpleEvents.M3NextItemDragStop;

        InputHandler.EventHandler handler3 = new InputHandler.EventHandler();
        handler3.m_event = InputHandler.InputEvent.Press;
        handler3.m_call = new MethodCall();
        handler3.m_sendEvent = true;
        handler3.m_simpleEvent = SimpleEvents.M3NextItemPress;

        InputHandler.EventHandler handler4 = new InputHandler.EventHandler();
        handler4.m_event = InputHandler.InputEvent.Release;
        handler4.m_call = new MethodCall();
        handler4.m_sendEvent = true;
        handler4.m_simpleEvent = SimpleEvents.M3NextItemRelease;

        inputHandler.m_handlers.Add(handler1);
        inputHandler.m_handlers.Add(handler2);
        inputHandler.m_handlers.Add(handler3);
        inputHandler.m_handlers.Add(handler4);
    }

    /// <summary>
    /// Shows a half-transparent, pulsing ghost of an item on a random empty ground tile, and moves
    /// it when its cell becomes occupied. Child 0 is the BackGlow object and child 1 the previous
    /// preview, which is removed before a new one is added.
    /// </summary>
    private void UpdateMapPreviewNextItem(MatchThemUpCommon.MatchPrefabs prefabId)
    {
        if (nextItemPreviewOnMap == null)
        {
            // create root object
            nextItemPreviewOnMap = new GameObject("NextItemPreviewOnMap");
            nextItemPreviewOnMap.transform.SetParent(mapItemsTempRoot.transform);
            Tile selectortile = nextItemPreviewOnMap.AddComponent<Tile>();
            Tile parentTile = ChoseNextItemPreviewTile();
            selectortile.Init(parentTile.Column, parentTile.Row, null);
            Vector3 position = parentTile.transform.position;
            // Moving z by 2 toward the camera draws the preview in front of the ground and item
            // tiles at that cell.
            position.z -= 2.0f;
            nextItemPreviewOnMap.transform.position = position;

            GameObject backGlow = new GameObject("BackGlow");
            backGlow.transform.SetParent(nextItemPreviewOnMap.transform);
            backGlow.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            backGlow.transform.localPosition = Vector3.zero;
        }
        else
        {
            // check if current tile is occupied and move if new position is equal to current
            Tile tile = nextItemPreviewOnMap.GetComponent<Tile>();
            if (mapItems.TileAt(tile.Column, tile.Row) != null)
            {
                Tile parentTile = ChoseNextItemPreviewTile();
                tile.Init(parentTile.Column, parentTile.Row, null);
                Vector3 position = parentTile.transform.position;
                position.z -= 2.0f;
                nextItemPreviewOnMap.transform.position = position;
            }

            // delete child object
            if (nextItemPreviewOnMap.transform.GetChildCount() > 1)
            {
                Destroy(nextItemPreviewOnMap.transform.GetChild(1).gameObject);
            }
        }

        // create preview item
        GameObject previewItem = InstantiateIcon(prefabId, Vector3.zero, Quaternion.EulerRotation(0, 0, 0));
        previewItem.transform.SetParent(nextItemPreviewOnMap.transform);
        previewItem.transform.localPosition = new Vector3(0f, 0f, -1.0f);
        previewItem.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        Destroy(previewItem.GetComponent<Collider2D>());
        // The preview starts at half alpha and 0.7 scale, then ping-pongs to full alpha and 0.8
        // scale every 0.66 seconds.
        Color spriteColor = new Color(1f, 1f, 1f, 0.5f);
        previewItem.GetComponent<SpriteRenderer>().color = spriteColor;
        LeanTween.alpha(previewItem, 1, 0.66f).setLoopPingPong();
        LeanTween.scale(previewItem,new Vector3(0.8f,0.8f,0.8f), 0.66f).setLoopPingPong();
    }

    /// <summary>
    /// Collects the ground cells that have no item and picks one uniformly at random. It returns
    /// null when the board is full.
    /// </summary>
    private Tile ChoseNextItemPreviewTile()
    {
        List<Tile> emptyTiles = new List<Tile>();

        for (int i = 0; i < mapGround.transform.GetChildCount(); i++)
        {
            Tile t = mapGround.transform.GetChild(i).GetComponent<Tile>();
            if (mapItems.TileAt(t.Column, t.Row) == null)
            {
                emptyTiles.Add(t);
            }
        }

        if (emptyTiles.Count == 0)
        {
            return null;
        }

        int tileIndex = UnityEngine.Random.Range(0, emptyTiles.Count);
        return emptyTiles[tileIndex];
    }

    // Check whether level is complete
    private bool CheckIsLevelComplete()
    {
        if (matchTimer != null && matchTimer.IsTimeElapsed())
        {
            return true;
        }
        return IsMapFull();
    }

    /// <summary>
    /// The board counts as full only when items fill at least as many cells as there is ground, no
    /// item can be picked up, and no item still carries a TileDestroyedState from a merge in
    /// progress. A collectable item still gives the player a move.
    /// </summary>
    private bool IsMapFull()
    {
        // Check if there is no empty tiles on map
        if (mapItems.transform.childCount >= mapGround.transform.childCount)
        {
            foreach (Transform transform in mapItems.transform)
            {
                GameObject gameobjectInItemsMap = transform.gameObject;

                if (CanPickUpTopItem(gameobjectInItemsMap))
                {
                    return false;
                }

                TileDestroyedState destroyedTileState = gameobjectInItemsMap.GetComponent<TileDestroyedState>();
                if (destroyedTileState != null)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ends the level in one of three ways. A surrender costs a life, unfinished tasks fail the
    /// level, and otherwise the level is won. isLevelComplete is set first so Update stops polling,
    /// and the timer and music stop for every outcome.
    /// </summary>
    private void CompleteLevel()
    {
        isLevelComplete = true;
        if (matchTimer != null)
        {
            matchTimer.PauseTimer();
        }

        GameObject audioController = GameObject.FindGameObjectWithTag("Music");
        if (audioController)
        {
            AudioSource audioSource = audioController.GetComponent<AudioSource>();
            audioSource.Stop();
        }

	    if (m_isSurrended)
	    {
			Debug.Log("LevelFailed Surrended");
			SendAnalyticsLevelEnd("surrender", GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusFail);

		    m_isSurrended = false;
		    GamePlayer.Instance.SpendLife(true);

			DialogLostLife lostLifeDialog = DialogManager.Instance.GetDialog<DialogLostLife>();
		    lostLifeDialog.UpdateData("ID_YOU_LOST");
		    lostLifeDialog.Open(() =>
		    {
			    if (GameManager.IsInstantiated)
			    {
				    GameManager.Instance.HandleCurrentLocationEnd(false);
			    }
		    });

			PlaySfx(m_defeatClip);
	    }
        else if (HasTasks() && !wasTasksAccomplished)
        {
            Debug.Log("LevelFailed");
	        SendAnalyticsLevelEnd("death", GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusFail);
			// Premium players lose a life at once. Others get a dialog that leads either to
			// HandleLevelFailed or to RestartLevel.
			if (GameManager.IsPremium)
			{
				HandleLevelFailed();
			}
			else
			{
				DialogUseCheat dlg = DialogManager.Instance.GetDialog<DialogUseCheat>();
				dlg.UpdateData(HandleLevelFailed, RestartLevel);
				dlg.Open();
			}
        }
        else
        {
            Dictionary<InventoryItemBase, int> collectedItems = new Dictionary<InventoryItemBase, int>();

            // Rewards are collected amounts scaled by a coefficient and rounded by
            // Mathf.RoundToInt, which rounds halves to even. 7 food with a coefficient of 1.5
            // gives 10.5 and rounds to 10.
            int collectedSpam = Mathf.RoundToInt(ResourceCount(MatchItemParams.MatchBranches.Food) * GameData.Instance.m_m3FoodCoeff);
            int collectedAmmo = Mathf.RoundToInt(ResourceCount(MatchItemParams.MatchBranches.Ammunition) * GameData.Instance.m_m3AmmoCoeff);
            int collectedCoins = Mathf.RoundToInt(ResourceCount(MatchItemParams.MatchBranches.Money) * GameData.Instance.m_m3CoinsCoeff);

            // Each reward is added to the inventory even when it is zero. Only inventory items
            // that can then be looked up are recorded for analytics.
            Inventory.Instance.AddItem(InventoryItemId.Spam, collectedSpam);
            InventoryItemBase spamInvItem = Inventory.Instance.GetItem(InventoryItemId.Spam);
            if (spamInvItem != null)
                collectedItems.Add(spamInvItem, collectedSpam);

            Inventory.Instance.AddItem(InventoryItemId.Ammo, collectedAmmo);
            InventoryItemBase ammoInvItem = Inventory.Instance.GetItem(InventoryItemId.Ammo);
            if (ammoInvItem != null)
                collectedItems.Add(ammoInvItem, collectedAmmo);

            Inventory.Instance.AddItem(InventoryItemId.Coins, collectedCoins);
            InventoryItemBase coinsInvItem = Inventory.Instance.GetItem(InventoryItemId.Coins);
            if (coinsInvItem != null)
                collectedItems.Add(coinsInvItem, collectedCoins);

            DialogM3LevelComplete dlg = DialogManager.Instance.GetDialog<DialogM3LevelComplete>();
	        var collectedItemsList = new List<UIItemListUtils.ItemData>();
            // Result rows show the sprite of the branch's top item and appear only for positive
            // counts.
            if(collectedSpam > 0)
	            collectedItemsList.Add(new UIItemListUtils.ItemData() { count = collectedSpam, icon = topItemPrefabs[(int) MatchItemParams.MatchBranches.Food].Icon.GetComponent<SpriteRenderer>().sprite });
			if (collectedAmmo > 0)
				collectedItemsList.Add(new UIItemListUtils.ItemData() { count = collectedAmmo, icon = topItemPrefabs[(int)MatchItemParams.MatchBranches.Ammunition].Icon.GetComponent<SpriteRenderer>().sprite });
			if (collectedCoins > 0)
				collectedItemsList.Add(new UIItemListUtils.ItemData() { count = collectedCoins, icon = topItemPrefabs[(int)MatchItemParams.MatchBranches.Money].Icon.GetComponent<SpriteRenderer>().sprite });

	        dlg.UpdateCollectedItemsList(collectedItemsList);

            // find items
            if (GameManager.IsInstantiated && GameManager.Instance.M3LevelParams != null)
            {
                // The same list object is cleared and refilled with the loot found in the level.
                collectedItemsList.Clear();

                LootList[] lootLists = GameManager.Instance.M3LevelParams.lootLists;
                if (lootLists != null && lootLists.Length > 0)
                {
                    // One loot list is picked at random from the level's lists, and all of its
                    // generated items are granted.
                    LootList lootList = lootLists[UnityEngine.Random.Range(0, lootLists.Length)];
                    List<LootItem> lootItems = lootList.GenerateItems();
                    for (int i = 0; i < lootItems.Count; i++)
                    {
                        int count = (int)lootItems[i].GetCount();
                        Inventory.Instance.AddItem(lootItems[i].m_item, count);
                        // Counts are merged by inventory item object, so loot of a kind already
                        // collected as a resource adds to that entry.
                        if (collectedItems.ContainsKey(lootItems[i].m_item))
                        {
                            collectedItems[lootItems[i].m_item] += count;
                        }
                        else
                        {
                            collectedItems.Add(lootItems[i].m_item, count);
                        }

                        // Dialog rows are matched by item Id through customData, so two loot
                        // entries for one item show as a single row with their counts added.
                        var finedItemData = collectedItemsList.FirstOrDefault(d =>
                        {
                            InventoryItemBase item = d.customData as InventoryItemBase;
                            return item != null && item.Id == lootItems[i].m_item.Id;
                        });

                        if (finedItemData == null)
                        {
                            collectedItemsList.Add(new UIItemListUtils.ItemData()
                            {
                                count = count,
                                icon = lootItems[i].m_item.Icon,
                                customData = lootItems[i].m_item
                            });
                        }
                        else
                        {
                            finedItemData.count += count;
                        }
                    }
                }
                dlg.UpdateFoundItemsList(collectedItemsList);
            }

			SendAnalyticsLevelEnd("win", GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, collectedItems);
	        SendAnalyticsResourcesLocationWin(collectedItems);

            // Location progress rises on every win. The session win counter ignores tutorial
            // locations.
            GameProgress.Instance.IncLocationProgress(GameManager.Instance.CurrentLocation.Index);
            if (!GameManager.Instance.CurrentLocation.IsTutorialLocation)
			    GameProgress.Instance.WinsInSessionNoTutorials++;

            dlg.Open(delegate()
            {
                GameManager.Instance.HandleCurrentLocationEnd(true);
            });
            
            PlaySfx(m_victoryClip);

            CoinsCollectedAchievementTrack(collectedCoins);
            AmmoCollectedAchievementTrack(collectedAmmo);

            Debug.Log("LevelComplete");
            // In a level with a tutorial object, a win advances the map tutorial step stored in
            // PlayerPrefs under a key built from TutorialMap's type name.
            if (tutor_flag)
            {
                Debug.Log("NextStep");
                string key = typeof(TutorialMap).Name + ".TutorialStepIndex";
                int tutorialStepIndex = PlayerPrefs.GetInt(key, 0);
                tutorialStepIndex += 1;
                PlayerPrefs.SetInt(key, tutorialStepIndex);
            }
        }
    }

    /// <summary>
    /// Spends a life, shows the lost-life dialog and ends the location as failed when it closes.
    /// </summary>
    private void HandleLevelFailed()
    {
	    GamePlayer.Instance.SpendLife(true);

	    DialogLostLife lostLifeDialog = DialogManager.Instance.GetDialog<DialogLostLife>();
	    lostLifeDialog.UpdateData("ID_YOU_LOST");
	    lostLifeDialog.Open(() =>
	    {
		    if (GameManager.IsInstantiated)
		    {
			    GameManager.Instance.HandleCurrentLocationEnd(false);
		    }
	    });

	    PlaySfx(m_defeatClip);
    }

    /// <summary>
    /// Each frame while the level runs, Update checks task progress and completion, then handles a
    /// released click according to inputState. Input is read only after a mouse-up with a hit
    /// object.
    /// </summary>
    private void Update()
    {

        if (!isLevelComplete)
        {
            if (m_tutorialM3BonusClock && matchTimer.TimeToEnd <= 5.0f && !IsTaskAccomplished())
            {
                m_tutorialM3BonusClock.SetActive(true);
            }

            // The accomplished flag is set once. The message appears only in timed levels, because
            // an untimed level completes in this same frame through the check below.
            if (HasTasks() && !wasTasksAccomplished && IsTaskAccomplished())
            {
                wasTasksAccomplished = true;
                if ((matchTimer != null) && matchTimer.HasTimeout)
                {
                    ShowTasksAccomplishedMessage();
                }
            }

            // Check completed enevts
            if (CheckIsLevelComplete() ||
                (wasTasksAccomplished && ((matchTimer == null) || !matchTimer.HasTimeout)) ||
                m_isCheatWin)
            {
                m_isCheatWin = false;
                CompleteLevel();
            }

            switch (inputState)
            {
                case InputState.InputActiveItem:
                    // Put new item onto the map
                    if (Input.GetMouseButtonUp(0) && InputManager.Instance.HitObject != null)
                    {
                        GameObject hitGameObject = InputManager.Instance.HitObject;
                        if (hitGameObject.CompareTag("Ground"))
                        {
                            Tile clickedTile = hitGameObject.GetComponent<Tile>();

                            // The pocket state is read before PutNewItem, which empties the
                            // pocket. A placement from the pocket leaves the drawn next item in
                            // place.
                            bool isFromPocket = pocketIsActive;
                            if (PutNewItem(clickedTile))
                            {
                                if (!isFromPocket)
                                {
                                    ChooseNextItem();
                                }
                                UpdateEnemies();
                            }
                        }
                        else if (hitGameObject.CompareTag("M3Item"))
                        {
                            if (CanPickUpTopItem(hitGameObject))
                            {
                                EventManager.SendSimpleEvent(SimpleEvents.Tutorial2);

                                MatchItemParams item = hitGameObject.GetComponent<MatchItemParams>();
                                PlaySfx(item.TakeClipRandom);

                                Tile clickedTile = hitGameObject.GetComponent<Tile>();

                                PickupTopItem(clickedTile);
                            }
                        }
                    }
                    break;
                // Telekinesis is waiting for its second tile. The delegate validates the tapped
                // cell, and input returns to item placement only when the swap succeeds, so an
                // invalid tap keeps the bonus waiting.
                case InputState.InputActiveBonus:
                    if (bonusModifierDelegate != null)
                    {
                        if (Input.GetMouseButtonUp(0) && InputManager.Instance.HitObject != null)
                        {
                            GameObject hitGameObject = InputManager.Instance.HitObject;

                            Tile clickedTile = null;
                            if (hitGameObject)
                            {
                                clickedTile = hitGameObject.GetComponent<Tile>();
                            }

                            if (clickedTile == null)
                            {
                                break;
                            }

                            if (bonusModifierDelegate(clickedTile.Column, clickedTile.Row))
                            {
                                inputState = InputState.InputActiveItem;
                                bonusModifierDelegate = null;
                            }
                        }
                    }
                    else
                    {
                        inputState = InputState.InputActiveItem;
                    }
                    break;
                // A bonus chosen on the panel applies to the tapped cell. The state test after
                // TryApplyBonus keeps InputActiveBonus, which Telekinesis sets when it starts.
                case InputState.InputStateSelectedBonus:
                    if (Input.GetMouseButtonUp(0) && InputManager.Instance.HitObject != null)
                    {
                        Tile selectedTile = InputManager.Instance.HitObject.GetComponent<Tile>();
                        if (!selectedTile)
                        {
                            return;
                        }

                        if (TryApplyBonus(selectedBonus, selectedTile.Column, selectedTile.Row) &&
                            inputState == InputState.InputStateSelectedBonus)
                        {
                            inputState = InputState.InputActiveItem;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
	}

    private void UpdateEnemies()
    {

    }

    /// <summary>
    /// Click placement. An occupied cell only tries to collect its item and returns false, so the
    /// caller draws no new next item. Otherwise the undo command captures the state before any
    /// change, the pocket or next item is placed and checked for merges, the after-state is
    /// recorded, and random items spawn last.
    /// </summary>
    private bool PutNewItem(Tile targetTile)
    {
        Tile tileInItemsMap = mapItems.TileAt(targetTile.Column, targetTile.Row);

        if (tileInItemsMap)
        {
            if (CanPickUpTopItem(tileInItemsMap.gameObject))
            {
                PickupTopItem(tileInItemsMap);
            }
            return false;
        }

        undoRedoStack.CreateNextSaveState();
        UndoRedoCommand cmd = CreateCommandStatMapItemsNewNPocket();
        MatchThemUpCommon.MatchPrefabs prefabId;
        if (pocketIsActive)
        {
            prefabId = pocketItemObject.Value;
            EmptyPocket();
        }
        else
        {
            prefabId = nextItemObject.Value;
        }

        GameObject newObject = InstantiateItem(prefabId, false);
        mapItems.AddTile(newObject.GetComponent<Tile>(), targetTile.Column, targetTile.Row);
        var itemParams = newObject.GetComponent<MatchItemParams>();

        // The placed item starts at the dragging icon size and settles to the icon's start scale,
        // playing its place sound when the tween ends.
        newObject.transform.localScale = m_currentNextItemIconStartScale * m_draggingItemAnimMinScale;
        LeanTween.scale(newObject, m_currentNextItemIconStartScale, m_itemAppearTime)
            .setEase(LeanTweenType.easeInBack)
            .setOnComplete(() =>
            {
                PlaySfx(itemParams.PlaceClipRandom);
            });

        // Placements that produce no merge raise the fail counter, which drives the sad avatar. A
        // merge resets the counter.
        if (!CheckItemConversion(newObject.GetComponent<Tile>()))
        {
            IncreaseFailCounter();
        }
        else
        {
            ResetFailCouner();
        }

        UpdateCommandStatMapItemsNewNPocket(cmd);
        undoRedoStack.AddCommand(cmd);
        InsertRandomItems();

        EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);
        EventManager.SendSimpleEvent(SimpleEvents.Tutorial3);

        return true;
    }


    /// <summary>
    /// Drag-and-drop placement. The source is identified by comparing the dragged object with the
    /// pocket and next icons, and any other object returns false. The new item starts at the
    /// dragged icon's scale. This variant does not update the fail counter or send tutorial events.
    /// </summary>
    private bool PutNewItem(Tile targetTile, GameObject src)
    {
        Vector3 scale = src.transform.localScale;

        Tile tileInItemsMap = mapItems.TileAt(targetTile.Column, targetTile.Row);

        if (tileInItemsMap)
        {
            if (CanPickUpTopItem(tileInItemsMap.gameObject))
            {
                PickupTopItem(tileInItemsMap);
            }
            return false;
        }

        undoRedoStack.CreateNextSaveState();
        UndoRedoCommand cmd = CreateCommandStatMapItemsNewNPocket();
        MatchThemUpCommon.MatchPrefabs prefabId;
        if (IsPocketItem(src))
        {
            prefabId = pocketItemObject.Value;
            EmptyPocket();
        }
        else if (IsNextItem(src))
        {
            prefabId = nextItemObject.Value;
        }
        else
        {
            return false;
        }

        GameObject newObject = InstantiateItem(prefabId, false);
        mapItems.AddTile(newObject.GetComponent<Tile>(), targetTile.Column, targetTile.Row);

        var itemParams = newObject.GetComponent<MatchItemParams>();
        newObject.transform.localScale = scale;
        LeanTween.scale(newObject, m_currentNextItemIconStartScale, m_itemAppearTime)
            .setEase(LeanTweenType.easeInBack)
            .setOnComplete(() =>
            {
                PlaySfx(itemParams.PlaceClipRandom);
            });

        CheckItemConversion(newObject.GetComponent<Tile>());

        UpdateCommandStatMapItemsNewNPocket(cmd);
        undoRedoStack.AddCommand(cmd);
        InsertRandomItems();

        return true;
    }

    // Update list of template items, walking through universal items
    private void UpadteTemplateItemsList(
        Tile root, List<MatchItemParams.MatchItemID> templateItemList, List<Tile> processedItems)
    {
        if (root == null)
        {
            return;
        }

        // Lists created here when the caller passes null stay local, so callers that need the
        // result pass their own lists.
        if(processedItems == null)
        {
            processedItems = new List<Tile>();
        }

        if (!processedItems.Contains(root))
        {
            processedItems.Add(root);
        }
        else
        {
            return;
        }

        if(templateItemList == null)
        {
            templateItemList = new List<MatchItemParams.MatchItemID>();
        }

        MatchItemParams item = root.GetComponent<MatchItemParams>();

        switch (item.ItemType)
        {
            case MatchItemParams.ItemTypes.Default:
            case MatchItemParams.ItemTypes.Basic:
                if (!templateItemList.Contains(item.itemId))
                {
                    templateItemList.Add(item.itemId);
                }
                break;
            case MatchItemParams.ItemTypes.Universal:
                Tile[] neighbours = mapItems.getNeighbours(root);
                foreach (Tile neighbour in neighbours)
                {
                    UpadteTemplateItemsList(neighbour, templateItemList, processedItems);
                }
                break;
            default:
                // processing finished, no need to add child items
                break;
        }
    }

    /// <summary>
    /// Sort order for candidate groups. Templates whose branch value lies above Universal come
    /// before the rest; among those, the higher level comes first, then the larger group. A level 2
    /// group of 3 beats a level 1 group of 5. Among the remaining templates the larger group comes
    /// first.
    /// </summary>
    private static int CompareConvertableItemsReversed(ItemConversationInfo x, ItemConversationInfo y)
    {
        if (x.templateItemId.Branch > MatchItemParams.MatchBranches.Universal && y.templateItemId.Branch > MatchItemParams.MatchBranches.Universal)
        {
            if (x.templateItemId.Level == y.templateItemId.Level)
            {
                return y.items.Count - x.items.Count;
            }
            else
            {
                return y.templateItemId.Level - x.templateItemId.Level;
            }
        }
        else if (x.templateItemId.Branch > MatchItemParams.MatchBranches.Universal && y.templateItemId.Branch <= MatchItemParams.MatchBranches.Universal)
        {
            return -1;
        }
        else if (x.templateItemId.Branch <= MatchItemParams.MatchBranches.Universal && y.templateItemId.Branch > MatchItemParams.MatchBranches.Universal)
        {
            return 1;
        }
        else
        {
            return y.items.Count - x.items.Count;
        }
    }

    // Choose highest level list
    private List<Tile> ChooseConversionItemsList(Tile root, out MatchItemParams.MatchItemID templateItemName)
    {
        List<ItemConversationInfo> convertableItems = new List<ItemConversationInfo> ();
        List<MatchItemParams.MatchItemID> templateItemsList = new List<MatchItemParams.MatchItemID>();
        List<Tile> processedTemplateItems = new List<Tile>();
        UpadteTemplateItemsList(root, templateItemsList, processedTemplateItems);
        // Count is read on every pass because FindConversionItems can add templates reached
        // through universal neighbours. Those templates get their own groups in this same loop.
        for (int i = 0; i < templateItemsList.Count; ++i)
        {
            MatchItemParams.MatchItemID itemId = templateItemsList[i];

            List<Tile> items = new List<Tile>();
            MatchItemParams.MatchBranches branchName = itemId.Branch;
            int level = itemId.Level;

            FindConversionItems(branchName, level, root, items, templateItemsList, processedTemplateItems);

            ItemConversationInfo convertableItemsInfo;
            convertableItemsInfo.items = items;
            convertableItemsInfo.templateItemId = itemId;
            convertableItems.Add(convertableItemsInfo);
        }

        if(convertableItems.Count == 0)
        {
            templateItemName = new MatchItemParams.MatchItemID(MatchItemParams.MatchBranches.Base, 0);
            return null;
        }

        convertableItems.Sort(CompareConvertableItemsReversed);

        foreach (var i in convertableItems)
        {
            if (i.items.Count >= 3)
            {
                templateItemName = i.templateItemId;
                return i.items;
            }
        }
        templateItemName = new MatchItemParams.MatchItemID(MatchItemParams.MatchBranches.Base, 0);
        return null;
    }

    /// <summary>
    /// Depth-first flood from root. A tile joins when it matches the branch and level or is
    /// Universal, and each joined neighbour is searched in turn. The Contains checks stop revisits,
    /// so recursion ends on any board.
    /// </summary>
    private void FindConversionItems(MatchItemParams.MatchBranches branch, int level, Tile root, List<Tile> items,
                                     List<MatchItemParams.MatchItemID> templateItemsList, List<Tile> processedTemplateItems)
    {
        // Check selected item
        if (!items.Contains(root))
        {
            bool needAdd = false;
            MatchItemParams item = root.GetComponent<MatchItemParams>();
			switch (item.ItemType)
			{
			case MatchItemParams.ItemTypes.Default:
			case MatchItemParams.ItemTypes.Basic:
				if (item.Branch == branch && item.ItemLevel == level)
				{
					needAdd = true;
				}
				break;
			case MatchItemParams.ItemTypes.Universal:
				needAdd = true;
				break;
            }

            if (!needAdd)
            {
                return;
            }

            items.Add(root);
        }

        // Check other items
        Tile[] neighbours = mapItems.getNeighbours(root);


        foreach (Tile neighbour in neighbours)
        {
            if (neighbour != null)
            {
                // Tiles still animating out of an earlier merge carry TileDestroyedState and are
                // skipped, so one item cannot count toward two merges.
                TileDestroyedState destroyedTileState = neighbour.gameObject.GetComponent<TileDestroyedState>();
                if (destroyedTileState != null)
                {
                    continue;
                }
                    

                MatchItemParams item = neighbour.GetComponent<MatchItemParams>();
                bool needAdd = false;
                switch (item.ItemType)
                {
                    case MatchItemParams.ItemTypes.Default:
                    case MatchItemParams.ItemTypes.Basic:
                        if (item.Branch == branch && item.ItemLevel == level && !items.Contains(neighbour))
                        {
                            needAdd = true;
                        }
                        break;
                    case MatchItemParams.ItemTypes.Universal:
                        if (!items.Contains(neighbour))
                        {
                            needAdd = true;
                        }
                        // A universal neighbour also adds the templates it touches, so the caller
                        // tries those branches as well.
                        UpadteTemplateItemsList(neighbour, templateItemsList, processedTemplateItems);
                        break;
                    default:
                        break;
                }

                if (needAdd)
                {
                    items.Add(neighbour);
                    FindConversionItems(branch, level, neighbour, items, templateItemsList, processedTemplateItems);
                }
            }
        }
    }
    
    // Choose next basic object
    // Only for single tree
    private GameObject ChooseNextDefaultItem()
    {
        float nextItemRandomVal = nextRandomVal(childConersionProbabilityRange);

        GameObject nextItem = null;

        foreach (var i in defaultProbParams)
        {
            if (i.IsInConversionRange(nextItemRandomVal))
            {
                if (i.gameObject.transform.childCount > 1)
                {
                    nextItem = i.gameObject.transform.FindChild(i.gameObject.name + "_0").gameObject;
                }
                else
                {
                    nextItem = i.gameObject;
                }
                break;
            }
        }
        return nextItem;
    }

    /// <summary>
    /// Finds the item node for a branch and level in the default tree. It throws when the branch
    /// has no node and returns null when the level does not exist, such as one past the top level.
    /// </summary>
    private GameObject FindNextDefaultItem(MatchItemParams.MatchBranches branchName, int level)
    {
        Transform branchTransform = FindChild(itemsRoot.transform, branchName);
        if (!branchTransform)
        {
            throw new Exception("Incorrect match item branch!");
        }

        Transform levelTransform = FindChild(branchTransform, branchName, level);
        if (levelTransform)
        {
            return levelTransform.gameObject;
        }
        return null;
    }

    private void DeleteItems(List<Tile> items)
    {
        items.ForEach(delegate(Tile x) { DestroyImmediate(x.gameObject); });
    }

    private void SetSpriteAlpha(GameObject go, float alpha)
    {
        if (go != null)
        {
            SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
            Color color = spriteRenderer.color;
            color.a = alpha;
            spriteRenderer.color = color;
        }
    }

    /// <summary>
    /// The new item is added with the given alpha and checked for merges at once. A result can then
    /// chain: three Food 1 tiles make a Food 2, which may join two other Food 2 tiles.
    /// </summary>
    private void AddNewTile(int row, int col, GameObject newItem, float alpha)
    {
        SetSpriteAlpha(newItem, alpha);
		mapItems.AddTile(newItem.GetComponent<Tile>(), col, row);
        CheckItemConversion(newItem.GetComponent<Tile>());
    }

    // Check whether there is items to convert to new type
    private bool CheckItemConversion(Tile tile)
    {
        MatchItemParams.MatchItemID templateItemId = null;

        List<Tile> items = ChooseConversionItemsList(tile, out templateItemId);
        GameObject newItem = null;

        if (items != null && items.Count >= 3)
        {
            MatchItemParams.MatchBranches maxLevelBranch = templateItemId.Branch;
            int maxLevel = templateItemId.Level + 1;
            var tileItemType = tile.GetComponent<MatchItemParams>().ItemType;
            float visibilityTime = 0.1f;

            if (tileItemType == MatchItemParams.ItemTypes.Basic ||
                (tileItemType == MatchItemParams.ItemTypes.Universal &&
                  templateItemId.Equals(baseItemId)))
            {
                GameObject defaultItem = ChooseNextDefaultItem();
                if (defaultItem == null)
                {
                    throw new System.Exception("Wrong conversion probabilities!");
                }

                AddHighscoresAndEnergy(items);
                // Groups of at least altSpruteItemsCount tiles (4 by default) give the new item
                // its alternative sprite.
                newItem = InstantiateItem(defaultItem.GetComponent<MatchProbabilityParams>().PrefabId, items.Count >= altSpruteItemsCount);

                Vector3 origPos = tile.transform.localPosition;
                bool isFirstItemRemoved = false;
                
                foreach (Tile delItem in items)
                {
                    // Marking the merged tiles and moving them under the temporary root takes them
                    // out of the items map before the new item takes their cell. Flood fills skip
                    // them while they animate.
                    delItem.gameObject.AddComponent<TileDestroyedState>();
                    delItem.gameObject.transform.SetParent(mapItemsTempRoot.transform);
                }

                // The new item is added invisible. Its own merge check runs now, so chain merges
                // happen before the old tiles have finished moving.
                AddNewTile(tile.Row, tile.Column, newItem, 0);

                foreach (Tile delItem in items)
                {
                    if (delItem != tile)
                    {
                        // The other tiles slide to the merge cell after the appear delay. Only the
                        // first tween's completion deletes the whole group and makes the new item
                        // visible.
                        LTDescr moveItemLTDescr = LeanTween.moveLocal(delItem.gameObject, origPos, 0.2f).setEase(m_tweenType);
                        moveItemLTDescr.setDelay(m_itemAppearTime);
                        if (!isFirstItemRemoved)
                        {
                            moveItemLTDescr.setOnComplete(() =>
                            {
                                DeleteItems(items);
                                SetSpriteAlpha(newItem, 1);
                            });
                            isFirstItemRemoved = true;
                        }
                    }
                }

                if (tile)
                {
                    // The tile that triggered the merge fades out in place instead of sliding.
                    LeanTween.alpha(tile.gameObject, 0, visibilityTime).setDelay(m_itemAppearTime);
                }
            }
            else
            {
                // maxLevel is already the template level plus one, so a group of Ammo level 2
                // looks up Ammo level 3.
                GameObject nextBranchItem = FindNextDefaultItem(maxLevelBranch, maxLevel);
                if (nextBranchItem)
                {
                    AddHighscoresAndEnergy(items);
                    newItem = InstantiateItem(nextBranchItem.GetComponent<MatchProbabilityParams>().PrefabId, items.Count >= altSpruteItemsCount);

                    Vector3 origPos = tile.transform.localPosition;
                    bool isFirstItemRemoved = false;

                    foreach (Tile delItem in items)
                    {
                        delItem.gameObject.AddComponent<TileDestroyedState>();
                        delItem.gameObject.transform.SetParent(mapItemsTempRoot.transform);
                    }

                    AddNewTile(tile.Row, tile.Column, newItem, 0);

                    foreach (Tile delItem in items)
                    {
                        if (delItem != tile)
                        {
                            LTDescr moveItemLTDescr = LeanTween.moveLocal(delItem.gameObject, origPos, 0.2f).setEase(m_tweenType);
                            moveItemLTDescr.setDelay(m_itemAppearTime);
                            if (!isFirstItemRemoved)
                            {
                                moveItemLTDescr.setOnComplete(() =>
                                {
                                    DeleteItems(items);
                                    SetSpriteAlpha(newItem, 1);
                                });
                                isFirstItemRemoved = true;
                            }
                        }
                    }

                    if (tile)
                    {
                        LeanTween.alpha(tile.gameObject, 0, visibilityTime).setDelay(m_itemAppearTime);
                    }
                }
            }

            if (newItem)
            {
                HandleNewItem(newItem, tile);
            }

            ShowAvatarAnimation(AvatarFaceAnimations.AnimSmile);
            return true;
        }
        else if (tile.GetComponent<MatchItemParams>().ItemType == MatchItemParams.ItemTypes.Universal)
        {
            var col = tile.Column;
            var row = tile.Row;
            Destroy(tile.gameObject);
            newItem = InstantiateItem(baseItemObject.GetComponent<MatchProbabilityParams>().PrefabId, false);
            mapItems.AddTile(newItem.GetComponent<Tile>(), col, row);
            HandleNewItem(newItem, tile);
        }

        return false;
    }

    /// <summary>
    /// Pulses the new item twice on the top sorting layer, then restores its layer, plays its place
    /// sound and adds the collectable effect if it is a top item. The first collectable item ever
    /// made also shows the final-item tutorial with the timer paused.
    /// </summary>
    private void HandleNewItem(GameObject newItem, Tile srcTile)
    {
        var itemParams = newItem.GetComponent<MatchItemParams>();
        string newItemSortingLayer = newItem.GetSortingLayer();
        newItem.ChangeSortingLayer("M3TopItem");
        LeanTween.scale(newItem, newItem.transform.localScale * m_matchedItemAnimScale, m_matchedItemAnimTime)
            .setLoopPingPong()
            .setLoopCount(2)
            .setOnComplete(() =>
            {
                PlaySfx(itemParams.PlaceClipRandom);
                newItem.ChangeSortingLayer(newItemSortingLayer);
                CheckAndAddFinalItemEffect(newItem);
            });

        // Play sound
        if (CanPickUpTopItem(newItem))
        {
            LeanTween.delayedCall(m_itemAppearTime, () =>
            {
                PlaySfx(m_finalItemMatchingClip);
            });

            if (!TutorialM3FinalElement.IsPassed())
            {
                TutorialM3FinalElement.SetPassed();
                PauseGameplay();
                TutorialM3FinalElement tFinalElement = Instantiate(m_tutorialFinalElementPrefab).GetComponentInChildren<TutorialM3FinalElement>();
                tFinalElement.SetClickRectPosition(srcTile.transform.position);
                tFinalElement.m_onDestroy = () =>
                {
                    UnpauseGameplay();
                };
            }
        }
    }
    #endregion

    #region Accessors
    public bool IsFarmLevel
    {
        get;
        private set;
    }

    /// <summary>
    /// Splits a "branch_level" string at underscores; "Food_2" puts "Food" in branchName and
    /// returns 2. A string without an underscore or with a non-numeric level throws.
    /// </summary>
    public static int ParseItemTypeString(string typeString, out string branchName)
    {
        string[] typeSplit = typeString.Split('_');
        branchName = typeSplit[0];
        int branchLevel = Int32.Parse(typeSplit[1]);
        return branchLevel;
    }

    /// <summary>
    /// Draws in steps of 1/10000 over [0, maxVal). With maxVal 1.0, Next(10000) gives 0 to 9999, so
    /// the result is 0.0 to 0.9999. A maxVal below 0.0001 always gives 0, and the integer part of
    /// the result can serve as an index.
    /// </summary>
    public static float nextRandomVal(float maxVal)
    {
        return ((float)random.Next((int)(maxVal * 10000))) / 10000;
    }

    public float EnergyBarMaxLevel
    {
        get { return energyBarMaxLevel; }
    }

    /// <summary>
    /// Every change to energy, including spending, rechecks the energy achievement.
    /// </summary>
    public SFloat EnergyLevel
    {
        get { return m_energyLevel; }
        set
        {
            m_energyLevel = value;
            EnergyEarnedAchievementTrack();
        }
    }

    public static MatchThemUp Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Assigning an icon also stores its current scale, the base that press, drag and placement
    /// animations scale from.
    /// </summary>
    private GameObject CurrentNextItemIcon
    {
        get { return m_currentNextItemIcon; }
        set
        {
            m_currentNextItemIcon = value;
            m_currentNextItemIconStartScale = m_currentNextItemIcon ? m_currentNextItemIcon.transform.localScale : Vector3.zero;
        }
    }

    /// <summary>
    /// Besides the start scale, the pocket icon's starting alpha is stored so deactivation can fade
    /// back to it.
    /// </summary>
    private GameObject CurrentPocketItemIcon
    {
        get { return m_currentPocketItemIcon; }
        set
        {
            m_currentPocketItemIcon = value;
            m_currentPocketItemIconStartScale = m_currentPocketItemIcon ? m_currentPocketItemIcon.transform.localScale : Vector3.zero;
            SpriteRenderer spriteRenderer = m_currentPocketItemIcon ? m_currentPocketItemIcon.GetComponent<SpriteRenderer>() : null;
            m_currentPocketItemIconStartAlpha = spriteRenderer ? spriteRenderer.color.a : 0f;
        }
    }

    public float DraggingItemAnimScaleTime
    {
        get { return m_draggingItemAnimScaleTime; }
    }

    public float DraggingItemAnimMinScale
    {
        get { return m_draggingItemAnimMinScale; }
    }

    public float DraggingItemAnimMaxScale
    {
        get { return m_draggingItemAnimMaxScale; }
    }

    public float DraggingItemYOffset
    {
        get { return m_draggingItemYOffset; }
    }

    public float DraggingItemOffsetDelay
    {
        get { return m_draggingItemOffsetDelay; }
    }

    public float BonusAnimPressScale
    {
        get { return m_bonusAnimPressScale; }
    }

    // Non-MonoBehavior factories
    public GameObject InstantiatePrefab(GameObject prefab)
    {
        var newPrefab = GameObject.Instantiate(prefab) as GameObject;
        if (newPrefab.GetComponent<SpriteRenderer>() != null && newPrefab.GetComponent<SpriteRenderer>().enabled == false)
        {
            newPrefab.GetComponent<SpriteRenderer>().enabled = true;
        }
        return newPrefab;
    }
    public GameObject InstantiatePrefab(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        var newPrefab = Instantiate(prefab, position, rotation) as GameObject;
        if (newPrefab.GetComponent<SpriteRenderer>() != null && newPrefab.GetComponent<SpriteRenderer>().enabled == false)
        {
            newPrefab.GetComponent<SpriteRenderer>().enabled = true;
        }
        return newPrefab;
    }

    /// <summary>
    /// itemAlternativeSprites is indexed like itemPrefabs. The color is reset to opaque white
    /// whatever the prefab holds.
    /// </summary>
    public GameObject InstantiateItem(MatchThemUpCommon.MatchPrefabs prefabId, bool alternativeSpite)
    {
        GameObject itemPrefab = itemPrefabs[(int)prefabId];
        GameObject gameObject = InstantiatePrefab(itemPrefab);
        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        if (alternativeSpite)
        {
            spriteRenderer.sprite = itemAlternativeSprites[(int)prefabId];
        }
        spriteRenderer.color = Color.white;

        return gameObject;
    }

    public GameObject InstantiateItem(MatchThemUpCommon.MatchPrefabs prefabId, bool alternativeSpite, Vector3 position, Quaternion rotation)
    {
        GameObject itemPrefab = itemPrefabs[(int)prefabId];
        GameObject gameObject = InstantiatePrefab(itemPrefab, position, rotation);
        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        if (alternativeSpite)
        {
            spriteRenderer.sprite = itemAlternativeSprites[(int)prefabId];
        }
        spriteRenderer.color = Color.white;

        return gameObject;
    }

    /// <summary>
    /// Uses the prefab's dedicated icon when one is set, otherwise the item prefab itself.
    /// </summary>
    public GameObject InstantiateIcon(MatchThemUpCommon.MatchPrefabs prefabId,  Vector3 position, Quaternion rotation)
    {
        var prefab = itemPrefabs[(int)prefabId];
        MatchItemParams itemParams = prefab.GetComponent<MatchItemParams>();
        return InstantiatePrefab(itemParams.Icon ? itemParams.Icon : prefab, position, rotation);
    }
    #endregion

    #region Other

    /// <summary>
    /// Only items that can be collected get the effect, parented so it moves and dies with the
    /// item.
    /// </summary>
    private void CheckAndAddFinalItemEffect(GameObject item)
    {
        if (CanPickUpTopItem(item))
        {
            GameObject effectObject = Instantiate(m_collectableM3ItemEffectPrefab.gameObject, item.transform.position, Quaternion.identity);
            effectObject.transform.parent = item.transform;
        }
    }

    #endregion

    #region NextItem Pocket

    /// <summary>
    /// With an item in the pocket, a press toggles whether the next ground click places the pocket
    /// item, scaling and fading the icon to show the state. With an empty pocket, a press stores
    /// the next item.
    /// </summary>
    private void ActivatePocket()
    {
        if (CurrentPocketItemIcon)
        {
            pocketIsActive = !pocketIsActive;
            LeanTween.cancel(CurrentPocketItemIcon);
            if (pocketIsActive)
            {
                LeanTween.scale(CurrentPocketItemIcon, m_currentPocketItemIconStartScale * m_draggingItemAnimMaxScale, m_draggingItemAnimScaleTime);
                LeanTween.alpha(CurrentPocketItemIcon, m_pocketItemActivatedAlpha, m_draggingItemAnimScaleTime);
            }
            else
            {
                LeanTween.scale(CurrentPocketItemIcon, m_currentPocketItemIconStartScale, m_draggingItemAnimScaleTime);
                LeanTween.alpha(CurrentPocketItemIcon, m_currentPocketItemIconStartAlpha, m_draggingItemAnimScaleTime);
            }
        }
        else
        {
            PutItemToPocket();
        }
    }

    /// <summary>
    /// Works only while the pocket is empty and the level runs. The undo command is created before
    /// the next item moves into the pocket and a new one is drawn.
    /// </summary>
    private bool PutItemToPocket()
    {
        if (pocketItemObject != null || isLevelComplete)
        {
            return false;
        }

        undoRedoStack.CreateNextSaveState();
        UndoRedoCommand cmd = CreateCommandPutToPocket();

        pocketItemObject = nextItemObject;
        UpdatePocketItemIcon();
        ChooseNextItem();

        UpdateCommandPutToPocket(cmd);
        undoRedoStack.AddCommand(cmd);

        EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);

        return true;
    }

    /// <summary>
    /// Rebuilds the pocket icon. When the pocket is empty the old icon is destroyed and not
    /// replaced, so CurrentPocketItemIcon then tests false under Unity's null check, which
    /// ActivatePocket uses to choose between toggling and storing.
    /// </summary>
    protected void UpdatePocketItemIcon()
    {
        if (pocketItemIcon.transform.childCount > 0)
        {
            DestroyImmediate(pocketItemIcon.transform.GetChild(0).gameObject);
        }
        if (pocketItemObject != null)
        {
            CurrentPocketItemIcon = InstantiateIcon(pocketItemObject.Value, pocketItemIcon.transform.position, pocketItemIcon.transform.rotation);
            CurrentPocketItemIcon.transform.parent = pocketItemIcon.transform;
            CurrentPocketItemIcon.layer = LayerMask.NameToLayer("HUD");

            CurrentPocketItemIcon.AddComponent<FloatingButton>();

            FloatingButton floatingButton = CurrentPocketItemIcon.GetComponent<FloatingButton>();
            floatingButton.pressEvent = SimpleEvents.M3ActivatePocket;
            floatingButton.releaseEvent = SimpleEvents.M3PocketItemRelease;
            floatingButton.dragStartEvent = SimpleEvents.M3PocketItemDragStart;
            floatingButton.dragStopEvent = SimpleEvents.M3PocketItemDragStop;
            Renderer renderer = CurrentPocketItemIcon.GetComponent<Renderer>();
            floatingButton.DraggingObjectOffset = new Vector3(0, renderer.bounds.size.y * m_draggingItemYOffset, 0);
            floatingButton.DraggingObjectOffsetDelay = m_draggingItemOffsetDelay;

            InputHandler inputHandler = CurrentPocketItemIcon.GetComponent<InputHandler>();
            InputHandler.EventHandler handler1 = new InputHandler.EventHandler();
            handler1.m_event = InputHandler.InputEvent.DragStart;
            handler1.m_call = new MethodCall();
            handler1.m_sendEvent = true;
            handler1.m_simpleEvent = SimpleEvents.M3PocketItemDragStart;

            InputHandler.EventHandler handler2 = new InputHandler.EventHandler();
            handler2.m_event = InputHandler.InputEvent.DragStop;
            handler2.m_call = new MethodCall();
            handler2.m_sendEvent = true;
            handler2.m_simpleEvent = SimpleEvents.M3PocketItemDragStop;

            InputHandler.EventHandler handler3 = new InputHandler.EventHandler();
            handler3.m_event = InputHandler.InputEvent.Press;
            handler3.m_call = new MethodCall();
            handler3.m_sendEvent = true;
            handler3.m_simpleEvent = SimpleEvents.M3ActivatePocket;

            InputHandler.EventHandler handler4 = new InputHandler.EventHandler();
            handler4.m_event = InputHandler.InputEvent.Release;
            handler4.m_call = new MethodCall();
            handler4.m_sendEvent = true;
            handler4.m_simpleEvent = SimpleEvents.M3PocketItemRelease;

            inputHandler.m_handlers.Add(handler1);
            inputHandler.m_handlers.Add(handler2);
            inputHandler.m_handlers.Add(handler3);
            inputHandler.m_handlers.Add(handler4);
        }
    }

    /// <summary>
    /// Resets the pocket holder's scale and the icon's color, removes the icon at once, and clears
    /// the pocket and its active flag.
    /// </summary>
    private void EmptyPocket()
    {
        if (pocketItemIcon.transform.childCount > 0)
        {
            pocketItemIcon.transform.localScale = new Vector3(1, 1, 1);
            pocketItemIcon.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().color = new Color (1, 1, 1, 1);

            DestroyImmediate(pocketItemIcon.transform.GetChild(0).gameObject);
        }
        pocketItemObject = null;
        pocketIsActive = false;
    }
    #endregion

    #region MyMethods
    /// <summary>
    /// Returns the first child whose prefab, looked up through its PrefabId, belongs to the branch,
    /// or null when none does.
    /// </summary>
    public Transform FindChild(Transform rootTransform, MatchItemParams.MatchBranches branch)
    {
        for (int i = 0; i < rootTransform.childCount; ++i)
        {
            MatchProbabilityParams probabilityParamsOfTheChildObject = rootTransform.GetChild(i).gameObject.GetComponent<MatchProbabilityParams>();
            MatchItemParams chilItemParams = itemPrefabs[(int)probabilityParamsOfTheChildObject.PrefabId].GetComponent<MatchItemParams>();
            if (chilItemParams.Branch == branch)
            {
                return rootTransform.GetChild(i);
            }
        }
        return null;
    }

    public Transform FindChild(Transform rootTransform, MatchItemParams.MatchBranches branch, int level)
    {
        for (int i = 0; i < rootTransform.childCount; ++i)
        {
            MatchProbabilityParams probabilityParamsOfTheChildObject = rootTransform.GetChild(i).gameObject.GetComponent<MatchProbabilityParams>();
            MatchItemParams chilItemParams = itemPrefabs[(int)probabilityParamsOfTheChildObject.PrefabId].GetComponent<MatchItemParams>();
            if (chilItemParams.Branch == branch && chilItemParams.ItemLevel == level)
            {
                return rootTransform.GetChild(i);
            }
        }
        return null;
    }

    /// <summary>
    /// Only Default items whose level equals the highest level known for their branch are
    /// collectable. With a Food top level of 3, a Food 3 item qualifies and a Food 2 does not.
    /// </summary>
    private bool CanPickUpTopItem(GameObject gameObject)
    {
        if (!gameObject)
        {
            return false;
        }

        MatchItemParams mip = gameObject.GetComponent<MatchItemParams>();
        if (!mip)
        {
            return false;
        }

        if (mip.ItemType == MatchItemParams.ItemTypes.Default &&
            topItemPrefabs[(int)mip.Branch].ItemLevel == mip.ItemLevel)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Collects a top item into the resources. IsPicked blocks a second pickup while the tile waits
    /// for destruction. The amount per item is added and capped at the task maximum when one is
    /// set. A flying icon updates the counter text on arrival with the value captured now. The undo
    /// command brackets the change.
    /// </summary>
    private void PickupTopItem(Tile tileToPickup)
    {
        MatchItemParams item = tileToPickup.gameObject.GetComponent<MatchItemParams>();
        if (item.IsPicked)
        {
            return;
        }

        item.IsPicked = true;

        undoRedoStack.CreateNextSaveState();
        UndoRedoCommand cmd = CreateCommandStatMapItems();
        if (collectedResources.ContainsKey(item.Branch))
        {
            float oldResource = (float)collectedResources[item.Branch];
            collectedResources[item.Branch] += (SFloat)resourcesPerItem[(int)item.Branch];
            M3Tasks m3Tasks = GetM3LevelTasks();
            if (m3Tasks != null)
            {
                int maxToCollect = m3Tasks.GetMaxToCollect(item.Branch);
                // The cap applies only to positive maxima. With a maximum of 10, a collected 9
                // plus 3 is stored as 10.
                if (maxToCollect > 0 && (float)collectedResources[item.Branch] >= maxToCollect)
                {
                    collectedResources[item.Branch] = (SFloat)maxToCollect;
                }
            }

            M3ResTextUpdater resTextUpdater = m_matchMenu.GetResTextUpdater(item.Branch);
            if (resTextUpdater)
            {
                float resourceCount = (float)collectedResources[item.Branch];
                SpriteRenderer spriteRenderer = SimpleIcon.Create();
                spriteRenderer.sprite = tileToPickup.GetComponent<SpriteRenderer>().sprite;
                spriteRenderer.gameObject.ChangeLayer("HUD");
                spriteRenderer.transform.position = tileToPickup.transform.position;
                spriteRenderer.gameObject.Move(resTextUpdater.ResourceCountText.transform.position, m_pickUpItemAnimSpeed)
                    .setOnComplete(() =>
                    {
                        Destroy(spriteRenderer.gameObject);
                        resTextUpdater.ResourceCount = resourceCount;
                    });
            }

            // Update task progress GUI
            float taskToCollect = GetTaskResourcesLimit(item.Branch);
            // The smile plays when this pickup crosses the task target. With a target of 10, going
            // from 8 to 11 triggers it, and a later pickup from 11 does not.
            if (taskToCollect > 0 && (float)collectedResources[item.Branch] >= taskToCollect &&
                oldResource < taskToCollect)
            {
                ShowAvatarAnimation(AvatarFaceAnimations.AnimSmile);
            }

            Destroy(tileToPickup.gameObject);
        }
        else
        {
            Debug.LogWarning("Collected top item does not presnt in collectedResources list!");
            Destroy(tileToPickup.gameObject);
        }

        UpdateCommandStatMapItems(cmd);
        undoRedoStack.AddCommand(cmd);
        ShowAvatarAnimation(AvatarFaceAnimations.AnimSmile);
    }

    #region Input
    /// <summary>
    /// Handles a drop. A dragged bonus applies to the target cell, and a dragged next or pocket
    /// icon dropped on ground is placed there. A target without a Tile is ignored.
    /// </summary>
    private void AcceptDragNDrop()
    {
        GameObject src = InputManager.Instance.HitObject;
        GameObject target = InputManager.Instance.DropTargetObject;

        Tile targetTile = target.GetComponent<Tile>();
        if (!targetTile)
        {
            return;
        }

        M3BonusInfo bonusInfo = src.GetComponent<M3BonusInfo>();
        if (bonusInfo)
        {
            TryApplyBonus(bonusInfo.GetM3BonusType(), targetTile.Column, targetTile.Row);
            return;
        }

        if (target.CompareTag("Ground"))
        {
            bool isPocket = IsPocketItem(src);
            if (PutNewItem(targetTile, src))
            {
                if (!isPocket)
                {
                    ChooseNextItem();
                }
                UpdateEnemies();
            }
            return;
        }
    }

    private void NextItemPressAnimation()
    {
        // Cancelling first stops any running ping-pong before the icon grows to its maximum press
        // scale.
        LeanTween.cancel(CurrentNextItemIcon);
        LeanTween.scale(CurrentNextItemIcon, m_currentNextItemIconStartScale * m_draggingItemAnimMaxScale, m_draggingItemAnimScaleTime);
    }

    private void NextItemDragAnimation()
    {
        LeanTween.cancel(CurrentNextItemIcon);
        // Dragging shrinks the icon to its minimum scale, then pulses it between the start scale
        // and the maximum scale until the drag ends.
        LeanTween.scale(CurrentNextItemIcon, m_currentNextItemIconStartScale * m_draggingItemAnimMinScale, m_draggingItemAnimScaleTime)
            .setOnComplete(() =>
            {
                LeanTween.scale(CurrentNextItemIcon, m_currentNextItemIconStartScale * m_draggingItemAnimMaxScale, m_draggingItemAnimScaleTime)
                    .setLoopPingPong();
            });
    }

    private void NextItemReleaseAnimation()
	{
		LeanTween.cancel(CurrentNextItemIcon);
		LeanTween.scale(CurrentNextItemIcon, m_currentNextItemIconStartScale, m_draggingItemAnimScaleTime);
	}

    /// <summary>
    /// Bonus prices are indexed by the BonusType value. Energy equal to the price is enough.
    /// </summary>
    public bool IsEnougBonusEnergy(M3BonusType.BonusType bonusType)
    {
        if ((float)EnergyLevel >= bonusPrices[(int)bonusType])
        {
            return true;
        }
        return false;
    }

    public bool CanSelectBonus()
    {
        return inputState == InputState.InputActiveItem ||
               inputState == InputState.InputStateSelectedBonus;
    }

    private void SpendBonusEnergy(M3BonusType.BonusType bonusType)
    {
        EnergyLevel -= (SFloat)bonusPrices[(int)bonusType];
        Debug.Log("` level:" + EnergyLevel);
        ShowAvatarAnimation(AvatarFaceAnimations.AnimSmile);
        m_appliedBonuses.Add(bonusType);
        BonusUsedAchievementsTrack();
    }

    /// <summary>
    /// Tries to apply a bonus at a cell and returns whether it took effect or started. Low energy
    /// opens the purchase dialog. Nothing applies while Clock or Retort effects are still running.
    /// Energy is spent at the moment each bonus finishes its work, which differs by bonus.
    /// </summary>
    private bool TryApplyBonus(M3BonusType m3BonusType, int column, int row)
    {
        M3BonusType.BonusType bonusType = m3BonusType.Bonus;

        if (!IsEnougBonusEnergy(bonusType))
        {
            ShowDialogLowEnergy(bonusType);
            return false;
        }

        if (activeBonusEffectsNum > 0)
        {
            return false;
        }

        switch(bonusType)
        {
		case M3BonusType.BonusType.CrowBar:
		{
            Tile tileToRemove = mapItems.TileAt(column, row);
            if (tileToRemove == null)
            {
                return false;
            }

			InstatiateBonusEffectPshhh(tileToRemove);

			tileToRemove.gameObject.RemoveColliders();
			tileToRemove.gameObject.ChangeSortingLayer("M3TopItem");
			// The item falls to the world height of the screen's bottom-left corner while
			// spinning, and is destroyed on arrival.
			float destY =  Camera.main.ScreenToWorldPoint(Vector3.zero).y;
			Vector3 tileRemoveToPos = tileToRemove.transform.position;
			tileToRemove.gameObject.Move(new Vector3(tileRemoveToPos.x, destY, tileRemoveToPos.z), m_crowBaredItemAnimMoveSpeed)
			.setOnComplete(() =>
			{
				Destroy(tileToRemove.gameObject);
			});
			LeanTween.rotateAroundLocal(tileToRemove.gameObject, Vector3.back, m_crowBaredItemAnimDegree, m_crowBaredItemAnimRotateTime).setRepeat(-1);
           
            SpendBonusEnergy(bonusType);
            PlaySfx(m3BonusType.ApplyClipRandom);
            EventManager.SendSimpleEvent(SimpleEvents.M3BonusApplied);
            return true;
		}
       
		case M3BonusType.BonusType.Mat:
		{
            // Place new mat to a free tile
            if (mapGround.TileAt(column, row) == null && mapGroundBack.TileAt(column, row) != null)
            {
                GameObject newGroundItem = Instantiate(mapGround.tilePrefab);
                newGroundItem.tag = "Ground";
                newGroundItem.transform.parent = mapGround.transform;
                newGroundItem.GetComponent<Tile>().Init(column, row, mapGround);
                mapGround.UpdateTilePosition(newGroundItem);
                HideUnderlyingTile(newGroundItem.GetComponent<Tile>());

				InstatiateBonusEffectPshhh(newGroundItem.GetComponent<Tile>());

                SpendBonusEnergy(bonusType);
                PlaySfx(m3BonusType.ApplyClipRandom);
                EventManager.SendSimpleEvent(SimpleEvents.M3BonusApplied);
                return true;
            }
            else
            {
                return false;
            }
		}
		case M3BonusType.BonusType.Telekinesis:
		{
            // Collectable items and types other than Basic, Default and Universal cannot be
            // swapped.
            Tile firstTileToSwap = mapItems.TileAt(column, row);
            if (firstTileToSwap == null || CanPickUpTopItem(firstTileToSwap.gameObject))
            {
                return false;
            }

            MatchItemParams firstTileItemparams = firstTileToSwap.gameObject.GetComponent<MatchItemParams>();
            if (firstTileItemparams.ItemType != MatchItemParams.ItemTypes.Basic &&
                firstTileItemparams.ItemType != MatchItemParams.ItemTypes.Default &&
                firstTileItemparams.ItemType != MatchItemParams.ItemTypes.Universal)
            {
                return false;
            }

            // The first tap stores the cell, and the delegate runs on the second tap from Update.
            // Energy is spent only when both cells hold valid items and are swapped; both moved
            // items are then checked for merges.
            bonusModifierDelegate =
                (int x, int y) =>
                {
                    Tile secondTileToSwap = mapItems.TileAt(x, y);
                    if (secondTileToSwap == null || CanPickUpTopItem(secondTileToSwap.gameObject))
                    {
                        return false;
                    }

                    MatchItemParams secondTileItemParams = secondTileToSwap.gameObject.GetComponent<MatchItemParams>();
                    if (secondTileItemParams.ItemType != MatchItemParams.ItemTypes.Basic &&
                        secondTileItemParams.ItemType != MatchItemParams.ItemTypes.Default &&
                        secondTileItemParams.ItemType != MatchItemParams.ItemTypes.Universal)
                    {
                        return false;
                    }

                    DestroyImmediate(effectTelekinesisLoopedInstace);

					InstatiateBonusEffectTelekinesisOnce(firstTileToSwap);
					InstatiateBonusEffectTelekinesisOnce(secondTileToSwap);

                    mapItems.MoveTile(secondTileToSwap, column, row);
                    mapItems.MoveTile(firstTileToSwap, x, y);
                    SpendBonusEnergy(bonusType);
                    PlaySfx(m3BonusType.ApplyClipRandom);
                    CheckItemConversion(firstTileToSwap);
                    CheckItemConversion(secondTileToSwap);
                    EventManager.SendSimpleEvent(SimpleEvents.M3BonusApplied);
                    return true;
                };
            // Returning true here only starts the bonus. Update's InputActiveBonus state waits for
            // the second cell.
            inputState = InputState.InputActiveBonus;
			InstatiateBonusEffectTelekinesisLooped(firstTileToSwap);

			EventManager.SendSimpleEvent(SimpleEvents.M3BonusTelekinesisFirstItem);
            return true;
		}
        case M3BonusType.BonusType.Clock:
        {
            GameObject clockTimerObject = GameObject.Find("HudTimer");
            if (!clockTimerObject)
            {
                return false;
            }

            // The hit object must be the bonus button holding an M3BonusIcon child. A copy of that
            // icon flies to the HUD timer.
            GameObject bonusObject = InputManager.Instance.HitObject;
            Transform bonusIcon = bonusObject.transform.FindChild("M3BonusIcon");
            GameObject bonusIconGameObject = bonusIcon.gameObject;
            GameObject bonusIconCopy = Instantiate(bonusIconGameObject);
            bonusIconCopy.transform.position = bonusIcon.position;
            // The counter blocks other bonuses until the timer pulse ends. Time is added when the
            // icon lands, and energy is spent only after the paused scale pulse resumes and
            // finishes.
            activeBonusEffectsNum++;

            PlaySfx(m3BonusType.ApplyClipRandom);

            LTDescr ltScaleDescr = LeanTween.scale(clockTimerObject,
                new Vector3(bonusClockTimerScale, bonusClockTimerScale, 1), bonusClockScaleTime)
                .setLoopPingPong().setRepeat(2).pause().setOnComplete(() =>
                {
                    SpendBonusEnergy(bonusType);
                    EventManager.SendSimpleEvent(SimpleEvents.M3BonusApplied);
                    activeBonusEffectsNum--;
                });
            LeanTween.moveLocal(bonusIconCopy, clockTimerObject.transform.position, bonusClockMoveTime).setOnComplete(() =>
            {
                Destroy(bonusIconCopy);
                matchTimer.AddCurrentTimeLimit(bonusTimeSconds);
                ltScaleDescr.resume();
            });

            return true;
        }
        case M3BonusType.BonusType.Retort:
        {
            // upgrade every item
            List<InstantiateItemInfo> instantiateItemInfos = new List<InstantiateItemInfo>();
            // Upgrades are planned first and applied afterwards, so items created by this bonus
            // are not upgraded again within the same pass. Basic items become a random Default
            // item, and Default items move one level up when that level exists.
            foreach (Transform itemTransform in mapItems.transform)
            {
                InstantiateItemInfo info = new InstantiateItemInfo();
                Tile tile = itemTransform.gameObject.GetComponent<Tile>();
                MatchItemParams mip = itemTransform.gameObject.GetComponent<MatchItemParams>();
                info.column = tile.Column;
                info.row = tile.Row;
                if (mip.ItemType == MatchItemParams.ItemTypes.Basic)
                {
                    info.prefabId = ChooseNextDefaultItem().GetComponent<MatchProbabilityParams>().PrefabId;
                    instantiateItemInfos.Add(info);
                }
                else if (mip.ItemType == MatchItemParams.ItemTypes.Default)
                {
                    GameObject defItem = FindNextDefaultItem(mip.Branch, mip.ItemLevel + 1);
                    if (defItem)
                    {
                        info.prefabId = defItem.GetComponent<MatchProbabilityParams>().PrefabId;
                        instantiateItemInfos.Add(info);
                    }
                }
            }
            foreach (InstantiateItemInfo iInfo in instantiateItemInfos)
            {
                // Each replacement waits for its effect clip to end. The counter keeps other
                // bonuses blocked until every replacement is done.
                activeBonusEffectsNum++;

                InstantiateItemInfo iInfoLocal = iInfo;
                Tile tile = mapItems.TileAt(iInfoLocal.column, iInfoLocal.row);
                InstatiateBonusEffectUp(tile, iInfo2 =>
                {
                    Destroy(tile.gameObject);
                    GameObject item = InstantiateItem(iInfoLocal.prefabId, false);
                    mapItems.AddTile(item.GetComponent<Tile>(), iInfoLocal.column, iInfoLocal.row);
                    CheckAndAddFinalItemEffect(item);
                    activeBonusEffectsNum--;
                });
            }
            // Energy is spent only when something was upgraded, but the bonus reports success
            // either way.
            if (instantiateItemInfos.Count > 0)
            {
                SpendBonusEnergy(bonusType);
                PlaySfx(m3BonusType.ApplyClipRandom);
            }
            EventManager.SendSimpleEvent(SimpleEvents.M3BonusApplied);
            return true;
        }
        case M3BonusType.BonusType.Bomb:
        {
            Tile bombCenter = mapItems.TileAt(column, row);
            if (bombCenter == null)
            {
                return false;
            }

            // update bombaffected area
            Tile[] neighbours = mapItems.getNeighbours(bombCenter);
            Vector3 bombPos = bombCenter.transform.position;
            foreach (Tile neighbour in neighbours)
            {
                Tile item = neighbour;
                if (item)
                {
					InstatiateBonusEffectBomb(item);

                    item.gameObject.RemoveColliders();
                    item.gameObject.ChangeSortingLayer("M3TopItem");
                    Vector3 neighbourPos = item.transform.position;
                    // Each neighbour moves away from the bomb by a fixed distance. A neighbour one
                    // unit to the right with a distance of 6 ends six units further right, fading
                    // over the time the move returns.
                    Vector3 destPos = neighbourPos + (neighbourPos - bombPos).normalized * m_explodedItemAnimMoveDistance;
                    float time;
                    item.gameObject.Move(destPos, m_explodedItemAnimSpeed, out time).setOnComplete(() =>
                    {
                        Destroy(item.gameObject);
                    });
                    LeanTween.alpha(item.gameObject, 0, time);
                    LeanTween.rotateAroundLocal(item.gameObject, Vector3.back, m_explodedItemAnimDegree, m_explodedItemAnimRotateTime).setRepeat(-1);
                }
            }
            InstatiateBonusEffectBomb(bombCenter);
            SpendBonusEnergy(bonusType);
            PlaySfx(m3BonusType.ApplyClipRandom);
            EventManager.SendSimpleEvent(SimpleEvents.M3BonusApplied);
            return true;
        }

            default:
                return false;
        }
	}

	// instatiate visual effects
	private void InstatiateBonusEffectBomb(Tile tileAt)
	{
		Vector3 pos3 = tileAt.gameObject.transform.position;
		pos3.z = pos3.z - 1.0f;

		GameObject newGO = Instantiate(effectBoom);

		newGO.transform.position = pos3;

		DestroyAfterAnimation dstrAfterAni = newGO.GetComponent<DestroyAfterAnimation>();

		dstrAfterAni.SetOnClipEnd(x => { Destroy(x); } , tileAt.gameObject);

	}

	/// <summary>
	/// Keeps the looping effect so the second Telekinesis tap can remove it.
	/// </summary>
	private void InstatiateBonusEffectTelekinesisLooped(Tile tileAt)
	{
		Vector3 pos3 = tileAt.gameObject.transform.position;
		pos3.z = pos3.z - 1.0f;

		GameObject newGO = Instantiate(effectTelekinesisLooped);

		newGO.transform.position = pos3;

		effectTelekinesisLoopedInstace = newGO;

	}

	private void InstatiateBonusEffectTelekinesisOnce(Tile tileAt)
	{
		Vector3 pos3 = tileAt.gameObject.transform.position;
		pos3.z = pos3.z - 1.0f;

		GameObject newGO = Instantiate(effectTelekinesisOnce);

		newGO.transform.position = pos3;

		effectTelekinesisLoopedInstace = newGO;
	}

	/// <summary>
	/// The caller's callback runs when the effect clip ends. Retort uses it to swap in the upgraded
	/// item.
	/// </summary>
	private void InstatiateBonusEffectUp(Tile tileAt, DestroyAfterAnimation.OnClipEnd onClipEnd)
	{
		Vector3 pos3 = tileAt.gameObject.transform.position;
		pos3.z = pos3.z - 1.0f;

		GameObject newGO = Instantiate(effectUp);

		newGO.transform.position = pos3;

		newGO.GetComponent<DestroyAfterAnimation>().SetOnClipEnd(onClipEnd, tileAt.gameObject);
	}

	private void InstatiateBonusEffectPshhh(Tile tileAt)
	{
		Vector3 pos3 = tileAt.gameObject.transform.position;
		pos3.z = pos3.z - 1.0f;

		GameObject newGO = Instantiate(effectPshhh);

		newGO.transform.position = pos3;
	}

    /// <summary>
    /// Scores a merge. The level comes from the first Basic or Default item in the group, or from
    /// the last item if there is none. Score = (count − 2) × (level + 1) × coefficient: 3 items of
    /// level 0 with a coefficient of 3 give 3, and 4 items of level 2 give 18. The score is added
    /// to both the high score and the energy.
    /// </summary>
    private void AddHighscoresAndEnergy(List<Tile> items)
    {
        MatchItemParams item = null;
        foreach (Tile listItem in items)
        {
            item = listItem.GetComponent<MatchItemParams>();
            if (item.ItemType == MatchItemParams.ItemTypes.Basic ||
                item.ItemType == MatchItemParams.ItemTypes.Default)
            {
                break;
            }
        }

        int level = item.ItemLevel + 1;

        float score = (items.Count - 2) * level * scoresCoefficient;

        hiscores += score;
        EnergyLevel += (SFloat)score;

        Debug.Log("Energy level:" + EnergyLevel);
    }

    /// <summary>
    /// Only Clock and Retort work from a click, with cell -1,-1 since they need no target. Other
    /// bonuses are dragged or selected and then applied to a tapped cell.
    /// </summary>
    private void BonusClickActivate()
    {
        M3BonusType bonus = InputManager.Instance.HitObject.GetComponent<M3BonusType>();
        if (!IsEnougBonusEnergy(bonus.Bonus))
        {
            ShowDialogLowEnergy(bonus.Bonus);
            return;
        }

        if(inputState != InputState.InputActiveItem)
        {
            return;
        }

        if (bonus.Bonus == M3BonusType.BonusType.Clock ||
            bonus.Bonus == M3BonusType.BonusType.Retort)
        {
            TryApplyBonus(bonus, -1, -1);
        }
        else
        {
            Debug.Log("Bonus clicked ALT!!!!");
        }
    }

    /// <summary>
    /// Switches input to apply the chosen bonus on the next tapped cell. This works only from item
    /// placement or from another selected bonus.
    /// </summary>
    public void SetActiveBonus(M3BonusType m3BonusType)
    {
        if ((inputState == InputState.InputStateSelectedBonus ||
             inputState == InputState.InputActiveItem))
        {
            if (Instance.CanSelectBonus())
            {
                inputState = InputState.InputStateSelectedBonus;
                selectedBonus = m3BonusType;
            }
        }
    }

    /// <summary>
    /// Clears the selection only when the given bonus is the one currently selected and input is
    /// still waiting on it.
    /// </summary>
    public void SetInactiveBonus(M3BonusType m3BonusType)
    {
        if (selectedBonus &&
            (selectedBonus.Bonus == m3BonusType.Bonus) &&
            (inputState == InputState.InputStateSelectedBonus))
        {
            inputState = InputState.InputActiveItem;
        }
    }

    public float GetBonusCost(M3BonusType.BonusType bonusType)
    {
        return bonusPrices[(int)bonusType];
    }

    /// <summary>
    /// A new price is broadcast so bonus buttons can update their display.
    /// </summary>
    public void SetBonusCost(M3BonusType.BonusType bonusType, float cost)
    {
        bonusPrices[(int)bonusType] = cost;
        EventManager.SendEvent<M3BonusType.BonusCostChangedEvent>(new M3BonusType.BonusCostChangedEvent(bonusType, cost));
    }

    /// <summary>
    /// Branches that are not tracked count as 0.
    /// </summary>
    public float ResourceCount(MatchItemParams.MatchBranches branch)
    {
        SFloat outVal = (SFloat)0;
        collectedResources.TryGetValue(branch, out outVal);
        return (float)outVal;
    }

    public MatchItemParams.MatchBranches[] collactableResources
    {
        get
        {
            return ressourceTypes;
        }
    }

    public GameObject getResIconPrefab(MatchItemParams.MatchBranches branch)
    {
        return resourcesItemIcons[(int)branch];
    }
    #endregion
    // Game logic

    #region Restart level
    private void RestartLevel()
    {
        m_isSurrended = false;
        if (IsMapFull())
        {
            Transform mapItemsRoot = mapItems.gameObject.transform.parent;
            Transform mapGroundRoot = mapGround.gameObject.transform.parent;
            string mapItemsName = mapItems.gameObject.name;
            string mapGroundName = mapGround.gameObject.name;
            DestroyImmediate(mapItems.gameObject);
            DestroyImmediate(mapGround.gameObject);

            GameObject newObjectMapItems = Instantiate(startSetMapItems.gameObject);
            newObjectMapItems.name = mapItemsName;
            newObjectMapItems.transform.parent = mapItemsRoot;
            newObjectMapItems.SetActive(true);
            MapItems = newObjectMapItems.GetComponent<TileMapBase>();

            GameObject newObjectMapGround = Instantiate(startSetMapGround.gameObject);
            newObjectMapGround.name = mapGroundName;
            newObjectMapGround.transform.parent = mapGroundRoot;
            newObjectMapGround.SetActive(true);
            mapGround = newObjectMapGround.GetComponent<TileMapBase>();
        }
        if (matchTimer != null)
        {
            matchTimer.Restart();
        }
        isLevelComplete = false;
        GameObject audioController = GameObject.FindGameObjectWithTag("Music");
        if (audioController)
        {
            AudioSource audioSource = audioController.GetComponent<AudioSource>();
            audioSource.Stop();
            audioSource.Play();
        }
    }
    #endregion

    #region Store and restore

    /// <summary>
    /// Undo restore callback. The restored time is read into a local and dropped, so undo does not
    /// rewind the timer.
    /// </summary>
    private void SetGameStatistics(M3GameStatistics statistics)
    {
        float timeToEnd = 0;
        statistics.RestoreStatistics(ref collectedResources, ref hiscores, ref m_energyLevel, ref timeToEnd);
    }

    #endregion

    #region UndoRedo
    /// <summary>
    /// Undo callbacks destroy the live map and adopt the restored copy. Items go through MapItems
    /// so the temporary root is rebuilt beside the new map.
    /// </summary>
    private void ReplaceMapItems(GameObject newObject)
    {
        DestroyImmediate(mapItems.gameObject);
        MapItems = newObject.GetComponent<TileMapBase>();
    }

    private void ReplaceMapGround(GameObject newObject)
    {
        DestroyImmediate(mapGround.gameObject);
        mapGround = newObject.GetComponent<TileMapBase>();
    }

    /// <summary>
    /// Undo callbacks for the drawn and pocket items also rebuild the matching icon.
    /// </summary>
    private void ReplaceNextItem(MatchThemUpCommon.MatchPrefabs? newObject)
    {
        nextItemObject = newObject;
        UpdateNextItemIcon();
    }

    private void ReplacePocketItem(MatchThemUpCommon.MatchPrefabs? newObject)
    {
        pocketItemObject = newObject;
        UpdatePocketItemIcon();
    }

    // stat - matchStat
    // items - mapItems
    private UndoRedoCommand CreateCommandStat()
    {
        // Create methods capture the state before a move, and Save or Update methods set the state
        // after it. The simple Save methods push the command onto the stack themselves.
        M3GameStatistics statCurr = new M3GameStatistics(collectedResources, hiscores, (float)EnergyLevel, matchTimer.TimeToEnd);
        URM3CommandGameSettings cmd = new URM3CommandGameSettings(statCurr, SetGameStatistics);
        return cmd;
    }

    private void SaveCommandStat(UndoRedoCommand command)
    {
        URM3CommandGameSettings statCmd = command as URM3CommandGameSettings;
        M3GameStatistics stat = new M3GameStatistics(collectedResources, hiscores, (float)EnergyLevel, matchTimer.TimeToEnd);
        statCmd.SetNextState(stat);
        undoRedoStack.AddCommand(command);
    }

    private UndoRedoCommand CreateCommandMapItems()
    {
        URM3CommandModifyGameObject cmd = new URM3CommandModifyGameObject(mapItems.gameObject.transform.parent,
            mapItems.gameObject.name,
            mapItems.gameObject,
            ReplaceMapItems);
        return cmd;
    }

    private void SaveCommandMapItems(UndoRedoCommand command)
    {
        URM3CommandModifyGameObject itemsCmd = command as URM3CommandModifyGameObject;
        itemsCmd.SetNextState(mapItems.gameObject);
        undoRedoStack.AddCommand(command);
    }

    private UndoRedoCommand CreateCommandMapGround()
    {
        URM3CommandModifyGameObject cmd = new URM3CommandModifyGameObject(mapGround.gameObject.transform.parent, 
            mapGround.gameObject.name, 
            mapGround.gameObject, 
            ReplaceMapGround);
        return cmd;
    }

    private void SaveCommandMapGround(UndoRedoCommand command)
    {
        URM3CommandModifyGameObject mapGroundCmd = command as URM3CommandModifyGameObject;
        mapGroundCmd.SetNextState(mapGround.gameObject);
        undoRedoStack.AddCommand(command);
    }

    private UndoRedoCommand CreateCommandNextItem()
    {
        UndoRedoCommand cmd = new URM3CommandModifyMatchPrefab(nextItemObject, ReplaceNextItem);
        return cmd;
    }

    private void SaveCommandNextItem(UndoRedoCommand command)
    {
        URM3CommandModifyMatchPrefab nextObjectCmd = command as URM3CommandModifyMatchPrefab;
        nextObjectCmd.SetNextState(nextItemObject);
        undoRedoStack.AddCommand(command);
    }

    private UndoRedoCommand CreateCommandPocketItem()
    {
        UndoRedoCommand cmd = (pocketItemObject != null) ? 
            new URM3CommandModifyMatchPrefab(pocketItemObject, ReplacePocketItem) :
            new URM3CommandModifyMatchPrefab(null, ReplacePocketItem);
        return cmd;
    }

    private void SaveCommandPocketItem(UndoRedoCommand command)
    {
        URM3CommandModifyMatchPrefab pocketObjectCmd = command as URM3CommandModifyMatchPrefab;
        pocketObjectCmd.SetNextState(pocketItemObject);
        undoRedoStack.AddCommand(command);
    }

    // New complex commands

    //stat - matchStat
    //items - mapItems
    private UndoRedoCommand CreateCommandStatMapItems()
    {
        // A complex command groups named child commands that share its root object and history
        // index. The names "stat" and "items" are the keys UpdateCommandStatMapItems looks up, so
        // the two must match.
        URM3CommandComplex cmdComplex = new URM3CommandComplex();

        // stat
        {
            M3GameStatistics statCurr = new M3GameStatistics(collectedResources, hiscores, (float)EnergyLevel, matchTimer.TimeToEnd);
            URM3CommandGameSettings cmd = new URM3CommandGameSettings(cmdComplex.CommandRootObject, cmdComplex.HistoryIndex, statCurr, SetGameStatistics);
            cmdComplex.AddCommand(cmd, "stat");
        }

        // items
        {
            URM3CommandModifyGameObject cmd = new URM3CommandModifyGameObject(cmdComplex.CommandRootObject, cmdComplex.HistoryIndex, mapItems.gameObject.transform.parent,
            mapItems.gameObject.name,
            mapItems.gameObject,
            ReplaceMapItems);
            cmdComplex.AddCommand(cmd, "items");
        }

        return cmdComplex;
    }

    /// <summary>
    /// Records the after-state of a pickup or placement. The caller pushes the command onto the
    /// stack.
    /// </summary>
    private void UpdateCommandStatMapItems(UndoRedoCommand command)
    {
        URM3CommandComplex cmdComplex = command as URM3CommandComplex;

        M3GameStatistics statCurr = new M3GameStatistics(collectedResources, hiscores, (float)EnergyLevel, matchTimer.TimeToEnd);
        URM3CommandGameSettings statCmd = cmdComplex.GetByName("stat") as URM3CommandGameSettings;
        statCmd.SetNextState(statCurr);

        URM3CommandModifyGameObject itemsCmd = cmdComplex.GetByName("items") as URM3CommandModifyGameObject;
        itemsCmd.SetNextState(mapItems.gameObject);
    }

    //matchStat itemsMap nextObject pocketObject
    private UndoRedoCommand CreateCommandStatMapItemsNewNPocket()
    {
        UndoRedoCommand cmd = CreateCommandStatMapItems();

        URM3CommandComplex cmdComplex = cmd as URM3CommandComplex;

        URM3CommandModifyMatchPrefab nextObjectCmd = new URM3CommandModifyMatchPrefab(cmdComplex.CommandRootObject, 
            cmdComplex.HistoryIndex, nextItemObject, ReplaceNextItem);
        cmdComplex.AddCommand(nextObjectCmd, "nextObject");

        URM3CommandModifyMatchPrefab pocketObjectCmd = (pocketItemObject != null) ? 
            new URM3CommandModifyMatchPrefab(cmdComplex.CommandRootObject, cmdComplex.HistoryIndex, pocketItemObject, ReplacePocketItem) :
            new URM3CommandModifyMatchPrefab(cmdComplex.CommandRootObject, cmdComplex.HistoryIndex, null, ReplacePocketItem);
        cmdComplex.AddCommand(pocketObjectCmd, "pocketObject");

        return cmd;
    }

    private void UpdateCommandStatMapItemsNewNPocket(UndoRedoCommand command)
    {
        URM3CommandComplex cmdComplex = command as URM3CommandComplex;

        UpdateCommandStatMapItems(command);

        URM3CommandModifyMatchPrefab nextObjectCmd = cmdComplex.GetByName("nextObject") as URM3CommandModifyMatchPrefab;
        nextObjectCmd.SetNextState(nextItemObject);

        URM3CommandModifyMatchPrefab pocketObjectCmd = cmdComplex.GetByName("pocketObject") as URM3CommandModifyMatchPrefab;
        if (pocketObjectCmd != null)
        {
            pocketObjectCmd.SetNextState(pocketItemObject);
        }
    }

    /// <summary>
    /// The pocket's before-state is recorded as empty because PutItemToPocket runs only with an
    /// empty pocket.
    /// </summary>
    private UndoRedoCommand CreateCommandPutToPocket()
    {
        UndoRedoCommand cmd = CreateCommandStatMapItems();

        URM3CommandComplex cmdComplex = cmd as URM3CommandComplex;

        URM3CommandModifyMatchPrefab nextObjectCmd = new URM3CommandModifyMatchPrefab(cmdComplex.CommandRootObject,
            cmdComplex.HistoryIndex, nextItemObject, ReplaceNextItem);
        cmdComplex.AddCommand(nextObjectCmd, "nextObject");

        URM3CommandModifyMatchPrefab pocketObjectCmd = new URM3CommandModifyMatchPrefab(cmdComplex.CommandRootObject, 
            cmdComplex.HistoryIndex, null, ReplacePocketItem);
        cmdComplex.AddCommand(pocketObjectCmd, "pocketObject");

        return cmd;
    }

    private void UpdateCommandPutToPocket(UndoRedoCommand command)
    {
        URM3CommandComplex cmdComplex = command as URM3CommandComplex;

        URM3CommandModifyMatchPrefab nextObjectCmd = cmdComplex.GetByName("nextObject") as URM3CommandModifyMatchPrefab;
        nextObjectCmd.SetNextState(nextItemObject);

        URM3CommandModifyMatchPrefab pocketObjectCmd = cmdComplex.GetByName("pocketObject") as URM3CommandModifyMatchPrefab;
        pocketObjectCmd.SetNextState(pocketItemObject);
    }
    #endregion

    /// <summary>
    /// Puts the next-item icon back in its slot after a drag.
    /// </summary>
    private void NextItemDaragStop()
    {
        if (nextItemIcon.transform.childCount > 0)
        {
            nextItemIcon.transform.GetChild(0).gameObject.transform.localPosition = new Vector3(0, 0, 0);
        }
    }

    private void PocketItemDragStop()
    {
        LeanTween.cancel(CurrentPocketItemIcon);
        LeanTween.scale(CurrentPocketItemIcon, m_currentPocketItemIconStartScale, m_draggingItemAnimScaleTime);
    }

    /// <summary>
    /// Compares the object with the current icon child, and is false when the slot is empty.
    /// PutNewItem and drop handling use it to tell which slot a drag came from.
    /// </summary>
    public bool IsNextItem(GameObject gameObject)
    {
        GameObject nextItem = null;
        if (nextItemIcon.transform.childCount <= 0)
        {
            return false;
        }

        nextItem = nextItemIcon.transform.GetChild(0).gameObject;
        return nextItem.Equals(gameObject);
    }

    public bool IsPocketItem(GameObject gameObject)
    {
        GameObject pocketItem = null;
        if (pocketItemIcon.transform.childCount <= 0)
        {
            return false;
        }
        
        pocketItem = pocketItemIcon.transform.GetChild(0).gameObject;
        return pocketItem.Equals(gameObject);
    }

    /// <summary>
    /// Dropping the next-item icon on an empty pocket stores it. Any other source is ignored.
    /// </summary>
    private void DropToPocket()
    {
        GameObject src = InputManager.Instance.HitObject;
        if (pocketItemObject == null && IsNextItem(src))
        {
            PutItemToPocket();
        }
    }

    /// <summary>
    /// Starting a drag clears the active pocket state and restores the icon's alpha, then pulses
    /// the icon like the next-item drag.
    /// </summary>
    private void PocketItemFragStart()
    {
        pocketIsActive = false;
        LeanTween.cancel(CurrentPocketItemIcon);
        LeanTween.alpha(CurrentPocketItemIcon, m_currentPocketItemIconStartAlpha, m_draggingItemAnimScaleTime);
        LeanTween.scale(CurrentPocketItemIcon, m_currentPocketItemIconStartScale * m_draggingItemAnimMinScale, m_draggingItemAnimScaleTime)
            .setOnComplete(() =>
            {
                LeanTween.scale(CurrentPocketItemIcon, m_currentPocketItemIconStartScale * m_draggingItemAnimMaxScale, m_draggingItemAnimScaleTime)
                    .setLoopPingPong();
            });
    }

    #endregion

    #region Tile

    /// <summary>
    /// Hides the backing tile under a ground tile, ignoring a null tile or an empty back cell.
    /// </summary>
    private void HideUnderlyingTile(Tile upTile)
    {
        if (upTile == null)
        {
            return;
        }
        Tile putTile = mapGroundBack.TileAt(upTile.Column, upTile.Row);
        if (putTile != null)
        {
            putTile.gameObject.SetActive(false);
        }
    }

    #endregion
    /// <summary>
    /// Throttles avatar reactions. With a delay of 2 and the last reaction at 10.0, a call at 11.5
    /// is ignored and one at 12.0 plays and resets the clock.
    /// </summary>
    private void ShowAvatarAnimation(AvatarFaceAnimations animationType)
    {
        if ((lastAvatarAnimationTime + avatarAnimationDelaySeconds) > Time.time)
        {
            return;
        }
        switch (animationType)
        {
            case AvatarFaceAnimations.AnimSmile:
                EventManager.SendSimpleEvent(SimpleEvents.M3EventAvatarSmile);
                break;

            case AvatarFaceAnimations.AnimSad:
                EventManager.SendSimpleEvent(SimpleEvents.M3EventAvatarSad);
                break;
        }
        lastAvatarAnimationTime = Time.time;
    }

    private void ResetFailCouner()
    {
        failedStepsCounter = 0;
    }

    /// <summary>
    /// The sad face appears on the 3rd, 5th and 7th placement in a row without a merge, and on
    /// every multiple of 3 above 3: 3, 5, 6, 7, 9, 12, 15 and so on.
    /// </summary>
    private void IncreaseFailCounter()
    {
        failedStepsCounter += 1;
        if (failedStepsCounter == 3 || failedStepsCounter == 5 || failedStepsCounter == 7)
        {
            ShowAvatarAnimation(AvatarFaceAnimations.AnimSad);
        }
        else if (failedStepsCounter > 3 && failedStepsCounter % 3 == 0)
        {
            ShowAvatarAnimation(AvatarFaceAnimations.AnimSad);
        }
    }

    /// <summary>
    /// Returns the task target for a branch, or 0 when the branch has none.
    /// </summary>
    public float GetTaskResourcesLimit(MatchItemParams.MatchBranches branch)
    {
        float value = 0;
        taskResourcesToCollect.TryGetValue(branch, out value);
        return value;
    }

    public int GetResourceMaxLimit(MatchItemParams.MatchBranches branch)
    {
        M3Tasks m3Tasks = GetM3LevelTasks();
        return (m3Tasks != null) ? m3Tasks.GetMaxToCollect(branch) : 0;
    }

    /// <summary>
    /// True when any branch other than Base and Universal has a positive target.
    /// </summary>
    public bool HasTasks()
    {
        bool hasTasks = false;
        foreach (var branch in Enum.GetValues(typeof(MatchItemParams.MatchBranches)))
        {
            if (((MatchItemParams.MatchBranches)branch) == MatchItemParams.MatchBranches.Base ||
                (MatchItemParams.MatchBranches)branch == MatchItemParams.MatchBranches.Universal)
            {
                continue;
            }
            float resTask = GetTaskResourcesLimit((MatchItemParams.MatchBranches)branch);
            if (resTask > 0)
            {
                hasTasks = true;
            }
        }
        return hasTasks;
    }

    /// <summary>
    /// True when every positive target is met. A branch with a target but no entry in
    /// collectedResources does not block, and a level without targets counts as accomplished.
    /// </summary>
    public bool IsTaskAccomplished()
    {
        bool taskAccomplished = true;
        foreach (var branch in Enum.GetValues(typeof(MatchItemParams.MatchBranches)))
        {
            if (((MatchItemParams.MatchBranches)branch) == MatchItemParams.MatchBranches.Base ||
                (MatchItemParams.MatchBranches)branch == MatchItemParams.MatchBranches.Universal)
            {
                continue;
            }
            float resTask = GetTaskResourcesLimit((MatchItemParams.MatchBranches)branch);
            if (resTask > 0)
            {
                if (collectedResources.ContainsKey((MatchItemParams.MatchBranches)branch) &&
                    (float)collectedResources[(MatchItemParams.MatchBranches)branch] < resTask)
                {
                    taskAccomplished = false;
                }
            }
        }
        return taskAccomplished;
    }

    /// <summary>
    /// The timer pauses and resumes only in timed levels, and it never resumes after the level has
    /// ended.
    /// </summary>
    public void PauseGameplay()
    {
        if ((matchTimer != null) && matchTimer.HasTimeout)
        {
            matchTimer.PauseTimer();
        }
    }

    public void UnpauseGameplay()
    {
        // The Tutorial1 event is sent on every unpause, timed level or not.
        EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);
        if ((matchTimer != null) && matchTimer.HasTimeout && !isLevelComplete)
        {
            matchTimer.ResumeTimer();
        }
    }

    /// <summary>
    /// Offers to buy energy unless the bar is already full. The dialog's confirm event reaches
    /// OnBuyEnergyRequest, and closing the dialog resumes the timer.
    /// </summary>
    private void RequestBuyEnergy()
    {
        if ((float)EnergyLevel >= energyBarMaxLevel)
        {
            return;
        }

        PauseGameplay();

        DialogActionConfirm dialog = DialogManager.Instance.GetDialog<DialogActionConfirm>();
        dialog.MessageID = "ID_BUY_ENERGY";
        TextUtils.TextTokenManager.GlobalInsance.SetToken("%ENERGY_TO_BUY%", GameData.Instance.M3BonusEnergyBuyAmout);
        TextUtils.TextTokenManager.GlobalInsance.SetToken("%ENERGY_COST%", GameData.Instance.M3BonusEnergyCost);
        TextUtils.TextTokenManager.GlobalInsance.SetToken("%COINS_BALANCE%", GamePlayer.Instance.Coins);
        dialog.ConfirmButtonTextId = "ID_OK";
        dialog.SendSimpleConfirmEvent = true;
        dialog.ConfirmEvent = SimpleEvents.M3BuyEnergyConfirmed;
        dialog.HideConfirmButton = false;
        dialog.Open(UnpauseGameplay);

        AudioManager.PlaySfx(m_requestBuyEnergyClip);
    }

    /// <summary>
    /// Same purchase offer when a bonus costs more than the current energy. CloseOnConfirm is off,
    /// so the dialog stays open until OnBuyEnergyRequest closes it after a purchase. On close, the
    /// bonus panel is deactivated if energy is still short.
    /// </summary>
    private void ShowDialogLowEnergy(M3BonusType.BonusType bonusType)
    {
        PauseGameplay();

        DialogActionConfirm dialog = DialogManager.Instance.GetDialog<DialogActionConfirm>();
        dialog.MessageID = "ID_NOT_ENOUGH_ENERGY";
        TextUtils.TextTokenManager.GlobalInsance.SetToken("%ENERGY_TO_BUY%", GameData.Instance.M3BonusEnergyBuyAmout);
        TextUtils.TextTokenManager.GlobalInsance.SetToken("%ENERGY_COST%", GameData.Instance.M3BonusEnergyCost);
        TextUtils.TextTokenManager.GlobalInsance.SetToken("%COINS_BALANCE%", GamePlayer.Instance.Coins);
        dialog.ConfirmButtonTextId = "ID_OK";
        dialog.SendSimpleConfirmEvent = true;
        dialog.ConfirmEvent = SimpleEvents.M3BuyEnergyConfirmed;
        dialog.CloseOnConfirm = false;
        dialog.HideConfirmButton = false;
        dialog.Open(() =>
        {
            if (!IsEnougBonusEnergy(bonusType))
            {
                EventManager.SendSimpleEvent(SimpleEvents.M3BonusDeactivateAll);
            }
            UnpauseGameplay();
        });
    }

    /// <summary>
    /// Spends coins for energy only when the balance covers the cost, and logs the spend to
    /// analytics.
    /// </summary>
    private bool PerformBuyEnergy()
    {
        if ((int)GamePlayer.Instance.Coins >= GameData.Instance.M3BonusEnergyCost)
        {
            GamePlayer.Instance.Coins -= (SInt)GameData.Instance.M3BonusEnergyCost;
			SendAnalyticsResourceSink("refill_energy", GameData.Instance.M3BonusEnergyCost);
            EnergyLevel += (SFloat)GameData.Instance.M3BonusEnergyBuyAmout;
            return true;
        }
        return false;
    }

    /// <summary>
    /// If coins fall short, the game's not-enough-coins flow runs, and the purchase is retried in
    /// its callback.
    /// </summary>
    private void OnBuyEnergyRequest()
    {
        Debug.Log("Buy energy");
        if (PerformBuyEnergy())
        {
            DialogActionConfirm dlg = DialogManager.Instance.GetDialog<DialogActionConfirm>();
            dlg.Close();
        }
        else
        {
            GameManager.Instance.HandleNotEnoughCoins(GameData.Instance.M3BonusEnergyCost, () =>
            {
                if (PerformBuyEnergy())
                {
                    DialogActionConfirm dlg = DialogManager.Instance.GetDialog<DialogActionConfirm>();
                    dlg.Close();
                }
            });
        }
    }

    private void ShowTasksAccomplishedMessage()
    {
        PauseGameplay();
        DialogTasksAccomplished dlg = DialogManager.Instance.GetDialog<DialogTasksAccomplished>();
        dlg.Open(UnpauseGameplay);
    }

    /// <summary>
    /// Probes random ground cells up to ten times the tile count plus one, then scans in order.
    /// With 20 tiles that is 202 random tries before the scan. It returns false at once when every
    /// ground cell holds an item.
    /// </summary>
    private bool FindRandomFreeTile(out int column, out int row)
    {
        column = -1;
        row = -1;
        if (mapGround.transform.GetChildCount() == mapItems.transform.GetChildCount())
        {
            return false;
        }

        int loop = 0;
        while (true)
        {
            int randomChooser = (int)nextRandomVal(mapGround.transform.GetChildCount());
            Tile nextTile = mapGround.transform.GetChild(randomChooser).GetComponent<Tile>();

            if (mapItems.TileAt(nextTile.Column, nextTile.Row) == null)
            {
                column = nextTile.Column;
                row = nextTile.Row;
                return true;
            }

            if (loop > mapGround.transform.GetChildCount() * 10)
            {
                foreach (Transform tileTransform in mapGround.transform)
                {
                    nextTile = tileTransform.GetComponent<Tile>();

                    if (mapItems.TileAt(nextTile.Column, nextTile.Row) == null)
                    {
                        column = nextTile.Column;
                        row = nextTile.Row;
                        return true;
                    }
                }
                return false;
            }
            ++loop;
        }
    }

    /// <summary>
    /// Spawns itemsPerStep random items after each placement, each on a free cell, popping in from
    /// zero scale and checked for merges like a placed item. Levels without a random-spawn root
    /// skip this.
    /// </summary>
    private void InsertRandomItems()
    {
        if (randomItemsRoot == null)
        {
            return;
        }

        // Random count objects chosen
        for (int i = 0; i < spawnCountInfo.itemsPerStep; ++i)
        {
            // The local variable shadows the field of the same name, so the player's drawn next
            // item is not touched.
            MatchThemUpCommon.MatchPrefabs nextItemObject = ChooseRandomObject(randomItemsRoot, spawnChildNextTurnProbabilityRange).Value;
            int column, row;
            if (FindRandomFreeTile(out column, out row))
            {
                GameObject newObject = InstantiateItem(nextItemObject, false);
                mapItems.AddTile(newObject.GetComponent<Tile>(), column, row);
                newObject.gameObject.transform.localScale = Vector3.zero;
                LeanTween.scale(newObject.gameObject, Vector3.one, 0.25f).setEase(LeanTweenType.easeInOutBack);
                if (!CheckItemConversion(newObject.GetComponent<Tile>()))
                {
                    IncreaseFailCounter();
                }
                else
                {
                    ResetFailCouner();
                }
            }
        }
    }

	/// <summary>
	/// Shows the conversion help dialog when it exists, with the timer paused while it is open.
	/// </summary>
	public void ShowConvertHelp()
	{
		DialogM3ConvertHelp dialog = DialogManager.Instance.GetDialog<DialogM3ConvertHelp>();
		if (dialog != null)
		{
			PauseGameplay();
			dialog.Open(UnpauseGameplay);
		}
	}

    /// <summary>
    /// Marks the tasks accomplished and sets each branch's collected amount to its target. The flag
    /// then completes the level as a win on the next Update.
    /// </summary>
    public void CheatWin()
    {
        m_isCheatWin = true;
        wasTasksAccomplished = true;
        foreach (var branch in Enum.GetValues(typeof(MatchItemParams.MatchBranches)))
        {
            if (((MatchItemParams.MatchBranches)branch) == MatchItemParams.MatchBranches.Base ||
                (MatchItemParams.MatchBranches)branch == MatchItemParams.MatchBranches.Universal)
            {
                continue;
            }
            if (!collectedResources.ContainsKey((MatchItemParams.MatchBranches)branch))
            {
                collectedResources.Add((MatchItemParams.MatchBranches)branch, (SFloat)0f);
            }
            collectedResources[(MatchItemParams.MatchBranches)branch] = (SFloat)GetTaskResourcesLimit((MatchItemParams.MatchBranches)branch);
        }
    }

    /// <summary>
    /// Surrendering costs a life only while tasks remain unfinished. Otherwise CompleteLevel takes
    /// the win path with the resources collected so far.
    /// </summary>
    public void Surrender()
    {
	    m_isSurrended = WillLoseLifeOnSurrener();

        PauseGameplay();
        CompleteLevel();
    }

    public bool WillLoseLifeOnSurrener()
    {
        if (HasTasks() && !wasTasksAccomplished)
        {
            return true;
        }

        return false;
    }

    #region private_methods

    /// <summary>
    /// Setting the items map recreates the temporary root as a sibling with the same position,
    /// rotation and scale, so merged tiles reparented into it keep their on-screen place.
    /// </summary>
    TileMapBase MapItems
    {
        get
        {
            return mapItems;
        }
        set
        {
            mapItems = value;
            if (mapItemsTempRoot != null)
            {
                Destroy(mapItemsTempRoot);
                mapItemsTempRoot = null;
            }
            
            mapItemsTempRoot = new GameObject("Temp map items root");
            mapItemsTempRoot.transform.parent = mapItems.transform.parent;
            mapItemsTempRoot.transform.position = mapItems.transform.position;
            mapItemsTempRoot.transform.rotation = mapItems.transform.rotation;
            mapItemsTempRoot.transform.localScale = mapItems.transform.localScale;
        }
    }

    private void PlaySfx(AudioClip clip)
    {
        AudioManager.PlaySfx(clip);
    }

	/// <summary>
	/// Sends the location end result to both analytics services. The item list holds positive
	/// counts of Ammo and of the listed groups, keyed by item id, with culture-invariant values.
	/// </summary>
	private void SendAnalyticsLevelEnd(string hcEndResult, GameAnalyticsSDK.GA_Progression.GAProgressionStatus gaEndResult, Dictionary<InventoryItemBase, int> collectedItems = null)
	{
		Dictionary<string, string> collectedItemsList = new Dictionary<string, string>();
		if (collectedItems != null)
		{
            HashSet<InventoryItemGroup> itemgroupsForSend = new HashSet<InventoryItemGroup>
			{
				InventoryItemGroup.Ammo,
				InventoryItemGroup.Drugs,
				InventoryItemGroup.Food,
				InventoryItemGroup.Premium,
				InventoryItemGroup.Vitamins,
				InventoryItemGroup.Weapon
			};

		    HashSet<InventoryItemId> itemIdsForSend = new HashSet<InventoryItemId>
            {
                InventoryItemId.Ammo
            };

			collectedItemsList = collectedItems.Where(i => (i.Value > 0) && (itemIdsForSend.Contains(i.Key.Id) || itemgroupsForSend.Contains(i.Key.Group))).ToDictionary(k => k.Key.Id.ToString(), v => v.Value.ToString(CultureInfo.InvariantCulture));
		}
		AnalyticsManager.Instance.Herocraft.LocationEndEvent(GameManager.Instance.CurrentLocation, hcEndResult, collectedItemsList);
		AnalyticsManager.Instance.GameAnalytics.LocationProgressionEvent(GameManager.Instance.CurrentLocation, gaEndResult);
	}

	/// <summary>
	/// Ammo earned on a win is reported to one service, and coins to both.
	/// </summary>
	private void SendAnalyticsResourcesLocationWin(Dictionary<InventoryItemBase, int> collectedItems)
	{
		foreach (var elem in collectedItems.Where(i => i.Value > 0))
		{
			switch (elem.Key.Id)
			{
				case InventoryItemId.Ammo:
					AnalyticsManager.Instance.GameAnalytics.ResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, GameData.ResourceCurrencies.Ammo, elem.Value, GameData.ResourceItemTypes.All, "location_win");
					break;

				case InventoryItemId.Coins:
					AnalyticsManager.Instance.Herocraft.ResourceEvent(HerocraftProvider.ResourceFlowTypes.Source, "location_win", GameData.ResourceCurrencies.Coins, elem.Value, GameManager.Instance.CurrentLocation);
					AnalyticsManager.Instance.GameAnalytics.ResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, GameData.ResourceCurrencies.Coins, elem.Value, GameData.ResourceItemTypes.All, "location_win");
					break;
			}
		}
	}

	private void SendAnalyticsResourceSink(string itemId, int coins)
	{
		AnalyticsManager.Instance.Herocraft.ResourceEvent(HerocraftProvider.ResourceFlowTypes.Sink, itemId, GameData.ResourceCurrencies.Coins, coins, GameManager.Instance.CurrentLocation);
		AnalyticsManager.Instance.GameAnalytics.ResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, GameData.ResourceCurrencies.Coins, coins, GameData.ResourceItemTypes.All, itemId);
	}

	/// <summary>
	/// Every bonus use adds progress to one achievement. Another unlocks once the number of
	/// distinct bonus types used in this level reaches its threshold.
	/// </summary>
	private void BonusUsedAchievementsTrack()
	{
		AchievementsManager.Instance.SyncAchievement(Achievements.Achievement04LuckyFinds, 1, AchievementsManager.Instance.AchievementsValues.Ach04BonusesApplied, "Achievement04BonusesApplied");
        if (m_appliedBonuses.Count >= AchievementsManager.Instance.AchievementsValues.Ach08BonusesApplied)
        {
		    AchievementsManager.Instance.SyncAchievement(Achievements.Achievement08QuickSearch);
        }
    }

	private void CoinsCollectedAchievementTrack(int coins)
	{
		AchievementsManager.Instance.SyncAchievement(Achievements.Achievement06LittleWealth, coins, AchievementsManager.Instance.AchievementsValues.Ach06CoinsCollected, "Achievement06CoinsCollected");
	}

	private void AmmoCollectedAchievementTrack(int ammo)
	{
		AchievementsManager.Instance.SyncAchievement(Achievements.Achievement07IncreasedAmmo, ammo, AchievementsManager.Instance.AchievementsValues.Ach07AmmoCollected, "Achievement07AmmoCollected");
	}

	/// <summary>
	/// Checked on every energy change, so the achievement unlocks as soon as energy reaches its
	/// threshold.
	/// </summary>
	private void EnergyEarnedAchievementTrack()
	{
		if ((float)EnergyLevel >= AchievementsManager.Instance.AchievementsValues.Ach03EnergyEarned)
		{
			AchievementsManager.Instance.SyncAchievement(Achievements.Achievement03LongSearch);
		}
	}

    #endregion

#region Vars

    /// <summary>
    /// Inactive copies of the starting maps made in Awake, which RestartLevel instantiates.
    /// </summary>
    private TileMapBase startSetMapItems;
    private TileMapBase startSetMapGround;

    /// <summary>
    /// Prices indexed by the BonusType value; SetBonusCost changes them at runtime.
    /// </summary>
    [HideInInspector]
    public float[] bonusPrices;

    // Items factory
    [HideInInspector]
	public GameObject[] itemPrefabs; 
    
	/// <summary>
	/// Parallel to itemPrefabs, used for large merges.
	/// </summary>
	[HideInInspector]
	public Sprite[] itemAlternativeSprites;

    [HideInInspector]
    public GameObject[] resourcesItemIcons;

    [SerializeField]
    private TileMapBase mapItems;

    [SerializeField]
    private TileMapBase mapGround;

    [SerializeField]
    private TileMapBase mapGroundBack;

    [SerializeField]
    private GameObject itemsRoot;

    /// <summary>
    /// Holds merged tiles while they animate out, outside the items map. It is rebuilt whenever the
    /// items map is replaced.
    /// </summary>
    private GameObject mapItemsTempRoot;
    /// <summary>
    /// Null when the level has no random-spawn tree, which turns off InsertRandomItems.
    /// </summary>
    private GameObject randomItemsRoot;

    /// <summary>
    /// Multiplies merge scores in AddHighscoresAndEnergy.
    /// </summary>
    [SerializeField]
    private float scoresCoefficient = 3.0f;

    /// <summary>
    /// Seconds the Clock bonus adds to the timer.
    /// </summary>
    [SerializeField]
    private float bonusTimeSconds = 30.0f;

    [SerializeField]
    private float energyBarMaxLevel;

    [SerializeField]
	private LeanTweenType m_tweenType = LeanTweenType.linear;

    [SerializeField]
    private float avatarAnimationDelaySeconds = 2f;

    [SerializeField]
    private GameObject nextItemIcon;

    // Next match item preview
    private GameObject nextItemPreviewOnMap;

    [SerializeField]
	private Sprite nextItemPreviewBackSprite;

    // Pocket section
    [SerializeField]
    private GameObject pocketItemIcon;

    [SerializeField]
    private AudioClip m_victoryClip;

    [SerializeField]
    private AudioClip m_defeatClip;

    [SerializeField]
    private AudioClip[] m_startClips;

    [SerializeField]
    private AudioClip m_finalItemMatchingClip;

    [SerializeField]
    private AudioClip m_requestBuyEnergyClip;

    public TutorialM3 tutorial;
    /// <summary>
    /// Set in Awake when a tutorial is assigned. A win then advances the stored map tutorial step.
    /// </summary>
    private bool tutor_flag;

    private MatchMenu m_matchMenu;

    private bool isLevelComplete = false;

    // Primary progress variables
    private MatchProbabilityParams[] defaultProbParams;
    private MatchTimer matchTimer;
    /// <summary>
    /// Collected amount per resource branch, restored by undo through SetGameStatistics.
    /// </summary>
    private Dictionary<MatchItemParams.MatchBranches, SFloat> collectedResources;
    private MatchItemParams.MatchBranches[] ressourceTypes;

    /// <summary>
    /// Amount added per collected top item, indexed by branch.
    /// </summary>
    [HideInInspector]
    public float[] resourcesPerItem;

    // Random "tree": next item that should be placed
    private float childNextTurnProbabilityRange = 0f;       // sum of probability of nodes in next state
    private float childConersionProbabilityRange = 0f;      // sum of probability of nodes in conversion state

    MatchThemUpCommon.MatchPrefabs? nextItemObject;
    private GameObject baseItemObject;
    MatchItemParams.MatchItemID baseItemId;

    /// <summary>
    /// Sized to the number of branches and filled in Start with each branch's highest-level prefab.
    /// </summary>
    private MatchItemParams[] topItemPrefabs = new MatchItemParams[Enum.GetNames(typeof(MatchItemParams.MatchBranches)).Length];

    // Pocket section
    MatchThemUpCommon.MatchPrefabs? pocketItemObject;
    /// <summary>
    /// When true, the next ground click places the pocket item instead of the next item.
    /// </summary>
    private bool pocketIsActive = false;

    // Animations
    [Header("Animation")]
    [SerializeField]
    private float m_itemAppearTime = 0.5f;
    [SerializeField]
    private float m_matchedItemAnimScale = 2.5f;
    [SerializeField]
	private float m_matchedItemAnimTime = 0.5f;
	[SerializeField]
	private float m_pickUpItemAnimSpeed = 15f;
	[SerializeField]
	private float m_crowBaredItemAnimMoveSpeed = 6f;
	[SerializeField]
	private float m_crowBaredItemAnimRotateTime = 1;
	[SerializeField]
	private float m_crowBaredItemAnimDegree = 360f;
	[SerializeField]
	private float m_explodedItemAnimMoveDistance = 6f;
	[SerializeField]
	private float m_explodedItemAnimSpeed = 8f;
	[SerializeField]
	private float m_explodedItemAnimRotateTime = 0.3f;
	[SerializeField]
	private float m_explodedItemAnimDegree = 360f;
    [SerializeField]
    private float m_draggingItemAnimScaleTime = 0.5f;
    [SerializeField]
    private float m_draggingItemAnimMinScale = 2f;
    [SerializeField]
    private float m_draggingItemAnimMaxScale = 3f;
    [SerializeField]
    private float m_draggingItemYOffset = 0.33f;
    [SerializeField]
    private float m_draggingItemOffsetDelay = 0.2f;
    [SerializeField]
    private float m_bonusAnimPressScale = 1.8f;
    [SerializeField]
    private float m_pocketItemActivatedAlpha = 0.7f;
    /// <summary>
    /// Group size from which a merged item uses its alternative sprite.
    /// </summary>
    public int altSpruteItemsCount = 4;
	public float bonusClockMoveTime = 0.25f;
	public float bonusClockScaleTime = 0.15f;
    public float bonusClockTimerScale = 1.5f;

    // Input
    private enum InputState
    {
        InputActiveItem,
        InputStateSelectedBonus,
        InputActiveBonus,
        InputBlocked
    }

    /// <summary>
    /// Placement is the default state. Bonus selection and the Telekinesis second tap move away
    /// from it, and both return here when they finish.
    /// </summary>
    private InputState inputState = InputState.InputActiveItem;

    /// <summary>
    /// Takes a column and row and returns true when the pending bonus completed there.
    /// </summary>
    private delegate bool MapTileModifier(int column, int row);
    private MapTileModifier bonusModifierDelegate;

    private M3BonusType selectedBonus;

    // Score
	private float hiscores = 0;
    private SFloat m_energyLevel;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    private static MatchThemUp m_instance;

    private Vector3 m_currentNextItemIconStartScale;
    private GameObject m_currentNextItemIcon;
    private Vector3 m_currentPocketItemIconStartScale;
    private float m_currentPocketItemIconStartAlpha;
    private GameObject m_currentPocketItemIcon;

    [SerializeField]
	private GameObject effectBoom;
	[SerializeField]
	private GameObject effectPshhh;
	[SerializeField]
	private GameObject effectUp;
	[SerializeField]
	private GameObject effectTelekinesisLooped;
	[SerializeField]
	private GameObject effectTelekinesisOnce;

	private GameObject effectTelekinesisLoopedInstace;

    /// <summary>
    /// One generator shared by every draw through nextRandomVal.
    /// </summary>
    private static System.Random random = new System.Random();

    /// <summary>
    /// Consecutive placements without a merge, driving the sad avatar.
    /// </summary>
    private int failedStepsCounter;

    /// <summary>
    /// Undo history; the constructor argument 16 is passed to UndoRedoStack.
    /// </summary>
    private UndoRedoStack undoRedoStack = new UndoRedoStack(16);

    /// <summary>
    /// Target per branch excluding Base and Universal, filled in Awake.
    /// </summary>
    private Dictionary<MatchItemParams.MatchBranches, float> taskResourcesToCollect;

    private float lastAvatarAnimationTime;

    [SerializeField]
    private CollectableM3ItemEffect m_collectableM3ItemEffectPrefab;

    [SerializeField]
    private GameObject m_tutorialFinalElementPrefab;

    [SerializeField]
    private TutorialM3Element.TutorialM3ElementData[] m_tutorialM3ElementsData;

    [SerializeField]
    private GameObject m_tutorialM3BonusClockPrefab;

    private GameObject m_tutorialM3BonusClock;

    private enum AvatarFaceAnimations
    {
        AnimSmile,
        AnimSad
    }

    /// <summary>
    /// Count of running Clock and Retort effects; above zero, TryApplyBonus refuses new bonuses.
    /// </summary>
    private int activeBonusEffectsNum;
    /// <summary>
    /// Set once tasks are first met, or by CheatWin. CompleteLevel and surrender use it to decide
    /// between failure and win.
    /// </summary>
    private bool wasTasksAccomplished;
    private bool m_isCheatWin;

    private bool m_isSurrended;

    /// <summary>
    /// Random-spawn settings and tree, null when the level has no random-spawn root.
    /// </summary>
    private M3RandomInsertSettings spawnCountInfo;
    private MatchProbabilityParams[] spawnProbParams;
    private float spawnChildNextTurnProbabilityRange = 0f;

    private TutorialM3 m_tutorialM3;

    private MatchSequenceParams m_matchSequenceParams;
    /// <summary>
    /// Distinct bonus types spent in this level, counted for an achievement.
    /// </summary>
    private HashSet<M3BonusType.BonusType> m_appliedBonuses;

    /// <summary>
    /// One planned Retort upgrade: the cell and the prefab that will replace its item.
    /// </summary>
    private class InstantiateItemInfo
    {
        public MatchThemUpCommon.MatchPrefabs prefabId;
        public int column = -1;
        public int row = -1;
    }

    /// <summary>
    /// A candidate merge: the template id and the flood-filled tiles that would merge with it.
    /// </summary>
    private struct ItemConversationInfo
    {
        public MatchItemParams.MatchItemID templateItemId;
        public List<Tile> items;
    }
#endregion
}
