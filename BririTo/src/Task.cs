/*
 * Runs engine requests one at a time. Each Task has an Execute that works on a document and an Id
 * used to drop duplicates. TaskProcessor keeps the tasks in a first-in, first-out queue guarded by
 * a lock, so AddTask can be called while Process is dequeuing.
 */
using System;
using System.Collections.Generic;

namespace BririTo
{
    public abstract class Task
    {
        public abstract void Execute(Rhino.RhinoDoc inDoc);
        public abstract string Id();
    }
    public class TaskProcessor
    {
        Exception mException;
        Task mCurrentTask;
        Queue<Task> mTaskQueue;
        public TaskProcessor()
        {
            mTaskQueue = new Queue<Task>();
        }
        /// <summary>
        /// Static, so every TaskProcessor instance shares this one lock even though each has its
        /// own queue.
        /// </summary>
        static readonly object mLocker = new object();
        public void AddTask(Task task)
        {
            lock (mLocker)
            {
                // avoid duplicate task
                foreach (Task t in mTaskQueue)
                {
                    if (t.Id() == task.Id())
                        return;
                }
                mTaskQueue.Enqueue(task);
            }
        }
        public void Process(Rhino.RhinoDoc inDoc)
        {
            // Each call takes at most one task and runs it outside the lock, so new tasks can be
            // queued while Execute runs.
            Task task = null;
            lock (mLocker)
            {
                if (mTaskQueue.Count > 0)
                {
                    task = mTaskQueue.Dequeue();
                }
            }
            try
            {
                if (task != null)
                {
                    mException = null;
                    mCurrentTask = task;
                    task.Execute(inDoc);
                    mCurrentTask = null;
                }
            }
            catch (Exception ex)
            {
                // The failure is kept in mException and rethrown to the caller, and mCurrentTask
                // still refers to the failed task.
                mException = ex;
                throw;
            }
        }
    }
}
