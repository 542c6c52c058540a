/*
 * Names a toucan's three postures; Stand, value 0, is the default.
 */
namespace Flutter.Characters.Toucan
{
	public enum ToucanPosture
	{
		Stand,
		Sit,
		Sleep
	}
}
