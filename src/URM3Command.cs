/*
 * Undo/redo commands for match-3 editing. Each command keeps a history index and a root object
 * parented under a shared static history root. When no root is passed in, the command creates an
 * inactive root of its own and destroys it on Dispose. The subclasses store the state before an
 * edit in their constructor and the state after it through SetNextState, and Undo and Redo hand
 * the stored state to a delegate supplied by the caller. URM3CommandComplex groups named
 * subcommands under one history step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static MatchItemParams;

/// <summary>
/// Base class for undoredo command.
/// </summary>
abstract class URM3CommandBase : UndoRedoCommand
{
    /// <summary>
    /// Shared by all commands; HistoryRoot should be set before commands are created so their roots
    /// and copies are placed under it.
    /// </summary>
    protected static Transform historyRootTransform;
    /// <summary>
    /// Next automatic index: each command created with a negative index takes it and increments it,
    /// e.g. three such commands get 0, 1 and 2.
    /// </summary>
    private static int historyLastIndex = 0;
    protected int historyIndex;

    protected GameObject commandRootObject;
    /// <summary>
    /// True only when the constructor created the root, so Dispose destroys only roots it created
    /// and never one the caller passed in.
    /// </summary>
    private bool isCommandObjectOwner = false;

    public URM3CommandBase(GameObject newCommandRootObject, int newHistoryIndex)
    {
        if (newHistoryIndex < 0)
        {
            newHistoryIndex = URM3CommandBase.historyLastIndex;
            URM3CommandBase.historyLastIndex++;
        }
        historyIndex = newHistoryIndex;

        if (newCommandRootObject == null)
        {
            isCommandObjectOwner = true;
            newCommandRootObject = new GameObject("HsitoryStep" + historyIndex.ToString());
            // Kept inactive, so everything parented under it stays inactive in the hierarchy.
            newCommandRootObject.SetActive(false);
        }

        commandRootObject = newCommandRootObject;
        commandRootObject.transform.parent = historyRootTransform;
    }

    /// <summary>
    /// Set history parent transform for all commands
    /// </summary>
    public static Transform HistoryRoot
    {
        get
        {
            return URM3CommandBase.historyRootTransform;
        }
        set
        {
            // Assigning the same root again does nothing.
            if (value.Equals(URM3CommandBase.historyRootTransform))
            {
                return;
            }
            if (URM3CommandBase.historyRootTransform != null)
            {
                // GetComponentsInChildren returns every descendant, including inactive ones and
                // the root itself, so the parent check moves only direct children, and they carry
                // their own subtrees with them.
                Transform[] childList = URM3CommandBase.historyRootTransform.GetComponentsInChildren<Transform>(true);
                foreach (Transform child in childList)
                {
                    if (child.parent == URM3CommandBase.historyRootTransform)
                    {
                        child.parent = value;
                    }
                }
            }
            URM3CommandBase.historyRootTransform = value;
        }
    }

    public override void Dispose()
    {
        if (isCommandObjectOwner)
        {
            // Destroying the root also destroys any history copies parented under it.
            GameObject.DestroyImmediate(commandRootObject);
        }
    }
}

/// <summary>
/// Short description: Undo changing game settings :)
/// </summary>
class URM3CommandGameSettings : URM3CommandBase
{
    public delegate void SetGameStatistics(M3GameStatistics gameStatistics);

    private M3GameStatistics undoStatistics;
    private M3GameStatistics redoStatistics;
    private SetGameStatistics setGameStatistics;

    public URM3CommandGameSettings(GameObject newCommandRootObject, int newHistoryIndex,
        M3GameStatistics gameStatistics, SetGameStatistics setGameStatistics) : base(newCommandRootObject, newHistoryIndex)
    {
        this.setGameStatistics = setGameStatistics;
        // The snapshot from before the change; redoStatistics stays null until SetNextState is
        // called.
        undoStatistics = gameStatistics;
    }

    /// <summary>
    /// Chains to the main constructor with no root and index -1, so the command gets a root of its
    /// own and the next automatic index.
    /// </summary>
    public URM3CommandGameSettings(M3GameStatistics gameStatistics, SetGameStatistics setGameStatistics)
        : this(null, -1, gameStatistics, setGameStatistics)
    {
        this.setGameStatistics = setGameStatistics;
        undoStatistics = gameStatistics;
    }

    public void SetNextState(M3GameStatistics gameStatistics)
    {
        redoStatistics = gameStatistics;
    }

    public override void Undo()
    {
        // Passes the stored snapshot to the delegate as it is; the caller applies it, e.g. through
        // RestoreStatistics.
        setGameStatistics(undoStatistics);
    }

    public override void Redo()
    {
        // Passes null if SetNextState was never called.
        setGameStatistics(redoStatistics);
    }

    public override void Dispose()
    {
        base.Dispose();
    }
}

/// <summary>
/// Short description: It is a undo/redo command for editor game objects e.g. map, item, obstacle.
/// </summary>
class URM3CommandModifyGameObject : URM3CommandBase
{
    public delegate void SetAndRemovePrevDelegate(GameObject gameObject);

    private Transform gameObjectParent;
    private string gameObjectName;
    private SetAndRemovePrevDelegate setAndRemovePrev;
    private GameObject undoCopy;
    private GameObject redoCopy;

    public URM3CommandModifyGameObject(GameObject newCommandRootObject, int newHistoryIndex,
        Transform parent, string objectName, GameObject curState, SetAndRemovePrevDelegate setGameObjectDelegate)
        : base(newCommandRootObject, newHistoryIndex)
    {
        this.gameObjectParent = parent;
        if (curState != null)
        {
            // Stores an inactive clone, so later edits to the live object do not change the undo
            // state; the clone goes under the command root only when a history root exists.
            undoCopy = GameObject.Instantiate(curState);
            undoCopy.SetActive(false);
            if (URM3CommandBase.historyRootTransform != null)
            {
                undoCopy.transform.parent = commandRootObject.transform;
            }
        }
        // Stays null until SetNextState gets a non-null state; Redo then passes null to
        // setAndRemovePrev and places nothing.
        this.redoCopy = null;

        this.gameObjectName = objectName;
        this.setAndRemovePrev = setGameObjectDelegate;
    }

    public URM3CommandModifyGameObject(Transform parent, string objectName, GameObject curState, SetAndRemovePrevDelegate setGameObjectDelegate) :
        this(null, -1, parent, objectName, curState, setGameObjectDelegate)
    {
    }

    public void SetNextState(GameObject nextState)
    {
        if (nextState != null)
        {
            // Clones the next state the same way as the undo copy, so later edits to the live
            // object leave it unchanged.
            redoCopy = GameObject.Instantiate(nextState);
            redoCopy.SetActive(false);
            if (URM3CommandBase.historyRootTransform != null)
            {
                redoCopy.transform.parent = commandRootObject.transform;
            }
        }
    }

    private void Execute(GameObject obj)
    {
        GameObject gameObject = null;
        if (obj != null)
        {
            // Clones the stored copy again so the history copy survives repeated undo and redo;
            // the clone starts inactive because its source is inactive.
            gameObject = GameObject.Instantiate(obj);
        }

        // The delegate runs before the new object is renamed, activated and parented, and it
        // receives null when there is no stored state.
        setAndRemovePrev(gameObject);

        if (gameObject != null)
        {
            if (gameObjectName != null)
            {
                // Restores the given name, since Instantiate adds a "(Clone)" suffix.
                gameObject.name = gameObjectName;
            }
            gameObject.SetActive(true);
            gameObject.transform.parent = gameObjectParent;
        }
    }

    public override void Undo()
    {
        Execute(undoCopy);
    }

    public override void Redo()
    {
        Execute(redoCopy);
    }

    public override void Dispose()
    {
        base.Dispose();
        GameObject.DestroyImmediate(undoCopy);
        GameObject.DestroyImmediate(redoCopy);
    }
}

/// <summary>
/// Short description: It is a undo/redo command for match3 tiles (changing of inscription icon type).
/// </summary>
class URM3CommandModifyMatchPrefab : URM3CommandBase
{
    private Action<MatchThemUpCommon.MatchPrefabs?> m_actionMatchPrefab;
    private MatchThemUpCommon.MatchPrefabs? undoCopy;
    private MatchThemUpCommon.MatchPrefabs? redoCopy;

    public URM3CommandModifyMatchPrefab(GameObject newCommandRootObject, int newHistoryIndex,
        MatchThemUpCommon.MatchPrefabs? curState, Action<MatchThemUpCommon.MatchPrefabs?> actionMatchPrefab)
        : base(newCommandRootObject, newHistoryIndex)
    {
        // A null current state leaves undoCopy null, so Undo passes null to the action.
        if (curState.HasValue)
        {
            undoCopy = curState;
        }
        this.redoCopy = null;

        m_actionMatchPrefab = actionMatchPrefab;
    }

    public URM3CommandModifyMatchPrefab(MatchThemUpCommon.MatchPrefabs? curState, Action<MatchThemUpCommon.MatchPrefabs?> actionMatchPrefab) :
        this(null, -1, curState, actionMatchPrefab)
    {
    }

    public void SetNextState(MatchThemUpCommon.MatchPrefabs? nextState)
    {
        // A null next state leaves redoCopy as it was, so it stays null unless set.
        if (nextState.HasValue) {
            redoCopy = nextState;
        }
    }

    private void Execute(MatchThemUpCommon.MatchPrefabs? obj)
    {
        m_actionMatchPrefab(obj);
    }

    public override void Undo()
    {
        Execute(undoCopy);
    }

    public override void Redo()
    {
        Execute(redoCopy);
    }
}

class URM3CommandComplex : URM3CommandBase
{
    /// <summary>
    /// Keyed by name, so adding two subcommands with the same name throws; Undo and Redo both run
    /// them in dictionary order, which is not guaranteed to be insertion order, and Undo does not
    /// reverse it.
    /// </summary>
    private Dictionary<string, URM3CommandBase> commands = new Dictionary<string, URM3CommandBase>();

    /// <summary>
    /// Always creates its own root and takes the next automatic index; both are exposed below and
    /// can be passed to subcommand constructors.
    /// </summary>
    public URM3CommandComplex() : base(null, -1)
    {
    }

    public int HistoryIndex
    {
        get
        {
            return this.historyIndex;
        }
    }

    public GameObject CommandRootObject
    {
        get
        {
            return this.commandRootObject;
        }
    }

    public override void Undo()
    {
        foreach (URM3CommandBase command in commands.Values)
        {
            command.Undo();
        }
    }

    public override void Redo()
    {
        foreach (URM3CommandBase command in commands.Values)
        {
            command.Redo();
        }
    }

    public override void Dispose()
    {
        foreach (URM3CommandBase command in commands.Values)
        {
            command.Dispose();
        }
        // Subcommands are disposed before the group's own root is destroyed.
        base.Dispose();
    }

    public void AddCommand(URM3CommandBase command, string commandName)
    {
        commands.Add(commandName, command);
    }

    public URM3CommandBase GetByName(string commandName)
    {
        // Throws KeyNotFoundException for an unknown name.
        return commands[commandName];
    }
}
