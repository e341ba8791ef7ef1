/*
 * Lets the user enter a time span as a whole number plus a unit (hours, days or weeks) picked from
 * a drop-down, while keeping the exact minute count in the numeric box's Tag. The displayed number
 * is the minute count divided by the selected unit's ratio, so switching units rescales the number
 * from Tag rather than from the truncated display. MaxMinutes and MinMinutes are stored in minutes
 * and converted to numeric-box limits on each change. Out-of-range values are clamped through a
 * recursive assignment of Value.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Telsavex.Adom.ControlApp.Controls
{
    /// <summary>
    /// Displays an input control for a time span
    /// </summary>
    public class TimeSpanInputControl : UserControl
    {
        #region Enums
        /// <summary>
        /// Defines the possible metrics that can be used
        /// </summary>
        public enum TimeSpanInputControlMetrics : int
        {
            /// <summary>
            /// Only Hours, Days and Weeks are added to the drop-down by PopulateMetricsDropDown;
            /// Minutes and Months have no matching item.
            /// </summary>
            Minutes = 0, Hours = 1, Days = 2, Weeks = 3, Months = 4
        }
        #endregion
        #region Private Fields


        /// <summary>
        /// Bounds stay in minutes whatever unit is selected; 525600 is a 365-day year and 1440 is
        /// one day.
        /// </summary>
        private long maxMinutes = 60*24*365;
        private long minMinutes = 60*24;

        private IContainer components;
        private NumericUpDown numericValue;
        private ComboBox comboMetric;
        #endregion
        #region Ctor

        public TimeSpanInputControl()
        {
            InitializeComponent();

            PopulateMetricsDropDown();
        }

        #endregion
        #region Component Initializer
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.numericValue = new System.Windows.Forms.NumericUpDown();
            this.comboMetric = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericValue)).BeginInit();
            this.SuspendLayout();
            //
            // numericValue
            //
            this.numericValue.Anchor =
                ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.numericValue.Location = new System.Drawing.Point(3, 3);
            this.numericValue.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
            this.numericValue.Name = "numericValue";
            this.numericValue.Size = new System.Drawing.Size(99, 21);
            this.numericValue.TabIndex = 0;
            this.numericValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericValue.ValueChanged += new System.EventHandler(this.numericValue_ValueChanged);
            //
            // comboMetric
            //
            this.comboMetric.Anchor = (AnchorStyles) (AnchorStyles.Top | AnchorStyles.Right);
            this.comboMetric.DisplayMember = "Name";
            this.comboMetric.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboMetric.FormattingEnabled = true;
            this.comboMetric.Location = new System.Drawing.Point(108, 3);
            this.comboMetric.Name = "comboMetric";
            this.comboMetric.Size = new System.Drawing.Size(118, 21);
            this.comboMetric.TabIndex = 1;
            this.comboMetric.ValueMember = "RatioToMinutes";
            this.comboMetric.SelectedIndexChanged += new System.EventHandler(this.comboMetric_SelectedIndexChanged);
            //
            // TimeSpanInputControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboMetric);
            this.Controls.Add(this.numericValue);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinimumSize = new System.Drawing.Size(229, 27);
            this.Name = "TimeSpanInputControl";
            this.Size = new System.Drawing.Size(229, 27);
            ((System.ComponentModel.ISupportInitialize)(this.numericValue)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region Public Properties

        [Browsable(true), Localizable(false), Description("Set to change the selected metric type")]
        [DefaultValue(TimeSpanInputControlMetrics.Minutes)]
        public TimeSpanInputControlMetrics SelectedMetric
        {
            // Falls back to Minutes while nothing is selected.
            get
            {
                var metric = comboMetric.SelectedItem as Metric;
                if (metric != null)
                {
                    return metric.MetricType;
                }
                return TimeSpanInputControlMetrics.Minutes;
            }
            set
            {
                // When no item has the requested type, as for Minutes or Months, the selection
                // stays unchanged; a changed selection raises SelectedIndexChanged, which rescales
                // the value.
                foreach (Metric metric in comboMetric.Items)
                {
                    if (metric.MetricType == value)
                    {
                        comboMetric.SelectedItem = metric;
                        break;
                    }
                }
            }
        }
        [Browsable(true), Description("Set to change the maximum value(in minutes)")]
        [DefaultValue(60*24*365)]
        [Localizable(false)]
        public long MaxMinutes {
            get { return maxMinutes; }
            set
            {
                maxMinutes = value;
                // A new bound immediately rescales the numeric limits and clamps the current
                // value.
                UpdateMaxMinValue();
            }
        }

        [Browsable(true), Description("Set to change the minimum value(in minutes)")]
        [DefaultValue(60*24)]
        [Localizable(false)]
        public long MinMinutes
        {
            get { return minMinutes; } 
            set
            {
                minMinutes = value;
                UpdateMaxMinValue();
            }
        }

        public TimeSpan Value
        {
            get
            {
                // The displayed number times the unit ratio, e.g. 3 with Days selected gives 4320
                // minutes.
                return
                    TimeSpan.FromMinutes(
                        Convert.ToInt64(numericValue.Value * SelectedMetricRatio));
            }
            set
            {
                var valueMinutes = Convert.ToInt64(value.TotalMinutes);

                // When the bound check clamps, it has already assigned Value again with the bound,
                // so this pass must not store the original value.
                if (!SetValueIfExceedingBoundries(value))
                {
                    // Tag keeps the exact minutes because the display is truncated: 2000 minutes
                    // shows 1 in Days, and switching to Hours later shows 33.
                    numericValue.Tag = valueMinutes;

                    UpdateNumericValue(valueMinutes);
                }
            }
        }

        #endregion

        #region Private Properties

        int SelectedMetricRatio
        {
            get
            {
                var metric = comboMetric.SelectedItem as Metric;
                if (metric != null)
                {
                    return metric.RatioToMinutes;
                }
                // With no selection the number is read as minutes.
                return 1;
            }
        }

        #endregion

        #region Private Methods

        private void UpdateMaxMinValue()
        {
            // Integer division truncates: with Weeks, 525600/10080 gives a maximum of 52 and
            // 1440/10080 a minimum of 0. A new Maximum or Minimum moves the NumericUpDown value
            // into range, which raises ValueChanged and rewrites Tag.
            numericValue.Maximum = Convert.ToDecimal( MaxMinutes / SelectedMetricRatio);
            numericValue.Minimum = Convert.ToDecimal( MinMinutes / SelectedMetricRatio);
            
            // Value is rebuilt from the displayed number here, so the check uses the truncated
            // minute count.
            SetValueIfExceedingBoundries(Value);
        }

        /// <summary>
        /// Returns true after clamping to a bound and setting Value itself, false when the value is
        /// in range and the caller must store it.
        /// </summary>
        private bool SetValueIfExceedingBoundries(TimeSpan value)
        {
            var valueMinutes = value.TotalMinutes;
            var maxMins = MaxMinutes;
            var minMins = MinMinutes;

            //Checar se nao esta exedendo os limites
            if (valueMinutes > maxMins)
            {
                Value = TimeSpan.FromMinutes(maxMins);
               
                return true;
            }
            if (valueMinutes < minMins)
            {
                Value = TimeSpan.FromMinutes(minMins);
               
                return true;
            }

            return false;
        }

        private void PopulateMetricsDropDown()
        {
            comboMetric.SuspendLayout();

            comboMetric.Items.Clear();
            comboMetric.Items.Add(new Metric(TimeSpanInputControlMetrics.Hours, 60));
            comboMetric.Items.Add(new Metric(TimeSpanInputControlMetrics.Days, 60*24));
            comboMetric.Items.Add(new Metric(TimeSpanInputControlMetrics.Weeks, 60 * 24 * 7));
            // Seeds Tag as if the number were days, because selecting index 1 below picks Days and
            // its handler reads Tag as minutes.
            numericValue.Tag = numericValue.Value * 24 * 60;
            // Raises comboMetric_SelectedIndexChanged, which applies the bounds and sets Value; a
            // starting number of 0 ends up clamped to MinMinutes.
            comboMetric.SelectedIndex = 1;

            comboMetric.ResumeLayout();
        }

        private void comboMetric_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Read before UpdateMaxMinValue, which can clamp the number and overwrite Tag; without
            // a Tag the raw number counts as minutes.
            long valueToSet;
            if (numericValue.Tag != null)
            {
                valueToSet = Convert.ToInt64(numericValue.Tag);
            }
            else
            {
                valueToSet = Convert.ToInt64(numericValue.Value);
            }

            UpdateMaxMinValue();
            Value = TimeSpan.FromMinutes(valueToSet);
        }

        /// <summary>
        /// Keeps numericValue_ValueChanged from replacing the exact minutes in Tag with a truncated
        /// product while UpdateNumericValue writes the number.
        /// </summary>
        bool numericChangedOnMetricChange;

        private void UpdateNumericValue(long valueInMinutes)
        {
            numericChangedOnMetricChange = true;

            // Integer division, e.g. 2000 minutes with the Hours ratio of 60 displays 33.
            numericValue.Value = Convert.ToInt64(valueInMinutes / SelectedMetricRatio);
            numericValue.Tag = valueInMinutes;

            numericChangedOnMetricChange = false;
        }

        private void numericValue_ValueChanged(object sender, EventArgs e)
        {
            if (!numericChangedOnMetricChange )
            {
                var numeric = ((NumericUpDown) sender);
                // A user edit sets Tag to number times ratio, e.g. 5 in Weeks gives 50400; this
                // stores a decimal, which comboMetric_SelectedIndexChanged converts with
                // Convert.ToInt64.
                numeric.Tag = numeric.Value*SelectedMetricRatio;
            }
        }
        #endregion
        #region Private Classes

        /// <summary>
        /// A class to encaptulate the metric data
        /// </summary>
        class Metric
        {
            /// <summary>
            /// Minutes in one unit of this metric; the display is divided by it and Value
            /// multiplies by it.
            /// </summary>
            public readonly int RatioToMinutes;
            public readonly TimeSpanInputControlMetrics MetricType;

            public Metric(TimeSpanInputControlMetrics metric, int ratioToMinutes)
            {
                MetricType = metric;
                RatioToMinutes = ratioToMinutes;
            }

            public string Name
            {
                get
                {
                    return MetricType.ToString();
                }
            }

            /// <summary>
            /// The drop-down shows the enum name through this.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }
        #endregion
    }
}
