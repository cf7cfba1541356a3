/// <summary>
/// The worlds by TrackManager index: edit is the custom-tracks world (TrackManager.CustomWorld).
/// </summary>
public enum World
{
	city = 0,
	park = 1,
	space = 2,
	edit = 3
}
