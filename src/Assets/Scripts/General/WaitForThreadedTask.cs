using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// 在线程中执行任务, 协程等待其完成
/// </summary>
public class WaitForThreadedTask : CustomYieldInstruction
{
    volatile bool IsDone;

    public WaitForThreadedTask(Action task, System.Threading.ThreadPriority priority = System.Threading.ThreadPriority.Normal)
    {
        Thread thread = new Thread(() =>
        {
            try
            {
                task();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            IsDone = true;
        });
        thread.IsBackground = true;
        thread.Priority = priority;
        thread.Start();
    }

    public override bool keepWaiting
    {
        get { return !IsDone; }
    }
}
