/*
 * Surface kinds that SoundCollisionObject carries; FirePiece gives rocks a mass of 2 and other
 * kinds 0.5.
 */
namespace Flutter.Enums
{
    public enum ObjectMaterial
    {
        Ground,
        Metal,
        Cup,
        Rock,
        Wood,
        Fruit,
        Water
    }
}
