/*
 * Shows balloon tooltips over the chart form and, when asked, reports to a caller's callback when
 * the tip is dismissed or the chart is clicked. ShowToolTip first resets everything through
 * initializeToolTip, then arms a typed state timer holding the callback; when
 * callbackOnMouseClicks is set it also registers an Escape-key message filter and enables the
 * component. Enabling it resizes it to the chart's bounds, so OnTryConsumeClick sees clicks
 * anywhere on the chart. Every dismissal route — Escape, a click, the timer or HideToolTip — ends
 * in initializeToolTip, which stops the timer and reports ToolTipHidden to the pending callback.
 * AdFormHelper adds chart-relative form and control positioning.
 */
using Com.CalriNo;
using static Com.CalriNo.Util.TypedStateTimers;
using System;
using System.Drawing;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
namespace Com.AuctionDashboard.UI.Forms
{
    /// <summary />
    class AdHelp : AbstractAdUiComponent
    {
        private ToolTip toolTip;

        internal AdHelp(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder)
        {
            Visible = false;
            Enabled = false;

            // One filter instance is created for the component's lifetime and is added or removed
            // as tooltips come and go.
            toolTipEscapeKeyMessageFilter = new ToolTipEscapeKeyMessageFilter(this);
        }

        /// <summary />
        protected override void OnInitialize()
        {
            PropertyChanged += handleEnabledChanged;
        }

        /// <summary />
        protected override void OnDispose()
        {
            // Dispose discards the pending callback timer without calling the callback, unlike
            // initializeToolTip, which reports ToolTipHidden first.
            Application.RemoveMessageFilter(toolTipEscapeKeyMessageFilter);
            PropertyChanged -= handleEnabledChanged;
            AdEvents.ChartControlEvent -= handleChartControlEvent;

            if (lastToolTipCallback != null)
                lastToolTipCallback.Dispose();

            if (toolTip != null)
            {
                toolTip.RemoveAll();
                toolTip.Dispose();
            }
            toolTip = null;
        }

        #region handle events
        /// <summary>
        /// Becoming enabled sizes the component to the full chart area and tracks chart resizes to
        /// keep that size; becoming disabled stops the tracking.
        /// </summary>
        private void handleEnabledChanged(object sender, AdPropertyChangedEventArgs e)
        {
            if (e.State == nameof(Enabled))
            {
                if (Enabled)
                {
                    SetBounds(Args.Bounds);
                    AdEvents.ChartControlEvent += handleChartControlEvent;
                    return;
                }
                AdEvents.ChartControlEvent -= handleChartControlEvent;
            }
        }
        private void handleChartControlEvent(object sender, AdChartControlEventArgs e)
        {
            if (e.State == AdChartControlEventArgsState.SizeChanged)
                SetBounds(Args.Bounds);
        }
        #endregion

        #region initialize/hide
        /// <summary />
        private void initializeToolTip()
        {
            // The filter is removed first so Escape handling is active only while a click-aware
            // tooltip is shown, and a later AddMessageFilter does not stack a second registration.
            // The tooltip object is created once and reused, with later calls only hiding and
            // deactivating it.
            Application.RemoveMessageFilter(toolTipEscapeKeyMessageFilter);
            if (toolTip != null)
            {
                toolTip.Hide(AdChartForm);
                toolTip.Active = false;
            }
            else
            {
                toolTip = new ToolTip();
                toolTip.IsBalloon = true;
                toolTip.ToolTipIcon = ToolTipIcon.Info;
                toolTip.UseAnimation = true;
                toolTip.UseFading = true;
                toolTip.Active = false;
            }

            Visible = false;
            Enabled = false;

            #region LastToolTip
            // The pending timer is stopped and disposed before its callback is told ToolTipHidden,
            // so the callback is reported once and its timer cannot fire afterwards.
            if (lastToolTipCallback != null)
            {
                if (!lastToolTipCallback.IsDisposed)
                {
                    lastToolTipCallback.Timer.Change(-1, -1);
                    ToolTipCallback toolTipCallback = lastToolTipCallback.State;
                    lastToolTipCallback.Dispose();

                    if (toolTipCallback != null)
                        toolTipCallback(ToolTipCallbackState.ToolTipHidden, null);
                }

                lastToolTipCallback = null;
            }
            #endregion
        }
        #endregion

