/// <summary>
/// Layers of the cut-in windows; effects are drawn by the UI camera.
/// </summary>
public enum EBattleUILayer
{
	EFFECT = Layer.UI,
}
