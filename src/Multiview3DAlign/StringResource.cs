/*
 * Holds user-facing text for confirmations, a notice, and time and count labels. Each text is a
 * settable string property with an English default, in a JsonSerializable class, so different text
 * can come from stored JSON without code changes.
 */
using System.Drawing.Design;
using LotusAPI;

namespace WELDEFEN.App.Multiview3DAlign
{
    [JsonSerializable]
    public class StringResource
    {
        public string Ask_CloseConfirm { get; set; } = "Do you want to close?";
        public string Ask_ConfirmROIDelete { get; set; } = "Do you want to remove selected ROI?";
        public string Ask_ConfirmClearAllROI { get; set; } = "Do you want to clear all ROIs?";

        public string Info_ROISettingCached { get; set; } = "ROI setting cached!";

        public string Text_Month { get ; set; } = "Month";
        public string Text_Day { get; set; } = "Day";
        public string Text_DayOfWeek { get; set; } = "Day of week";
        public string Text_Hour { get; set; } = "Hour";
        public string Text_Count { get; set; } = "Count";

        public string Text_Today { get; set; } = "Today";
        public string Text_ThisWeek { get; set; } = "This week";
        public string Text_ThisMonth { get; set; } = "This month";
        public string Text_ThisYear { get; set; } = "This year";
    }
}
