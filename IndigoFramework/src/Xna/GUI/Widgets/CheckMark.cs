/*
 * Two-state image widget that swaps between an unchecked and a checked texture and notifies
 * OnCheck subscribers. Every write to Checked updates the texture and raises the handlers, whether
 * it comes from Click toggling the value or SetValue converting an object. OnCheck's add and
 * remove use a compare-exchange retry loop, so subscriptions can change from several threads
 * without a lock.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Indigo.Framework.IO;

namespace Indigo.Framework.Xna.GUI.Widgets
{
    /// <summary>Event for when the value of a CheckMark is changed by the user.</summary>
    /// <param name="w">CheckMark widget</param>
    /// <param name="val">value of the CheckMark</param>
    public delegate void CheckedEventHandler(Widget w, bool val);

    public class CheckMark : ImageWidget, IValueWidget
    {
        /// <summary>
        /// Swapped into the base texture as Checked changes: onTex for true, offTex for false.
        /// </summary>
        private SourceTexture onTex;
        private SourceTexture offTex;

        /// <summary>
        /// Current state; it is read and written only through Checked after construction.
        /// </summary>
        private bool val;

        #region OnCheck

        /// <summary>
        /// Backing delegate for OnCheck; null while nobody is subscribed.
        /// </summary>
        private CheckedEventHandler checkHandlers;

        public event CheckedEventHandler OnCheck
        {
            add
            {
                // Takes a snapshot, builds a new combined delegate from it, and publishes that
                // delegate only if the field still holds the snapshot.
                CheckedEventHandler onCheck = checkHandlers;
                CheckedEventHandler initial;
                do
                {
                    initial = onCheck;
                    CheckedEventHandler combined = (CheckedEventHandler)Delegate.Combine(initial, value);
                    // If another thread changed checkHandlers between the read and the swap, the swap fails
                    // and the loop retries using the new value.
                    onCheck = System.Threading.Interlocked.CompareExchange
                        <CheckedEventHandler>(ref checkHandlers, combined, initial);
                } while (onCheck != initial);
            }
            remove
            {
                CheckedEventHandler onCheck = checkHandlers;
                CheckedEventHandler initial;
                do
                {
                    initial = onCheck;
                    // Delegate.Remove yields null once the last handler goes, which the Checked
                    // setter treats as no subscribers. Removing a handler that is not subscribed
                    // leaves the list as it was.
                    CheckedEventHandler combined = (CheckedEventHandler)Delegate.Remove(initial, value);
                    onCheck = System.Threading.Interlocked.CompareExchange
                        <CheckedEventHandler>(ref checkHandlers, combined, initial);
                } while (onCheck != initial);
            }
        }

        #endregion

        /// <summary>
        /// Chains to the named constructor with an empty name.
        /// </summary>
        public CheckMark(int x, int y, SourceTexture uncheckedTexture, SourceTexture checkedTexture, bool initialValue = false)
            : this("", x, y, uncheckedTexture, checkedTexture, initialValue)
        {
            onTex = checkedTexture;
            offTex = uncheckedTexture;
            val = initialValue;
        }

        /// <summary>
        /// The base gets the texture matching the initial state. The constructor sets val directly,
        /// so no OnCheck fires during construction.
        /// </summary>
        public CheckMark(string name, int x, int y, SourceTexture uncheckedTexture, SourceTexture checkedTexture, bool initialValue = false)
            : base(name, initialValue ? checkedTexture : uncheckedTexture, x, y)
        {
            onTex = checkedTexture;
            offTex = uncheckedTexture;
            val = initialValue;
        }

        // Action methods.
        #region Actions
        #region Click()

        public override void Click()
        {
            Checked = !Checked;
        }

        #endregion

        #region SetValue(object)

        public void SetValue(object val)
        {
            try
            {
                // Convert.ToBoolean takes a bool, a number (nonzero is true) or a "true"/"false"
                // string in any case. Null converts to false.
                this.Checked = Convert.ToBoolean(val);
            }
            catch (Exception ex)
            {
                // Only cast and format failures are logged, and they leave the value unchanged.
                // Every other exception propagates to the caller.
                if (ex is InvalidCastException || ex is FormatException)
                {
                    Dev.WriteLine(IO.LogType.Error,
                        "Exception of type '{0}' occurred while casting value '{1}' of type '{2}' to bool in '{3}'. Value was not set.",
                        ex.GetType().ToString(), val.ToString(), val.GetType().ToString(), this.ToString());
                }
                else { throw; }
            }
        }

        #endregion
        #endregion

        // Properties.
        #region Checked

        public bool Checked
        {
            get { return val; }
            set
            {
                // Handlers run on every assignment, even one that repeats the current value, and
                // receive the new value.
                val = value;
                
                if (val)
                { texture = onTex; }
                else
                { texture = offTex; }

                if (checkHandlers != null)
                {
                    checkHandlers(this, val);
                }
            }
        }

        #endregion
    }
}
