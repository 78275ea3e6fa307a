/// <summary>
/// Layer numbers set on GameObject.layer.
/// </summary>
public enum Layer
{
	UI = 5,
}
