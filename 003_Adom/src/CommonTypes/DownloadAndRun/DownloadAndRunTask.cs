using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Telsavex.Adom.CommonTypes.DownloadAndRun
{
    /// <summary>
    /// A Download and Run task as it is defined in the settings:
    /// key=value pairs separated by ';', the keys being the property names
    /// (Id=setup;DownloadLocation=...;DestinationLocation=...;FileToRun=...;RunTimeOut=60000;SuccessReturnCode=0;Delete=true;Deadline=...)
    /// </summary>
    [Serializable]
    public class DownloadAndRunTask
    {
        private const char PAIRS_SEPARATOR = ';';
        private const char KEY_VALUE_SEPARATOR = '=';

        private string id;
        private string downloadLocation;
        private string destinationLocation;
        private string fileToRun;
        private string fileToRunArguments;
        private int runTimeOut = 120000;
        private string successString;
        private int successReturnCode;
        private string emailForResults;
        private bool reboot;
        private bool delete;
        private DateTime? downloadTime;
        private DateTime? runTime;
        private DateTime? deadline;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string DownloadLocation
        {
            get { return downloadLocation; }
            set { downloadLocation = value; }
        }

        public string DestinationLocation
        {
            get { return destinationLocation; }
            set { destinationLocation = value; }
        }

        public string FileToRun
        {
            get { return fileToRun; }
            set { fileToRun = value; }
        }

        public string FileToRunArguments
        {
            get { return fileToRunArguments; }
            set { fileToRunArguments = value; }
        }

        /// <summary>milliseconds to wait for the run to end</summary>
        public int RunTimeOut
        {
            get { return runTimeOut; }
            set { runTimeOut = value; }
        }

        public string SuccessString
        {
            get { return successString; }
            set { successString = value; }
        }

        public int SuccessReturnCode
        {
            get { return successReturnCode; }
            set { successReturnCode = value; }
        }

        public string EmailForResults
        {
            get { return emailForResults; }
            set { emailForResults = value; }
        }

        public bool Reboot
        {
            get { return reboot; }
            set { reboot = value; }
        }

        public bool Delete
        {
            get { return delete; }
            set { delete = value; }
        }

        public DateTime? DownloadTime
        {
            get { return downloadTime; }
            set { downloadTime = value; }
        }

        public DateTime? RunTime
        {
            get { return runTime; }
            set { runTime = value; }
        }

        public DateTime? Deadline
        {
            get { return deadline; }
            set { deadline = value; }
        }

        public bool DownloadEnabled { get { return !string.IsNullOrEmpty(DownloadLocation); } }
        public bool RunEnabled { get { return !string.IsNullOrEmpty(FileToRun); } }
        public bool DeleteEnabled { get { return Delete; } }
        public bool HasPassedDeadline { get { return Deadline.HasValue && Deadline.Value < DateTime.Now; } }

        /// <returns>the task, or null if the value is malformed</returns>
        public static DownloadAndRunTask Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            DownloadAndRunTask task = new DownloadAndRunTask();
            try
            {
                foreach (string pair in value.Split(PAIRS_SEPARATOR))
                {
                    int separatorIndex = pair.IndexOf(KEY_VALUE_SEPARATOR);
                    if (separatorIndex < 0)
                    {
                        continue;
                    }

                    PropertyInfo property = typeof(DownloadAndRunTask).GetProperty(pair.Substring(0, separatorIndex).Trim());
                    string propertyValue = pair.Substring(separatorIndex + 1).Trim();
                    if (property == null || !property.CanWrite || propertyValue.Length == 0)
                    {
                        continue;
                    }

                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(task, Convert.ChangeType(propertyValue, type, CultureInfo.InvariantCulture), null);
                }
            }
            catch (Exception ex)
            {
                Telsavex.ADOM.Common.LogHelper.LogWarning("Malformed download and run task : " + value + " " + ex.Message);
                return null;
            }

            return string.IsNullOrEmpty(task.Id) ? null : task;
        }

        /// <returns>the task in the form that <see cref="Parse"/> reads</returns>
        public override string ToString()
        {
            List<string> pairs = new List<string>();
            foreach (PropertyInfo property in typeof(DownloadAndRunTask).GetProperties())
            {
                object value = property.CanWrite ? property.GetValue(this, null) : null;
                if (value != null)
                {
                    pairs.Add(property.Name + KEY_VALUE_SEPARATOR + Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }

            return string.Join(PAIRS_SEPARATOR.ToString(), pairs.ToArray());
        }
    }
}
