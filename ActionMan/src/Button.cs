namespace ActionMan
{
    /// <summary>
    /// The wizard's frame buttons that pages may switch through MainForm.
    /// </summary>
    public enum Button
    {
        Next,
        Cancel
    }
}
