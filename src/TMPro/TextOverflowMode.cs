namespace TMPro
{
    /// <summary>
    /// Enum containing Text Overflow options.
    /// </summary>
	public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page };

    /// <summary>
    /// Render is 0xFF, all eight low bits set, and DontRender is 0.
    /// </summary>
    public enum TextRenderFlags { DontRender = 0x0, Render = 0xFF };

    /// <summary>
	/// Enum Mapping Options.
    /// </summary>
	public enum TextureMappingOptions { Character, Line, Paragraph, MatchAspect };


    /// <summary>
    /// Enum containing Masking options.
    /// </summary>
    public enum MaskingTypes { MaskOff = 0, MaskHard = 1, MaskSoft = 2 };

    /// <summary>
    /// Percentage is 0 and so is the default offset mode.
    /// </summary>
    public enum MaskingOffsetMode { Percentage, Pixel };
}
