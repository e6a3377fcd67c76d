/*
 * Lets the user reorder the chart's indicators by dragging them in a list, with a placeholder row
 * standing for the underlying bar series. fillList shows indicators from the highest ZOrder down
 * and slots the placeholder where the ZOrders turn negative. reorder reads the list back bottom-up
 * and passes the indicators, plus the placeholder's position, to ArrangeZOrders. A drag marks the
 * form dirty and both Apply and OK commit; Apply also makes a later Cancel report OK, since the
 * chart has already changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Com.AuctionDashboard.Resources;
using Com.CalriNo.UI;
using Com.CalriNo.UI.Forms;
using Com.CalriNo.Util;
using NinjaTrader.Indicator;
using Exception = System.Exception;

namespace Com.AuctionDashboard.UI.Forms
{
    internal class AdZOrderForm : Form
    {
        #region Fields
        private readonly NinjaTrader.Indicator.AuctionDashboard Ad;
        /// <summary>
        /// Set by a drop in the list and cleared by reorder; OK commits only while it is set.
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// True once Apply has changed the chart, so Cancel still returns OK.
        /// </summary>
        private bool wasApplied;
        private IContainer components;
        private Label listLabel1;
        private FlowLayoutPanel buttonFlow;
        private Button cancelButton;
        private Button applyButton;
        private Button okButton;
        private ListViewReorderable list;
        private TableLayoutPanel mainTable;
        #endregion

        #region Constructors
        internal AdZOrderForm(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            Ad = ad;
            InitializeComponent();
            Icon = AdResources.Icon_AdSettings;
            fillList();
        }
        #endregion

        #region Methods
        private void refresh()
        {
            Ad.AdChart.RefreshNowAsync();
        }
        #endregion

        #region Event Handlers
        private void okButton_Click(object sender, EventArgs e)
        {
            if (isDirty)
            {
                reorder();
                refresh();
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void applyButton_Click(object sender, EventArgs e)
        {
            reorder();
            // reorder has just cleared isDirty, so both buttons turn disabled until the next drag.
            applyButton.Enabled = isDirty;
            okButton.Enabled = isDirty;
            wasApplied = true;
            refresh();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = wasApplied ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        private void AdZOrderForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Dispose();
        }

        private void list_DragDrop(object sender, DragEventArgs e)
        {
            isDirty = true;
            applyButton.Enabled = isDirty;
            okButton.Enabled = isDirty;
        }
        #endregion

        private void fillList()
        {
            // Keyed by ZOrder with the DuplicateComparer.Descending comparer, because a default
            // comparer makes SortedList.Add throw when two indicators share a ZOrder.
            SortedList<int, IndicatorBase> indicatorsByZ = new SortedList<int, IndicatorBase>(DuplicateComparer.Descending<int>());
            foreach (IndicatorBase iBase in Ad.AdChartControl.Indicators)
            {
                indicatorsByZ.Add(iBase.ZOrder, iBase);
            }

            list.Items.Clear();
            bool seenBars = false;
            foreach (IndicatorBase iBase in indicatorsByZ.Values)
            {
                // The placeholder goes right before the first indicator with a negative ZOrder,
                // and it has no Tag, which is how reorder finds it. If no ZOrder is negative, it
                // is appended after the loop, so the list always holds exactly one placeholder.
                if (!seenBars && iBase.ZOrder < 0)
                {
                    list.Items.Add(new ListViewItem("[Underlying NinjaTrader Bar Series]"));
                    seenBars = true;
                }
                string iBaseName = iBase.Name;
                // The display name falls back from Name to ToString() to the type name in
                // brackets.
                if (string.IsNullOrEmpty(iBaseName))
                {
                    iBaseName = iBase.ToString();
                    if (string.IsNullOrEmpty(iBaseName))
                    {
                        iBaseName = "[" + iBase.GetType().Name + "]";
                    }
                }
                ListViewItem item = new ListViewItem(iBaseName);
                item.Tag = iBase;
                list.Items.Add(item);
            }
            if (!seenBars)
            {
                list.Items.Add(new ListViewItem("[Underlying NinjaTrader Bar Series]"));
            }
        }

        private void reorder()
        {
            List<IndicatorBase> indicatorsByZ = new List<IndicatorBase>(list.Items.Count);
            foreach (ListViewItem item in list.Items)
            {
                // Inserting at 0 reverses the list into bottom-first order; for example, rows [A,
                // B, bars, C] become [C, bars, B, A].
                indicatorsByZ.Insert(0, (IndicatorBase) item.Tag);
            }

            // The null entry is the bar-series placeholder; it is removed and its index kept, so
            // the example gives [C, B, A] with index 1. The break right after RemoveAt ends the
            // loop before the list is enumerated again.
            int nullIndex = 0;
            foreach (IndicatorBase iBase in indicatorsByZ)
            {
                if (iBase == null)
                {
                    indicatorsByZ.RemoveAt(nullIndex);
                    break;
                }
                ++nullIndex;
            }
            
            // ArrangeZOrders receives only indicators, plus the slot where the bars belong.
            Ad.AdChart.ArrangeZOrders(indicatorsByZ, nullIndex);

            // Clear our dirty flag.
            isDirty = false;
        }

        #region Disposal
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            System.ComponentModel.ComponentResourceManager resources = global::Com.AuctionDashboard.Resources.AdResourcesHub.GetComponentResourceManager(typeof(AdZOrderForm));
            this.listLabel1 = new System.Windows.Forms.Label();
            this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.applyButton = new System.Windows.Forms.Button();
            this.list = new Com.CalriNo.UI.Forms.ListViewReorderable();
            this.mainTable = new System.Windows.Forms.TableLayoutPanel();
            this.buttonFlow.SuspendLayout();
            this.mainTable.SuspendLayout();
            this.SuspendLayout();
            // 
            // listLabel1
            // 
            resources.ApplyResources(this.listLabel1, "listLabel1");
            this.listLabel1.BackColor = System.Drawing.SystemColors.Info;
            this.listLabel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listLabel1.ForeColor = System.Drawing.SystemColors.InfoText;
            this.listLabel1.Name = "listLabel1";
            // 
            // buttonFlow
            // 
            resources.ApplyResources(this.buttonFlow, "buttonFlow");
            this.buttonFlow.Controls.Add(this.cancelButton);
            this.buttonFlow.Controls.Add(this.okButton);
            this.buttonFlow.Controls.Add(this.applyButton);
            this.buttonFlow.Name = "buttonFlow";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // applyButton
            // 
            resources.ApplyResources(this.applyButton, "applyButton");
            this.applyButton.Name = "applyButton";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // list
            // 
            this.list.AllowDrop = true;
            this.list.AllowRowReorder = true;
            resources.ApplyResources(this.list, "list");
            this.list.Name = "list";
            this.list.UseCompatibleStateImageBehavior = false;
            this.list.View = System.Windows.Forms.View.List;
            this.list.DragDrop += new System.Windows.Forms.DragEventHandler(this.list_DragDrop);
            // 
            // mainTable
            // 
            resources.ApplyResources(this.mainTable, "mainTable");
            this.mainTable.Controls.Add(this.list, 0, 1);
            this.mainTable.Controls.Add(this.buttonFlow, 0, 2);
            this.mainTable.Controls.Add(this.listLabel1, 0, 0);
            this.mainTable.Name = "mainTable";
            // 
            // AdZOrderForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.mainTable);
            this.Name = "AdZOrderForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AdZOrderForm_FormClosed);
            this.buttonFlow.ResumeLayout(false);
            this.buttonFlow.PerformLayout();
            this.mainTable.ResumeLayout(false);
            this.mainTable.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
