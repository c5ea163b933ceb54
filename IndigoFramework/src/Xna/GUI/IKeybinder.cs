using Indigo.Framework.Xna.Input;

namespace Indigo.Framework.Xna.GUI
{
    /// <summary>
    /// Raised when a keybinder waits for the next input; the host answers with BindKey or
    /// CancelBind.
    /// </summary>
    public delegate void KeybindHandler(IKeybinder keybinder);

    /// <summary>
    /// Something that waits for an input to bind.
    /// </summary>
    public interface IKeybinder
    {
        void BindKey(ButtonOrKey input);
        void CancelBind();
    }
}
