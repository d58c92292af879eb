/*
 * Declares the enumerations for animation kinds, end-of-game outcomes, screens, text anchor
 * positions and whose turn it is.
 */
namespace SacculusStrategy
{
    public enum AnimType
    {
        None, Melee, Movement, MissileShot, EndTurn, Deblacken, Delighten, Fadeaway, Finish, Fadetext, Explosion
    }
    public enum EndType
    {
        /// <summary>
        /// None is listed last, so default(EndType) is Victory, not None.
        /// </summary>
        Victory, Defeat, None
    }
    public enum Screen
    {
        Help, Menu, Campaign, StoryArc, Bonus, Level, LoadingLevel, Credits, Credits2, ConcreteBonus, Advertisement
    }
    public enum TextAlignment
    {
        TopLeft, TopRight, Top, Bottom, BottomLeft, BottomRight, Left, Middle, Right
    }
    public enum Turn
    {
        Player, Enemy
    }
}
