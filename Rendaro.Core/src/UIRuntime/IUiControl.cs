namespace Rendaro.UIRuntime
{
    /// <summary>
    /// A control of the patch UI.
    /// </summary>
    public interface IUiControl
    {
        /// <summary>
        /// False when the patch's values are not shown on the control, only taken from it.
        /// </summary>
        bool EnableBindToMe { get; }
        bool IsSmoothEnabled { get; }
        bool WasChangedByUser { get; set; }
    }

    public enum ControlSize
    {
        S,
        M,
        L
    }
}