        #region ToolTipEscapeKeyMessageFilter
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        private class ToolTipEscapeKeyMessageFilter : IMessageFilter
        {
            private AdHelp adHelp;
            internal ToolTipEscapeKeyMessageFilter(AdHelp adHelp)
            {
                this.adHelp = adHelp;
            }
            public bool PreFilterMessage(ref Message m)
            {
                // Once the component is disposed or the UI is gone, the filter removes itself
                // instead of acting.
                if (!adHelp.IsDisposed && !adHelp.Disposing && adHelp.Ad.AdIsUiAlive)
                {
                    const int WM_KEYDOWN = 0x0100;

                    // If it's the escape key, then hide tooltip.
                    if (m.Msg == WM_KEYDOWN)
                    {
                        // Masking with Keys.KeyCode drops modifier bits, so Shift+Escape also
                        // counts as Escape.
                        Keys keyCode = (Keys)(int)m.WParam & Keys.KeyCode;
                        if (((int)keyCode == (int)Keys.Escape))
                            adHelp.initializeToolTip();
                    }
                }
                else
                    Application.RemoveMessageFilter(this);

                // Always allow message to continue to the next filter control
                return false;
            }
        }
        private ToolTipEscapeKeyMessageFilter toolTipEscapeKeyMessageFilter;
        #endregion

        #region tooltip
        #region toolTip
        /// <summary>
        /// For MouseClickCallback, returning true marks the click as consumed and dismisses the
        /// tooltip; returning false lets the click pass and keeps the tooltip showing.
        /// </summary>
        internal delegate bool ToolTipCallback(ToolTipCallbackState toolTipCallbackState, AdEventManager.AdMouseEventArgs evt);
        internal enum ToolTipCallbackState { ToolTipHidden, MouseClickCallback }

        private StateRef<ToolTipCallback> lastToolTipCallback;

        /// <summary />
        private void handleLastToolTipCallback(StateRef<ToolTipCallback> toolTipCallbackState)
        {
            initializeToolTip();
        }
        #endregion

        internal void ShowToolTip(Point location, string toolTipTitle, string toolTipText, int durationMsecs, ToolTipCallback toolTipCallback, bool callbackOnMouseClicks)
        {
            // All tooltip state is touched only on the UI thread, and the reset at the start
            // reports ToolTipHidden to any earlier pending callback before the new tooltip
            // replaces it.
            AdEvents.InvokeOrBeginInvokeOnUi(() =>
            {
                initializeToolTip();

                if (!string.IsNullOrEmpty(toolTipTitle))
                    toolTip.ToolTipTitle = string.Format(Resources.AdResources.AdHelp_ToolTipTitle_Text, toolTipTitle);
                else
                    toolTip.ToolTipTitle = null;

                toolTip.Active = true;

                if (toolTipCallback != null)
                {
                    // handleLastToolTipCallback is handed to the timer along with the caller's
                    // callback as its state, and resets everything when the timer fires.
                    lastToolTipCallback = AdTypedStateTimers.CreateOnUi(toolTipCallback, handleLastToolTipCallback);

                    // Respond to clicking Escape key or mouse-button?
                    if (callbackOnMouseClicks)
                    {
                        // For the Escape Key
                        Application.AddMessageFilter(toolTipEscapeKeyMessageFilter);
                        // For any mouse-buttons
                        Visible = true;
                        Enabled = true;
                    }

                    // The timer gets the same durationMsecs as toolTip.Show below, so the reset
                    // follows the balloon's display time.
                    lastToolTipCallback.Start(durationMsecs, -1);
                }

                toolTip.Show(toolTipText, AdChartForm, location, durationMsecs);
            });
        }
        /// <summary />
        internal void HideToolTip()
        {
            AdEvents.InvokeOrBeginInvokeOnUi(() => initializeToolTip());
        }

        /// <summary />
        protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
        {
            // Clicks are consumed only when a live callback accepts them; with no callback or a
            // disposed timer, the tooltip is reset and the click passes through.
            if (lastToolTipCallback != null)
            {
                if (!lastToolTipCallback.IsDisposed)
                {
                    bool consumed;
                    if (consumed = lastToolTipCallback.State(ToolTipCallbackState.MouseClickCallback, evt))
                        initializeToolTip();

                    return consumed;
                }
                else
                {
                    initializeToolTip();
                    return false;
                }
            }
            else
            {
                initializeToolTip();
                return false;
            }
        }
        #endregion
    }
    #region AdFormHelper
    /// <summary />
    static class AdFormHelper
    {
        /// <summary />
        internal static void CenterFormToChart(Form form, NinjaTrader.Indicator.AuctionDashboard ad)
        {
            form.StartPosition = FormStartPosition.Manual;

            Rectangle chartRect = ad.AdChartForm.Bounds;
            // The form is centred horizontally and has its middle a third of the way down the
            // chart, clamped at 0; a 400x300 form over a 1200x900 chart at (100, 50) lands at
            // (500, 200).
            form.SetBounds(Math.Max(0, chartRect.X + chartRect.Width / 2 - form.Bounds.Width / 2), Math.Max(0, chartRect.Y + chartRect.Height / 3 - form.Bounds.Height / 2), form.Size.Width, form.Size.Height);
        }
        internal static Point GetControlCenterInScreenCoords(Control control)
        {
            // Despite the method name, the point is the horizontal middle and one third down the
            // control, converted to screen coordinates.
            return control.PointToScreen(new Point(Math.Max(0, control.Bounds.Width / 2), Math.Max(0, control.Bounds.Height / 3)));
        }
    }
    #endregion
}
