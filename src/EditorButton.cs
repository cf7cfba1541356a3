/// <summary>
/// Editor toolbar buttons. The names are written into track files as element keys, and the
/// numbers name the toolbar sprites ("editorSheet/N").
/// </summary>
public enum EditorButton
{
	terrain,
	fire,
	ice,
	box,
	pipe,
	bridge,
	rope,
	swing,
	seesaw,
	windmill,
	offsetseesaw,
	offsetseesawauto,
	elevator,
	coastercar,
	rocket,
	mine,
	zombie,
	gascan,
	sign,
	background,
	origin,
	reset,
	save,
	share,
	trash
}
