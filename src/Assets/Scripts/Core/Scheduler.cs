using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A call waiting in the Scheduler.
/// </summary>
public class SchedulerTask
{
    public Component Owner { get; private set; }
    public Action Action { get; private set; }
    public float TimeLeft { get; set; }

    public SchedulerTask(Component owner, Action action, float delay)
    {
        Owner = owner;
        Action = action;
        TimeLeft = delay;
    }
}

/// <summary>
/// Calls methods after a delay of game time, as long as their owner still exists.
/// </summary>
public class Scheduler : SingletonMonoBehaviour<Scheduler>
{
    #region Private Fields

    private readonly List<SchedulerTask> tasks = new List<SchedulerTask>();

    #endregion Private Fields

    #region Public Methods

    /// <summary>
    /// Calls action after delay seconds of scaled time; skipped once owner is destroyed.
    /// </summary>
    public SchedulerTask CallMethodWithDelay(Component owner, Action action, float delay)
    {
        SchedulerTask task = new SchedulerTask(owner, action, delay);
        tasks.Add(task);
        return task;
    }

    /// <summary>
    /// Removes every waiting call of action made by owner.
    /// </summary>
    public void UnscheduleMethod(Component owner, Action action)
    {
        tasks.RemoveAll(task => task.Owner == owner && task.Action == action);
    }

    #endregion Public Methods

    #region Unity Methods

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        List<SchedulerTask> dueTasks = new List<SchedulerTask>();
        foreach (SchedulerTask task in tasks)
        {
            task.TimeLeft -= deltaTime;
            if (task.TimeLeft <= 0f)
            {
                dueTasks.Add(task);
            }
        }

        // Calls scheduled by these actions wait for the next frame.
        foreach (SchedulerTask task in dueTasks)
        {
            if (!tasks.Remove(task))
            {
                continue;
            }
            if (task.Owner != null && task.Action != null)
            {
                task.Action();
            }
        }
    }

    #endregion Unity Methods
}
