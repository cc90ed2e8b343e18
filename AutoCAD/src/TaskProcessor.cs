/*
 * Runs tasks in order from a locked queue. AddTask may be called from engine callbacks, and it
 * ignores a task whose Id is already queued. Each Process call dequeues at most one task and runs
 * it against the given document outside the lock, so a long task does not block new additions. An
 * exception thrown by a task is stored in mException instead of being passed to the caller.
 */
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.Collections.Generic;

namespace AutoCAD
{
    public abstract class Task
    {
        public abstract void Execute(Document inDoc);

        public abstract string Id();
    }

    public class TaskProcessor
    {
        /// <summary>
        /// The lock is static, so it is shared by all TaskProcessor instances.
        /// </summary>
        private static readonly object mLocker = new object();

        private Exception mException;

        private Task mCurrentTask;

        private Queue<Task> mTaskQueue;

        public TaskProcessor()
        {
            mTaskQueue = new Queue<Task>();
        }

        public void AddTask(Task task)
        {
            lock (mLocker)
            {
                // Should not add a task twice...
                foreach (Task queuedTask in mTaskQueue)
                {
                    // Only queued tasks are checked; once a task is dequeued, a new task with the
                    // same Id can be queued again.
                    if (queuedTask.Id() == task.Id())
                    {
                        return;
                    }
                }

                mTaskQueue.Enqueue(task);
            }
        }

        public void Process(Document inDoc)
        {
            Task task = null;

            lock (mLocker)
            {
                if (mTaskQueue.Count > 0)
                {
                    // Only one task is taken per call, so draining the queue needs repeated
                    // Process calls.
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
            catch(Exception ex)
            {
                // The exception is stored, not rethrown, so the caller of Process never sees it.
                mException = ex;
            }
        }
    }
}
