/*
 * Tracks progress through a typed letter sequence. Call Check once per update with the current and
 * previous keyboard states. It advances a shared index when the expected key is released and
 * resets the index when any other letter is released. It returns true on the call that completes
 * the sequence, and the next call wraps the index back to zero.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Indigo.Framework.IO;

namespace Indigo.Framework.Xna.Input
{
    public class CheatCode
    {
        /// <summary>
        /// Letters whose release counts as a wrong keystroke and restarts the sequence; releases of
        /// other keys are ignored.
        /// </summary>
        private static Keys[] keysToCheck = new Keys[]
        {
            Keys.A, Keys.B, Keys.C, Keys.D, Keys.E, Keys.F, Keys.G, Keys.H, Keys.I, Keys.J, Keys.K,
            Keys.L, Keys.M, Keys.N, Keys.O, Keys.P, Keys.Q, Keys.R, Keys.S, Keys.T, Keys.U, Keys.V,
            Keys.W, Keys.X, Keys.Y, Keys.Z
        };

        // Properties
        public String Code { get; private set; }
        public Cheats Type { get; private set; }

        // Data
        private int index = 0;

        // Constructor
        public CheatCode(String code, Cheats cheatType)
        {
            // Upper-cased so that each character matches a Keys member name such as A.
            Code = code.ToUpperInvariant();
            Type = cheatType;
        }

        // Methods
        public bool Check(KeyboardState keyboard, KeyboardState lastState)
        {
            //ensure the index isn't longer than the code
            if (index >= Code.Length)
            {
                // Starts over after a completed code has returned true.
                index = 0;
            }

            string currentCharacter = Code[index].ToString();
            Keys key = Keys.None;

            try
            {
                // Enum.Parse also accepts numeric strings, so a digit character yields the Keys
                // value with that number. The check below decides whether it counts.
                key = (Keys)Enum.Parse(typeof(Keys), currentCharacter);
                //if the enum contains the parsed key or the key is a value
                //that can be formed by combining other keys, continue
                if (Enum.IsDefined(typeof(Keys), key) || key.ToString().Contains(","))
                {
                    //increment index or reset it
                    if (KeyPressed(key, keyboard, lastState))
                    {
                        index++;
                    }
                    else
                    {
                        foreach (Keys keyToCheck in keysToCheck)
                        {
                            if (KeyPressed(keyToCheck, keyboard, lastState))
                            {
                                // A release of any other letter restarts from zero without
                                // counting that letter as the first character. For code AB,
                                // releasing A, A, B leaves it incomplete.
                                index = 0;
                            }
                        }
                    }
                }
                else
                {
                    Dev.WriteLine(IO.LogType.Warning, "{0} in code '{1}' is not an underlying value of the Keys enumeration.", currentCharacter, Code);
                }
            }
            // check if this is not a key, show error if it isn't
            catch (ArgumentException)
            {
                // The index does not move, so the same message repeats on every call until the
                // code changes.
                Dev.WriteLine(IO.LogType.Error, "'{0}' in code '{1}' is not a member of the Keys enumeration!", currentCharacter, Code);
            }

            //the code has been entered
            if (index == Code.Length)
            {
                return true;
            }

            return false;
        }

        private bool KeyPressed(Keys key, KeyboardState keyboard, KeyboardState lastState)
        {
            // A key counts on release: up now but down in the previous state.
            return keyboard.IsKeyUp(key) && lastState.IsKeyDown(key);
        }

        public override string ToString()
        {
            // The runtime type name, followed by ":" and the code when one is set.
            string result = this.GetType().Name;

            if (!string.IsNullOrEmpty(Code))
            {
                result += ":" + Code;
            }

            return result;
        }
    }
}
