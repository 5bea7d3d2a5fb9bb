/// <summary>
/// Values of Vantage.type: how a vantage shot moves the camera.
/// </summary>
public class VantageType
{
	public const int Translate = 0;
	public const int Rotate = 1;
	public const int TranslateAndRotate = 2;
}
