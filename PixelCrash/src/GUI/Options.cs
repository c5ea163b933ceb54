/*
 * Builds the game's options menu and connects its settings and key bindings to the game manager
 * and audio. CreateMenu must run first: it stores the manager, creates the menu hidden, registers
 * the settings and bindings, reorders them and then loads saved values. Every setting uses
 * OptionChanged as its callback, which applies the new value to the manager or to Audio. Load,
 * Save and GetBindings all pass through to the same static menu, so none of them can be used
 * before CreateMenu.
 */
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.GUI;
using Indigo.Framework.Xna.GUI.Widgets;
using Indigo.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace PixelCrash.GUI
{
    public static class Options
    {
        /// <summary>
        /// Set at the start of CreateMenu; OptionChanged dereferences it, so no option may fire
        /// before then.
        /// </summary>
        private static Manager manager;
        private static OptionsMenu m;
        public static OptionsMenu Menu
        {
            get { return m; }
            set { m = value; }
        }

        /// <summary>
        /// The menu fills a 640 by 480 area at the origin, and the texture names must exist in the
        /// content manager.
        /// </summary>
        public static void CreateMenu(GUIManager gui, ContentManager content, Manager gameManager, KeybindHandler requestKeybindCallback)
        {
            manager = gameManager;

            int width = 640;
            int height = 480;

            Menu = new OptionsMenu(typeof(InputTypes), gui.DefaultFont,
                Color.Black * 0.75f,
                content.LoadTexture("scrollbutton"),
                content.LoadTexture("checkon"),
                content.LoadTexture("checkoff"),
                content.LoadTexture("sliderempty"),
                content.LoadTexture("sliderfull"),
                requestKeybindCallback,
                0, 0, width, height);
            Menu.SetVisible(false);

            // Volume options run from 0 to 100 and default to 100, which OptionChanged turns into
            // full volume.
            Menu.AddOption(new GameOption<int>("SFX volume", "", 100, OptionChanged, 0, 100));
            Menu.AddOption(new GameOption<int>("Music volume", "", 100, OptionChanged, 0, 100));
            // Boolean defaults are read from the manager's current state, so the checkboxes begin
            // in step with the live settings.
            Menu.AddOption(new GameOption<bool>("Fullscreen", "", manager.IsFullscreen, OptionChanged));
            Menu.AddOption(new GameOption<bool>("Vsync", "", manager.VSync, OptionChanged));
            Menu.AddOption(new GameOption<bool>("TV effect", "", manager.TVEffect, OptionChanged));
            Menu.AddOption(new GameOption<bool>("Show FPS", "", manager.ShowFps, OptionChanged));
            
            // Each binding gives an input type, null, and then a primary and a secondary button or
            // key, and the secondary may be null.
            Menu.AddKeybind(new Keybind(
                InputTypes.MoveUp,
                null,
                Keys.W, Keys.Up));
            Menu.AddKeybind(new Keybind(
                InputTypes.MoveLeft,
                null,
                Keys.A, Keys.Left));
            Menu.AddKeybind(new Keybind(
                InputTypes.MoveDown,
                null,
                Keys.S, Keys.Down));
            Menu.AddKeybind(new Keybind(
                InputTypes.MoveRight,
                null,
                Keys.D, Keys.Right));

            Menu.AddKeybind(new Keybind(
                InputTypes.Attack,
                null,
                MouseButton.Left, null));

            Menu.AddKeybind(new Keybind(
                InputTypes.Special,
                null,
                MouseButton.Right, Keys.Space));

            Menu.AddKeybind(new Keybind(
                InputTypes.ModeUp,
                null,
                MouseButton.XButton2, Keys.Q));
            Menu.AddKeybind(new Keybind(
                InputTypes.ModeDown,
                null,
                MouseButton.XButton1, Keys.E));

            Menu.AddKeybind(new Keybind(
                InputTypes.RedMode,
                null,
                Keys.D1, null));
            Menu.AddKeybind(new Keybind(
                InputTypes.GreenMode,
                null,
                Keys.D2, null));
            Menu.AddKeybind(new Keybind(
                InputTypes.BlueMode,
                null,
                Keys.D3, null));

            // Called after every option and binding is added and before Load, so saved values are
            // read into the final layout.
            Menu.Reorder();

            Load();
        }

        public static void Load()
        {
            Menu.LoadFromFile("options.xml");
        }

        /// <summary>
        /// Writes to the same relative file that Load reads, so the settings carry over between
        /// runs.
        /// </summary>
        public static void Save()
        {
            Menu.SaveToFile("options.xml");
        }

        public static IEnumerable<ButtonOrKey> GetBindings(InputTypes function)
        {
            return Menu.GetBindings(function);
        }

        /// <summary>
        /// Matches on the same strings that CreateMenu used as option names, so renaming one
        /// without the other makes that option fall through to default and do nothing.
        /// </summary>
        private static void OptionChanged(GameOption option)
        {
            switch (option.Key)
            {
                case "Fullscreen":
                    {
                        // ToggleFullscreen flips the mode and does not set it, so it is called
                        // only when the new value differs from the current mode.
                        if ((bool)option.Value != manager.IsFullscreen)
                            manager.ToggleFullscreen();
                    }
                    break;
                case "Vsync":
                    {
                        manager.SetVsync((bool)option.Value, true);
                    }
                    break;
                case "TV effect":
                    {
                        manager.TVEffect = (bool)option.Value;
                    }
                    break;
                case "Show FPS":
                    {
                        manager.ShowFps = (bool)option.Value;
                    }
                    break;
                case "SFX volume":
                    {
                        // Maps the 0 to 100 slider onto a fraction, for example 75 becomes 0.75f.
                        Audio.SfxVolume = ((int)option.Value) / 100f;
                    }
                    break;
                case "Music volume":
                    {
                        Audio.MusicVolume = ((int)option.Value) / 100f;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
