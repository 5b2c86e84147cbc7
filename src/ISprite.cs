/// <summary>
/// Exposes a sprite's sheet and sprite indices and a way to reset it.
/// </summary>
public interface ISprite {
	int sheetIndex { get; }
	int spriteIndex { get; }
	void ResetSprite();
}
