using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Telsavex.Adom.CommonTypes.DownloadAndRun;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Telsavex.ADOM.Common.Misc;

namespace Telsavex.Adom.Service.Commands.DownloadAndRun
{
    /// <summary>
    /// Keeps the progress of the download and run tasks between runs: one node per task holding its definition and its sub-task statuses
    /// </summary>
    internal class DownloadAndRunTaskInfoFileManipulator : XmlFileManipulator
    {
        private const string ROOT_ITEM = "DownloadAndRunTasks";
        private const string TASK_ITEM = "Task";
        private static readonly string FILE_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.Combine("Adom", "DownloadAndRunTasks.xml"));

        public DownloadAndRunTaskInfoFileManipulator()
        {
            if (File.Exists(FILE_PATH))
            {
                LoadFromFile(FILE_PATH);
            }

            SetRoot(ROOT_ITEM);
        }

        public List<DownloadAndRunTaskInfo> GetAllTasks()
        {
            List<DownloadAndRunTaskInfo> result = new List<DownloadAndRunTaskInfo>();
            foreach (XmlNode node in rootNode.SelectNodes(TASK_ITEM))
            {
                DownloadAndRunTask task = DownloadAndRunTask.Parse(node.InnerText);
                if (task != null)
                {
                    DownloadAndRunTaskInfo taskInfo = new DownloadAndRunTaskInfo(task);
                    taskInfo.Status = new DownloadAndRunTaskStatus(ReadStatus(node, "Run"), ReadStatus(node, "Downloaded"), ReadStatus(node, "Deleted"));
                    result.Add(taskInfo);
                }
            }

            return result;
        }

        public void ClearAllTasks()
        {
            rootNode.RemoveAll();
        }

        public void AddOrReplaceTask(DownloadAndRunTaskInfo taskInfo)
        {
            foreach (XmlNode existing in rootNode.SelectNodes(TASK_ITEM))
            {
                if (existing.Attributes["Id"] != null && existing.Attributes["Id"].Value == taskInfo.Id)
                {
                    rootNode.RemoveChild(existing);
                    break; // ids are unique: this method keeps one node per task
                }
            }

            XmlNode node = document.CreateElement(TASK_ITEM);
            AddAttribute(node, "Id", taskInfo.Id);
            AddAttribute(node, "Run", ((int)taskInfo.Status.Run).ToString());
            AddAttribute(node, "Downloaded", ((int)taskInfo.Status.Downloaded).ToString());
            AddAttribute(node, "Deleted", ((int)taskInfo.Status.Deleted).ToString());
            node.InnerText = taskInfo.Task.ToString();
            rootNode.AppendChild(node);
        }

        public bool Save()
        {
            return Save(FILE_PATH);
        }

        private static DownloadAndRunSubTaskStatus ReadStatus(XmlNode node, string attribute)
        {
            XmlAttribute value = node.Attributes[attribute];
            return value == null ? DownloadAndRunSubTaskStatus.NotStarted : (DownloadAndRunSubTaskStatus)Convert.ToInt32(value.Value);
        }
    }
}
