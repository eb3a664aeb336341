namespace UI
{
    public enum EListType
    {
        None
    }

    public enum EValueType
    {
        None
    }

    /// <summary>
    /// Where UICheckBox draws its box: at the top, or centred on the height.
    /// </summary>
    public enum ECheckAlign
    {
        Top,
        Center
    }
}
