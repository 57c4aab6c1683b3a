/*
 * Contract for one chart over a list of ConsumptionSeries. An implementation sets up a plot model,
 * builds the request URL for its data, and plots or updates the series. It then redraws, shows and
 * dismisses tooltips, and reports its time range, axes and totals. Getters and setters expose the
 * container index, the time range and the energy and cost dictionary. Touch input goes through
 * PlotViewTouched, and GetLongPressState and GetZoomState report the gesture state. The units and
 * scale factor used for the y axis are also available.
 */
using System;
using System.Collections.Generic;
using OxyPlot;
using Android.Views;
using OxyPlot.Xamarin.Android;
using Android.Content;
using OxyPlot.Axes;
using com.synonix.shared;

namespace Synonix.Droid
{
    public interface ISynonixChart
    {
        void InitializePlotModel();
        string ConstructUrl();
        void ExtractDataAndPlot(IList<ConsumptionSeries> consumptionSeries);
        void UpdateChart(IList<ConsumptionSeries> consumptionSeries);
        void AdjustYAxisRange(double yMin, double yMax);
        void Redraw();
        void DrawToolTip(bool onRotation);
        void DismissToolTip(bool onRotation);
        void CopyTimeRange(TimeRange t);
        void UpdateTimeRange();
        int GetContainerIndex();
        SynonixConstants.SelectedTimeSpan GetTabConstant();
        TimeRange.Scope GetScope();
        TimeRange GetTimeRange();
        int GetIncrement(DateTime selectedDate);
        string GetDateFormat();
        Dictionary<String, double> GetTotalEnergyAndCost();
        PlotView GetPlotView();
        PlotModel GetPlotModel();
        int GetPlotHeight();
        Axis GetXAxis();
        LinearAxis GetYAxis();
        void SetContainerIndex(int index);
        void SetTimeRange(TimeRange timeRange);
        void SetTotalEnergiesAndCost(Dictionary<string,double> totalEnergiesAndCosts);
        void PlotViewTouched(MotionEvent e);
        bool GetLongPressState();
        bool GetZoomState();
        int GetScaleFactor();
        String GetYAxisUnits();
        void SetSecondaryAxisNecessity(bool necessity);
    }
}
