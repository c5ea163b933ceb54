namespace Indigo.Framework.Xna
{
    /// <summary>
    /// Which display mode fullscreen prefers when none matches the game's size: one as wide and
    /// taller (Stretch), or one as tall and wider (PillarBox).
    /// </summary>
    public enum FullscreenMode
    {
        PillarBox,
        Stretch
    }
}
