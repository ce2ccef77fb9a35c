/*
 * Names the three panels; their numeric values follow declaration order, from 0 to 2.
 */
namespace DigitalColoring
{
    /// <summary>
    /// UI界面类型，名称即UIPanelPrefabs下预制体的名称
    /// </summary>
    public enum PanelType
    {
        SelectionPanel,
        GamePanel,
        CompletedPanel
    }
}
