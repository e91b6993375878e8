/*
 * Holds the hierarchy paths that the panel code uses as keys into its TransformContainer to reach
 * the tab list, content area, title, durability widgets, summary text and repair button.
 */
using Custom;
using UnityEngine;

public partial class PanelBuildingRoot : MonoBehaviour
{
    public static class UIElement
    {
        public const string ToggleRoot = "PanelBuildingRoot/bg/Scroll View/Viewport/ToggleRoot";
        public const string Summary = "PanelBuildingRoot/bg/ContentRoot/SummaryRoot/ScrollView/Viewport/Summary";
        public const string Title = "PanelBuildingRoot/bg/TitleBG/Title";
        public const string DurabilityLabel = "PanelBuildingRoot/bg/DurabilityLabel";
        public const string Durability = "PanelBuildingRoot/bg/Durability";
        public const string ContentRoot = "PanelBuildingRoot/bg/ContentRoot";
        public const string FixBtn = "PanelBuildingRoot/bg/FixBtn";
    }
}
