namespace Indigo.Framework.Xna.Input
{
    /// <summary>Cheat kinds a CheatCode can stand for.</summary>
    public enum Cheats
    {
        None
    }
}
