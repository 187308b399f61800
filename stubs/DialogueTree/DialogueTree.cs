// Stands in for the dialogue-tree asset: a container walking a small graph of speech and choice nodes, with its events.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum DLGEvents
{
    OnDialogueStarted,
    OnActorSpeaking,
    OnDialogueOptions,
    OnDialogueFinished
}

public static class EventHandler
{
    private static readonly List<KeyValuePair<MonoBehaviour, string>> s_subscribers = new List<KeyValuePair<MonoBehaviour, string>>();

    public static void Subscribe(MonoBehaviour subscriber, Enum eventName)
    {
        var entry = new KeyValuePair<MonoBehaviour, string>(subscriber, eventName.ToString());
        if (!s_subscribers.Contains(entry))
            s_subscribers.Add(entry);
    }

    // Calls each live subscriber's method named like the event.
    internal static void Dispatch(Enum eventName, object info)
    {
        s_subscribers.RemoveAll(s => s.Key == null);
        foreach (var entry in s_subscribers.ToArray())
        {
            if (entry.Value != eventName.ToString() || entry.Key == null)
                continue;
            MethodInfo method = entry.Key.GetType().GetMethod(entry.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
                method.Invoke(entry.Key, method.GetParameters().Length == 1 ? new[] { info } : null);
        }
    }
}

[Serializable]
public class Statement
{
    public string text;
    public string meta;

    public Statement(string text, string meta = "")
    {
        this.text = text;
        this.meta = meta;
    }
}

public class DialogueActor : MonoBehaviour
{
    public string actorName;
}

public class DialogueSpeechInfo
{
    public DialogueActor actor;
    public Statement statement;
    public Action DoneSpeaking;
}

public class DialogueOptionsInfo
{
    public Dictionary<Statement, int> finalOptions = new Dictionary<Statement, int>();
    public float availableTime;
    public Action<int> SelectOption;
}

[Serializable]
public abstract class DialogueNode
{
}

// An actor says a statement, then the node at index next follows (-1 ends the dialogue).
[Serializable]
public class SpeechNode : DialogueNode
{
    public string actorName;
    public Statement statement;
    public int next;

    public SpeechNode(string actorName, Statement statement, int next)
    {
        this.actorName = actorName;
        this.statement = statement;
        this.next = next;
    }
}

[Serializable]
public class DialogueChoice
{
    public Statement statement;
    public int next;

    public DialogueChoice(Statement statement, int next)
    {
        this.statement = statement;
        this.next = next;
    }
}

// The player picks one statement; its next node follows (-1 ends the dialogue).
[Serializable]
public class ChoiceNode : DialogueNode
{
    public List<DialogueChoice> choices = new List<DialogueChoice>();
    public float availableTime;
}

public class DialogueTreeContainer : MonoBehaviour
{
    public List<DialogueNode> nodes = new List<DialogueNode>();

    private Action m_onFinish;
    private int m_run;

    public void StartGraph(Action onFinish)
    {
        m_onFinish = onFinish;
        int run = ++m_run;
        EventHandler.Dispatch(DLGEvents.OnDialogueStarted, this);
        Enter(0, run);
    }

    private void Enter(int index, int run)
    {
        if (run != m_run)
            return;
        if (index < 0 || index >= nodes.Count)
        {
            m_run++;
            EventHandler.Dispatch(DLGEvents.OnDialogueFinished, this);
            if (m_onFinish != null)
                m_onFinish();
            return;
        }
        bool left = false;
        var speech = nodes[index] as SpeechNode;
        if (speech != null)
        {
            DialogueActor actor = FindActor(speech.actorName);
            // In this stub a missing actor only logs an error, and its line is skipped so the
            // dialogue goes on at that node's next.
            if (actor == null)
            {
                Debug.LogError("Dialogue actor not found: " + speech.actorName);
                Enter(speech.next, run);
                return;
            }
            var info = new DialogueSpeechInfo { actor = actor, statement = speech.statement };
            info.DoneSpeaking = () =>
            {
                if (left)
                    return;
                left = true;
                Enter(speech.next, run);
            };
            EventHandler.Dispatch(DLGEvents.OnActorSpeaking, info);
            return;
        }
        var choice = (ChoiceNode)nodes[index];
        // This stub only hands availableTime on and starts no timer, so a choice ends only when
        // SelectOption is called.
        var options = new DialogueOptionsInfo { availableTime = choice.availableTime };
        for (int i = 0; i < choice.choices.Count; i++)
            options.finalOptions.Add(choice.choices[i].statement, i);
        options.SelectOption = i =>
        {
            if (left)
                return;
            left = true;
            Enter(choice.choices[i].next, run);
        };
        EventHandler.Dispatch(DLGEvents.OnDialogueOptions, options);
    }

    private static DialogueActor FindActor(string actorName)
    {
        foreach (DialogueActor actor in FindObjectsOfType<DialogueActor>())
        {
            if (actor.actorName == actorName)
                return actor;
        }
        return null;
    }
}
