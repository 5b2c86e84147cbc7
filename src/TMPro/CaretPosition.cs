namespace TMPro
{
    /// <summary>
    /// Enum containing the different caret (text cursor) placement options.
    /// </summary>
    public enum CaretPosition
    {
        /// <summary>
        /// None is 0, so a default CaretPosition places the character on neither side.
        /// </summary>
        None,
        /// <summary>
        /// The character is place to the left of the of the cursor position.
        /// </summary>
        Left,
        /// <summary>
        /// The character is place to the right of the of the cursor position.
        /// </summary>
        Right
    };
}
