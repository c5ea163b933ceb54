using System;
using System.Xml.Linq;

using Microsoft.Xna.Framework.Input;

using Indigo.Framework.Xml;

namespace Indigo.Framework.Xna.Input
{
    /// <summary>Mouse buttons; None is 0 so that a key-only ButtonOrKey has no button.</summary>
    public enum MouseButton
    {
        None = 0,
        Left,
        Right,
        Middle,
        XButton1,
        XButton2
    }

    /// <summary>
    /// A keyboard key or a mouse button, or neither (Empty), as bound to one keybind slot.
    /// </summary>
    public struct ButtonOrKey : IEquatable<ButtonOrKey>, IXmlSerializable<ButtonOrKey>
    {
        public static readonly ButtonOrKey Empty = new ButtonOrKey();

        public Keys Key;
        public MouseButton Button;

        public ButtonOrKey(Keys key)
        {
            Key = key;
            Button = MouseButton.None;
        }

        public ButtonOrKey(MouseButton button)
        {
            Key = Keys.None;
            Button = button;
        }

        public bool IsEmpty
        {
            get { return Key == Keys.None && Button == MouseButton.None; }
        }

        public static implicit operator ButtonOrKey(Keys key)
        {
            return new ButtonOrKey(key);
        }

        public static implicit operator ButtonOrKey(MouseButton button)
        {
            return new ButtonOrKey(button);
        }

        public bool Equals(ButtonOrKey other)
        {
            return Key == other.Key && Button == other.Button;
        }

        public override bool Equals(object obj)
        {
            return obj is ButtonOrKey && Equals((ButtonOrKey)obj);
        }

        public override int GetHashCode()
        {
            return (int)Key | ((int)Button << 16);
        }

        /// <summary>The key's or button's name, e.g. "W" or "XButton1"; "None" when empty.</summary>
        public override string ToString()
        {
            return Key != Keys.None ? Key.ToString() : Button.ToString();
        }

        /// <summary>Both parts are written, so Empty reads back as Empty.</summary>
        public XElement ToXml(string name = null)
        {
            var el = new XElement("ButtonOrKey",
                                  new XAttribute("key", Key),
                                  new XAttribute("button", Button));
            if (!string.IsNullOrEmpty(name))
                el.Add(new XAttribute("name", name));

            return el;
        }

        public ButtonOrKey FromXml(XElement xml)
        {
            Key = (Keys)Enum.Parse(typeof(Keys), xml.Attribute("key").Value);
            Button = (MouseButton)Enum.Parse(typeof(MouseButton), xml.Attribute("button").Value);
            return this;
        }
    }
}
