/// <summary>
/// Banner placement values, top or bottom, numbered from 1.
/// </summary>
public enum IronSourceBannerPosition
{
	TOP = 1,
	BOTTOM = 2
}
