namespace Indigo.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// A control whose value can be set from a stored option.
    /// </summary>
    public interface IValueWidget
    {
        void SetValue(object value);
    }
}
