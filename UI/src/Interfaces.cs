namespace UI
{
    /// <summary>
    /// A panel that UISplitter can resize.
    /// </summary>
    public interface IPanel
    {
        int Width { get; set; }
        int Height { get; set; }
        int Top { get; set; }
        int Left { get; set; }
        void Invalidate();
    }

    /// <summary>
    /// A node of a tree control.
    /// </summary>
    public interface ITreeNode
    {
    }

    /// <summary>
    /// Marks the UIBaseForm class of a module DLL that the program loads.
    /// </summary>
    public interface IFormModule
    {
    }
}
