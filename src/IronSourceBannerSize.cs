/// <summary>
/// Banner size values, numbered from 1.
/// </summary>
public enum IronSourceBannerSize
{
	BANNER = 1,
	LARGE_BANNER = 2,
	RECTANGLE_BANNER = 3
}
