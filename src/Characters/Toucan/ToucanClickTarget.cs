/*
 * Toucan click target; all behaviour comes from AnimalClickTarget<ToucanController>.
 */
namespace Flutter.Characters.Toucan
{
	public class ToucanClickTarget : AnimalClickTarget<ToucanController>
	{
	}
}
