using System;
using System.Collections.Generic;

/// <summary>
/// One reversible change.
/// </summary>
public abstract class UndoRedoCommand : IDisposable
{
    public virtual void Undo()
    {
    }

    public virtual void Redo()
    {
    }

    public virtual void Dispose()
    {
    }
}

/// <summary>
/// A bounded history of save states, each a list of commands. When a new state would exceed the
/// capacity, the oldest state is dropped and its commands are disposed.
/// </summary>
public class UndoRedoStack
{
    private readonly int m_capacity;
    private readonly List<List<UndoRedoCommand>> m_states = new List<List<UndoRedoCommand>>();

    public UndoRedoStack(int capacity)
    {
        m_capacity = Math.Max(1, capacity);
    }

    public void CreateNextSaveState()
    {
        m_states.Add(new List<UndoRedoCommand>());
        while (m_states.Count > m_capacity)
        {
            foreach (UndoRedoCommand command in m_states[0])
            {
                command.Dispose();
            }
            m_states.RemoveAt(0);
        }
    }

    public void AddCommand(UndoRedoCommand command)
    {
        if (m_states.Count == 0)
        {
            CreateNextSaveState();
        }
        m_states[m_states.Count - 1].Add(command);
    }
}
