using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;

namespace VelbeRex.Revit.Addin
{
    /// <summary>
    /// Unit of work run on the Revit Idling event. Id must be equal for requests that should not be
    /// queued twice; OnFailure answers the engine signal of a task that cannot run or that throws.
    /// </summary>
    public abstract class Task
    {
        public abstract void Execute(UIApplication uiApp);
        public abstract string Id();
        public abstract string Name();
        public abstract void OnFailure(string msg);
    }

    public class TaskProcessor
    {
        /// <summary>
        /// The lock is static, so every TaskProcessor instance shares it.
        /// </summary>
        private static readonly object mLocker = new object();
        private Queue<Task> mTaskQueue = new Queue<Task>();

        /// <summary>
        /// Called from the engine threads. A task whose id is already waiting is dropped; its signal
        /// is answered at once, with no error since the waiting task does the same work, so the
        /// engine does not wait for it.
        /// </summary>
        public void AddTask(Task task)
        {
            lock (mLocker)
            {
                foreach (Task queuedTask in mTaskQueue)
                {
                    if (queuedTask.Id() == task.Id())
                    {
                        task.OnFailure("");
                        return;
                    }
                }
                mTaskQueue.Enqueue(task);
            }
        }

        /// <summary>
        /// Runs at most one task per Idling tick. Only the dequeue is locked, so the engine can add
        /// tasks while one runs. A task that throws gets OnFailure with the error, which answers its
        /// signal, and the error is logged.
        /// </summary>
        public void Process(UIApplication uiApp)
        {
            Task task = null;
            lock (mLocker)
            {
                if (mTaskQueue.Count > 0)
                {
                    task = mTaskQueue.Dequeue();
                }
            }
            if (task == null)
                return;
            try
            {
                task.Execute(uiApp);
            }
            catch (Exception ex)
            {
                task.OnFailure(ex.Message);
                if (GlobalApplication.sBacEngineMgr != null)
                    GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kError, String.Format(RennoTor.Resources.ErrorDuringTaskExecution, task.Name()) + "\r\n" + ex.Message);
            }
        }
    }
}
