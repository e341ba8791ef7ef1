using System;
using Telsavex.ADOM.Common.Helpers;
using Telsavex.Adom.CommonTypes.DownloadAndRun;

namespace Telsavex.ADOM.Common.Communication.CommonTypes
{
    /// <summary>
    /// Represents a DownloadAndRun task entry
    /// </summary>	
    [Serializable]
    public class DownloadAndRunTaskInfo
    {
        private string id;
        private DownloadAndRunTaskStatus status;
        private DownloadAndRunTask task;

        public DownloadAndRunTaskInfo(DownloadAndRunTask task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }

            // Id is copied once; assigning Task later does not change Id.
            this.id = task.Id;
            this.task = task;
            this.status = new DownloadAndRunTaskStatus();
        }

 
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public DownloadAndRunTaskStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        public DownloadAndRunTask Task
        {
            get { return task; }
            set { task = value; }
        }

        /// <summary>
        /// Indicates if the task is completed or not
        /// </summary>
        public bool IsTaskCompleted
        {
            get
            {
                // A disabled subtask counts as completed, so a task with all three subtasks
                // disabled is complete at once.
                return RunSubtaskCompleted && DownloadSubtaskCompleted && DeleteSubtaskCompleted;
            }
        }

        /// <summary>
        /// Indicates if the download subtask is completed or not 
        /// </summary>
        public bool DownloadSubtaskCompleted
        {
            get
            {
                // These getters require both Task and Status to be non-null; the setters do not
                // check for null.
                return Task.DownloadEnabled == false || (Status.Downloaded == DownloadAndRunSubTaskStatus.Finished);
            }
        }

        /// <summary>
        /// Indicates if the run subtask is completed or not 
        /// </summary>
        public bool RunSubtaskCompleted
        {
            get
            {
                return Task.RunEnabled == false || (Status.Run == DownloadAndRunSubTaskStatus.Finished);
            }
        }

        /// <summary>
        /// Indicates if the delete subtask is completed or not 
        /// </summary>
        public bool DeleteSubtaskCompleted
        {
            get
            {
                return Task.DeleteEnabled == false || (Status.Deleted == DownloadAndRunSubTaskStatus.Finished);

            }
        }

        /// <summary>
        /// Indicates if any subtask is ready to execute
        /// </summary>
        public bool HasSubTasksToExecute
        {
            get
            {
                // True as soon as any one subtask is ready, even if the others are still waiting
                // for their time.
                return CanExecuteDownload || CanExecuteRun || CanExecuteDelete;
            }
        }

        /// <summary>
        /// Indicates if the download subtask is ready to execute or not 
        /// </summary>
        public bool CanExecuteDownload
        {
            get
            {
                // A download with no time set is ready at once; with a time set, it is ready once
                // that time is reached.
                return Status.Downloaded != DownloadAndRunSubTaskStatus.Finished
                    && Task.DownloadEnabled && ShouldRun(Task.DownloadTime);
            }
        }

        /// <summary>
        /// Indicates if the run subtask is ready to execute or not 
        /// </summary>
        public bool CanExecuteRun
        {
            get
            {
                return Task.RunEnabled && Status.Run != DownloadAndRunSubTaskStatus.Finished
                    && ShouldRun(Task.RunTime);
            }
        }

        /// <summary>
        /// Indicates if the delete subtask is ready to execute or not 
        /// </summary>
        public bool CanExecuteDelete
        {
            get
            {
                // Delete has no time check and does not wait for download or run, so it can be
                // ready before either has finished.
                return (Task.DeleteEnabled && Status.Deleted != DownloadAndRunSubTaskStatus.Finished);
            }
        }

        /// <summary>
        ///  Indicates if a date is null or the time has passed
        /// </summary>
        /// <returns>true if time has arrived or date is null</returns>
        private static bool ShouldRun(DateTime? time)
        {
            if (time.HasValue)
            {
                // Compared with DateTime.Now, so stored times are read as local clock times; an
                // equal time counts as due.
                return time <= DateTime.Now;
            }

            return true;
        }
    }
}
