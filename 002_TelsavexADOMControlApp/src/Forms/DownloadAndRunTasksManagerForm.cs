/*
 * Shows the download-and-run tasks reported by the communication service and lets the user pick
 * which download, run and delete steps to perform for each, then performs them on a background
 * worker. LoadTasks wraps each task in a TaskInfoDesiredStatusCouple and binds the list. Selecting
 * a task fills the read-only initial-status boxes and the editable desired-status boxes. Clicking
 * Run collects the couples whose desired status differs from their current one and hands them to
 * the worker. The worker reports the last attempted step back to RunWorkerCompleted, which may
 * restart the worker with the tasks that were not reached.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Telsavex.Adom.ControlApp.Settings;
using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Telsavex.ADOM.Common;
using Telsavex.Adom.ControlApp.Helpers;
using Telsavex.ADOM.ControlApp.Helpers;
using Telsavex.Adom.CommonTypes.DownloadAndRun;
using System.ComponentModel;

namespace Telsavex.Adom.ControlApp.Forms
{
	internal partial class DownloadAndRunTasksManagerForm : AdomForm
	{
		#region TaskInfoDesiredStatusCouple class
		/// <summary>
		/// Contains a task and its desired status. Can be used for display/editin purposes.
		/// </summary>
		class TaskInfoDesiredStatusCouple
		{
			public DownloadAndRunTaskInfo TaskInfo;
			public DownloadAndRunTaskStatus DesiredStatus;

			/// <summary>
			/// Readonly. Returns the Id of the task in TaskInfo
			/// </summary>
			public string TaskID { get { return TaskInfo.Id; } }
			/// <summary>
			/// The desired status starts as a copy of the current sub-statuses, and each
			/// sub-operation the task enables is raised to Success. For example, a task with
			/// DownloadEnabled and RunEnabled whose status is Downloaded=Success, Run=NotPerformed
			/// gets a desired Run=Success, so only the run step differs.
			/// </summary>
			public TaskInfoDesiredStatusCouple(DownloadAndRunTaskInfo task)
			{
				TaskInfo = task;

				// When Status is null, DesiredStatus is not assigned here.
				if (TaskInfo.Status != null)
				{
					// TaskInfo.Status can be null only if we are actualy testing the service (to check for compatibility)
					// and the service does not provide statuses for missing tasks.
					DownloadAndRunSubTaskStatus desiredRunStatus = task.Status.Run;
					if (task.Task.RunEnabled)
						desiredRunStatus = DownloadAndRunSubTaskStatus.Success;

					DownloadAndRunSubTaskStatus desiredDownloadStatus = task.Status.Downloaded;
					if (task.Task.DownloadEnabled)
						desiredDownloadStatus = DownloadAndRunSubTaskStatus.Success;

					DownloadAndRunSubTaskStatus desiredDeleteStatus = task.Status.Deleted;
					if (task.Task.DeleteEnabled)
						desiredDeleteStatus = DownloadAndRunSubTaskStatus.Success;

					DesiredStatus = new DownloadAndRunTaskStatus(desiredRunStatus, desiredDownloadStatus, desiredDeleteStatus);
				}
			}
		}
		#endregion //TaskInfoStatusCouple

		/// <summary>
		/// Guards the static expectingRestart flag, which the worker thread writes and the UI
		/// thread reads.
		/// </summary>
		private static readonly object expectingRestartLock = new object();

		#region SelectTaskDelegate/SelectTask
		/// <summary>
		/// A delegate used to refer to SelectTask method.
		/// </summary>
		/// <param name="taskToSelect">The TaskInfoStatusCouple to be selected in the list.</param>
		private delegate void SelectTaskDelegate(TaskInfoDesiredStatusCouple taskToSelect);
		#endregion //SelectTaskDelegate/SelectTask

		/// <summary>
		/// While true, chkDesire_CheckedChanged does not copy the checkbox states into the selected
		/// task's desired status.
		/// </summary>
		private bool suppressDesireCheckboxChanges;




		#region WorkerResult class
		/// <summary>
		/// Carries the outcome of the last step the worker attempted. TasksToRun is the list of
		/// couples the worker has not yet started.
		/// </summary>
		private class WorkerResult
		{
			public readonly DownloadAndRunTaskInfo Task;
			public readonly DownloadAndRunTaskError Error;
			public readonly List<TaskInfoDesiredStatusCouple> TasksToRun;
			public WorkerResult(DownloadAndRunTaskInfo task, DownloadAndRunTaskError error, List<TaskInfoDesiredStatusCouple> tasksToRun)
			{
				Task = task;
				Error = error;
				TasksToRun = tasksToRun;
			}
		}
		#endregion //WorkerResult class

		#region Constructor
		public DownloadAndRunTasksManagerForm()
		{
			InitializeComponent();
		}
		#endregion //Constructor

		#region Form event handlers

		private void DownloadAndRunTasksManagerForm_Load(object sender, EventArgs e)
		{
			LoadTasks();
		}

		/// <summary>
		/// Both status panels are refreshed on every selection change, including selections made by
		/// SelectTask from the worker.
		/// </summary>
		private void listTasks_SelectedIndexChanged(object sender, EventArgs e)
		{
			TaskInfoDesiredStatusCouple selectedTask = listTasks.SelectedItem as TaskInfoDesiredStatusCouple;
			btnMoreInfo.Enabled = selectedTask != null;
			if (selectedTask != null)
			{
				DisplayInialTaskStatus(selectedTask.TaskInfo.Status);
				DisplayDesiredTaskStatus(selectedTask.TaskInfo, selectedTask.DesiredStatus);
			}
		}

		/// <summary>
		/// Both chkDesireToDownload, chkDesireToRun and chkDesireToDelete are wired to this event handler.
		/// </summary>
		private void chkDesire_CheckedChanged(object sender, EventArgs e)
		{
			TaskInfoDesiredStatusCouple selectedTask = listTasks.SelectedItem as TaskInfoDesiredStatusCouple;

			if (selectedTask != null && !suppressDesireCheckboxChanges)
			{
				// Each checked box maps to Success and each unchecked box to NotPerformed, for all
				// three sub-statuses at once.
				DownloadAndRunTaskStatus desiredStatus = selectedTask.DesiredStatus;
				desiredStatus.Downloaded = chkDesireToDownload.Checked ? DownloadAndRunSubTaskStatus.Success : DownloadAndRunSubTaskStatus.NotPerformed;
				desiredStatus.Run = chkDesireToRun.Checked ? DownloadAndRunSubTaskStatus.Success : DownloadAndRunSubTaskStatus.NotPerformed;
				desiredStatus.Deleted = chkDesireToDelete.Checked ? DownloadAndRunSubTaskStatus.Success : DownloadAndRunSubTaskStatus.NotPerformed;
			}
		}
		#endregion //Form event handlers

		#region Display methods
		/// <summary>
		/// Sets the correct checkbox states depending on the desired status. 
		/// </summary>
		private void DisplayDesiredTaskStatus(DownloadAndRunTaskInfo taskInfo, DownloadAndRunTaskStatus desiredStatus)
		{
			DownloadAndRunTask task = taskInfo.Task;

			// if the task lacks a desired operation or has completed that operation, disable the control corresponding to that operation
			chkDesireToRun.Enabled = !(!task.RunEnabled || taskInfo.Status.Run == DownloadAndRunSubTaskStatus.Success);
			chkDesireToDownload.Enabled = !(!task.DownloadEnabled || taskInfo.Status.Downloaded == DownloadAndRunSubTaskStatus.Success);
			chkDesireToDelete.Enabled = !(!task.DeleteEnabled || taskInfo.Status.Deleted == DownloadAndRunSubTaskStatus.Success);

			// we want to suppress handling control state changes if the control is disabled, but we need to set them to a valid state
			// hence, suppress event handling, if we are going to change the state programatically
			try
			{
				// Each Checked assignment raises CheckedChanged. Without the flag, the handler
				// would read the boxes not yet updated and write the previous task's values into
				// this task's desired status.
				suppressDesireCheckboxChanges = true;
				chkDesireToDownload.Checked = (desiredStatus.Downloaded == DownloadAndRunSubTaskStatus.Success);
				chkDesireToRun.Checked = (desiredStatus.Run == DownloadAndRunSubTaskStatus.Success);
				chkDesireToDelete.Checked = (desiredStatus.Deleted == DownloadAndRunSubTaskStatus.Success);
			}
			finally
			{
				suppressDesireCheckboxChanges = false;
			}
		}


		/// <summary>
		/// Only Success shows as checked; any other sub-status shows as unchecked.
		/// </summary>
		private void DisplayInialTaskStatus(DownloadAndRunTaskStatus initialStatus)
		{
			chkDownload.Checked = (initialStatus.Downloaded == DownloadAndRunSubTaskStatus.Success);
			chkRun.Checked = (initialStatus.Run == DownloadAndRunSubTaskStatus.Success);
			chkDelete.Checked = (initialStatus.Deleted == DownloadAndRunSubTaskStatus.Success);
		}
		#endregion //Display methods



		private void btnMoreInfo_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// The same button starts the run and, while the worker is busy, requests cancellation.
		/// </summary>
		private void btnRun_Click(object sender, EventArgs e)
		{
			if (!backgroundWorkerTaskExecution.IsBusy)
			{
				List<TaskInfoDesiredStatusCouple> userChosenTasks = GetUserChosenTasks();
				if (userChosenTasks.Count <= 0)
				{
					Misc.ShowMessage("You need to change the desired status of at least one task.", "No tasks to run");
					return;
				}

				// Once any task that needs a reboot has run, this flag blocks further runs. It is
				// static, so this holds for every instance of the form.
				if (!ExpectingRestart)
				{
					backgroundWorkerTaskExecution.RunWorkerAsync(userChosenTasks);

					btnRun.Text = "Cancel";
				}
				else
				{
					Misc.ShowMessage("One of the tasks that completed requires restart. Please restart before you continue", "Restart required");
				}
			}
			else
			{
				// CancelAsync only sets CancellationPending. A service call already in progress
				// finishes first, and the button stays disabled until RunWorkerCompleted
				// re-enables it.
				backgroundWorkerTaskExecution.CancelAsync();
				btnRun.Enabled = false;
				btnRun.Text = "Canceling...";
			}
		}

		#region Helper methods

		/// <summary>
		/// Clears and loads all the upcoming tasks.
		/// </summary>
		private void LoadTasks()
		{
			// When the service is unavailable, the user is notified and the list keeps its current
			// contents.
			List<DownloadAndRunTaskInfo> tasks;
			ICommunicationService service = CommunicationHelper.CommunicationService;
			if (service != null)
				tasks = service.GetUserNotifiableDownloadAndRunTasksAndExecuteNonUserNotifiable();
			else
			{
				UserNotificationHelper.NotifyServiceUnavailable();
				return;
			}
			List<TaskInfoDesiredStatusCouple> taskInfoCouples = new List<TaskInfoDesiredStatusCouple>(tasks.Count);
			foreach (DownloadAndRunTaskInfo ti in tasks)
			{
				taskInfoCouples.Add(new TaskInfoDesiredStatusCouple(ti));
			}

			listTasks.SuspendLayout();
			// Rebinding the list replaces every couple, so any unsaved desired-status edits are
			// dropped.
			listTasks.DisplayMember = "TaskID";
			listTasks.DataSource = taskInfoCouples;
			listTasks.ResumeLayout();
		}

		/// <summary>
		/// Returns only the tasks that the user has modified their checkboxes.
		/// </summary>
		private List<TaskInfoDesiredStatusCouple> GetUserChosenTasks()
		{
			// Only couples whose current and desired statuses differ are returned. A task whose
			// enabled steps have all succeeded is not returned unless the user changes its
			// checkboxes.
			List<TaskInfoDesiredStatusCouple> res = new List<TaskInfoDesiredStatusCouple>(listTasks.Items.Count);
			foreach (TaskInfoDesiredStatusCouple taskCouple in listTasks.Items)
			{
				// we can't check for equality, as the objects are different
				if (!taskCouple.TaskInfo.Status.Equals(taskCouple.DesiredStatus))
				{
					// only tasks that have changes should be processed.
					res.Add(taskCouple);
				}
			}
			return res;
		}

		/// <summary>
		/// Make sure the selected taskToSelect is selected.
		/// </summary>
		/// <param name="taskToSelect">The task to select.</param>
		private void SelectTask(TaskInfoDesiredStatusCouple taskToSelect)
		{
			// After LoadTasks rebinds the list with new couples, an older couple is not found and
			// the selection is left unchanged.
			if (listTasks.Items.Contains(taskToSelect))
			{
				listTasks.SelectedItem = taskToSelect;
			}
		}
		#endregion //Helper methods

		#region Background worker methods
		/// <summary>
		/// Runs on a worker thread. For each couple in order it performs download, then run, then
		/// delete, doing only the steps whose current and desired sub-status differ. Cancellation
		/// is checked before each step, and the loop stops at the first failed step.
		/// </summary>
		private void backgroundWorkerTaskExecution_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = (BackgroundWorker)sender;
			List<TaskInfoDesiredStatusCouple> taskCouples = e.Argument as List<TaskInfoDesiredStatusCouple>;

			if (taskCouples == null)
				throw new ArgumentException("The worker needs List<TaskInfoDesiredStatusCouple> to be provided as an argument for processing");

			// This list is shared by every WorkerResult created below, so at completion it holds
			// exactly the couples not yet started.
			List<TaskInfoDesiredStatusCouple> tasksToRun = new List<TaskInfoDesiredStatusCouple>();
			tasksToRun.AddRange(taskCouples);

			ICommunicationService service = CommunicationHelper.CommunicationService;
			if (service == null)
			{
				UserNotificationHelper.NotifyServiceUnavailable();
				// No Result is set here, so RunWorkerCompleted sees a null WorkerResult and only
				// resets the button.
				return;
			}
			foreach (TaskInfoDesiredStatusCouple taskCouple in taskCouples)
			{
				// The couple is removed before any of its steps run, so a couple whose step fails
				// is not in the list a restarted worker gets.
				tasksToRun.Remove(taskCouple);

				if (worker.CancellationPending)
				{
					e.Cancel = true;
					break;
				}

				if (taskCouple.TaskInfo.Status.Downloaded != taskCouple.DesiredStatus.Downloaded)
				{
					DownloadAndRunTaskError downloadRes = service.ExecuteTaskDownload(taskCouple.TaskID);
					// e.Result is overwritten after each step, so it always describes the most
					// recent step attempted.
					e.Result = new WorkerResult(taskCouple.TaskInfo, downloadRes, tasksToRun);

					if (downloadRes == DownloadAndRunTaskError.Success)
					{
						taskCouple.TaskInfo.Status.Downloaded = DownloadAndRunSubTaskStatus.Success;
						// Invoke runs SelectTask on the UI thread. Selecting the couple refreshes
						// both status panels with the status just updated to Success.
						Invoke(new SelectTaskDelegate(SelectTask), taskCouple);
					}
					else
					{
						Invoke(new SelectTaskDelegate(SelectTask), taskCouple);
						break;
					}
				}

				if (worker.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
				if (taskCouple.TaskInfo.Status.Run != taskCouple.DesiredStatus.Run)
				{
					DownloadAndRunTaskError runRes = service.ExecuteTaskRun(taskCouple.TaskID);
					e.Result = new WorkerResult(taskCouple.TaskInfo, runRes, tasksToRun);

					if (runRes == DownloadAndRunTaskError.Success)
					{
						taskCouple.TaskInfo.Status.Run = DownloadAndRunSubTaskStatus.Success;
						Invoke(new SelectTaskDelegate(SelectTask), taskCouple);

						// After a task that requires a reboot has run, the flag is set and
						// processing stops. The remaining couples are not run, and the Success
						// result leads RunWorkerCompleted to reload the list.
						if (taskCouple.TaskInfo.Task.Reboot)
						{
							ExpectingRestart = true;
							break;
						}
					}
					else
					{
						Invoke(new SelectTaskDelegate(SelectTask), taskCouple);
						break;
					}
				}


				if (worker.CancellationPending)
				{
					e.Cancel = true;
					break;
				}

				if (taskCouple.TaskInfo.Status.Deleted != taskCouple.DesiredStatus.Deleted)
				{
					DownloadAndRunTaskError deleteRes = service.ExecuteTaskDelete(taskCouple.TaskID);
					e.Result = new WorkerResult(taskCouple.TaskInfo, deleteRes, tasksToRun);

					if (deleteRes == DownloadAndRunTaskError.Success)
					{
						taskCouple.TaskInfo.Status.Deleted = DownloadAndRunSubTaskStatus.Success;
						Invoke(new SelectTaskDelegate(SelectTask), taskCouple);

					}
					else
					{
						Invoke(new SelectTaskDelegate(SelectTask), taskCouple);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Static, so the flag is kept across instances of this form for the lifetime of the
		/// process.
		/// </summary>
		private static bool ExpectingRestart
		{
			get
			{
				lock (DownloadAndRunTasksManagerForm.expectingRestartLock)
				{
					return DownloadAndRunTasksManagerForm.expectingRestart;
				}
			}
			set
			{
				lock (DownloadAndRunTasksManagerForm.expectingRestartLock)
				{
					DownloadAndRunTasksManagerForm.expectingRestart = value;
				}
			}
		}

		private static bool expectingRestart;

		/// <summary>
		/// Cancellation and an unhandled worker exception both reload the tasks and reset the
		/// button. A WorkerResult decides whether to report an error and whether to continue.
		/// </summary>
		private void backgroundWorkerTaskExecution_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				LoadTasks();
				btnRun.Text = "&Run Task";
				btnRun.Enabled = true;
			}
			else if (e.Error == null)
			{
				WorkerResult workerResult = e.Result as WorkerResult;
				if (workerResult != null)
				{
					// Continuing is possible only when some couples were not started. For example,
					// if task A of A, B and C fails its download, TasksToRun is B and C.
					bool continueProcessing = workerResult.TasksToRun != null && workerResult.TasksToRun.Count > 0;
					if (workerResult.Error != DownloadAndRunTaskError.Success)
					{
						bool shouldShowErrorMessage = new PreferencesSettings().ShowErrorMessages;
						if (shouldShowErrorMessage)
						{
							ShowTaskErrorMessage(workerResult.Task, workerResult.Error);
						}

						// The user is asked only when error messages are enabled. Otherwise
						// continueProcessing stays true and the remaining tasks run without a
						// prompt.
						if (continueProcessing && shouldShowErrorMessage)
						{
							DialogResult res = Misc.ShowMessageBox(@"There are more tasks to be executed. Continue?", @"Continue?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
							continueProcessing = res == DialogResult.Yes;
						}
					}

					// Only a failed step can lead to a restart with the remaining couples. A
					// Success result, including one that stopped for a reboot, reloads the list.
					if (workerResult.Error != DownloadAndRunTaskError.Success && continueProcessing)
					{
						backgroundWorkerTaskExecution.RunWorkerAsync(workerResult.TasksToRun);
					}
					else
					{
						LoadTasks();
						btnRun.Text = "&Run Task";
						btnRun.Enabled = true;
					}
				}
				else
				{
					btnRun.Text = "&Run Task"; // the service was not available: the worker told the user so
					btnRun.Enabled = true;
				}
			}
			else
			{
				Misc.ShowErrorMessage(e.Error.Message);

				LoadTasks();
				btnRun.Text = "&Run Task";
				btnRun.Enabled = true;
			}
		}

		/// <summary>
		/// For Success no message is shown. Any error value not listed produces the generic
		/// unknown-error text.
		/// </summary>
		private static void ShowTaskErrorMessage(DownloadAndRunTaskInfo task, DownloadAndRunTaskError error)
		{
			string message = "There was a problem while trying to complete task " + task.Task.Id + ":" + Environment.NewLine;
			switch (error)
			{
				case DownloadAndRunTaskError.DownloadError:
					message += "Download Failed.";
					break;
				case DownloadAndRunTaskError.AdministrativeLoginFailed:
					message += "The service failed to log in using the administrative credentials.";
					break;
				case DownloadAndRunTaskError.ExecutionIncorrectExitCode:
					message += "The executed application exited with code that was not considered successful";
					break;
				case DownloadAndRunTaskError.ExecutionExpectedOutputNotReached:
					message += "There was success string set for this task and it was not found in the executable output. Task execution is condered failed";
					break;
				case DownloadAndRunTaskError.ExecutionTimedOut:
					message += "The executed file took too much time to execute and was terminated. Task execution is condered failed";
					break;
				case DownloadAndRunTaskError.ExecutionFailed:
					message += "A general error occured while trying to execute the file. You can check the log for more information. Task execution is condered failed.";
					break;
				case DownloadAndRunTaskError.DeletionError:
					message += string.Format("Trying to delete the downloaded file({0}) failed!", task.Task.DestinationLocation);
					break;
				case DownloadAndRunTaskError.TaskNotFound:
					message += "The task can no logner be found in the list on the service";
					break;
				case DownloadAndRunTaskError.Success:
					return;
				default:
					message += "Uknown error";
					break;
			}
			Misc.ShowErrorMessage(message);
		}
		#endregion //Background worker methods
	}
}
