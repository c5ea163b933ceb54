using System;
using System.Collections.Generic;
using System.Linq;

using Indigo;
using Indigo.Framework.Xna.Input;

using Microsoft.Xna.Framework;

namespace Indigo.Framework.Xna.GUI.Widgets
{
	/// <summary>
	/// Object that represents a keybind. 
	/// </summary>
	public class Keybind
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="function">The function of this keybind. The binding will return this enum if this keybind is triggered.</param>
		/// <param name="text">The text representing the function. If null or empty, the function text used.</param>
		/// <param name="binds">The buttons or keys to listen for.</param>
		public Keybind(Enum function, string text = null, params Nullable<ButtonOrKey>[] binds)
			: this(function, text)
		{
			// A null entry keeps its slot as Empty, so index 0 and index 1 stay aligned with the
			// menu's two bind controls.
			foreach (var but in binds)
			{
				if (but.HasValue)
					this.binds.Add(but.Value);
				else
					this.binds.Add(ButtonOrKey.Empty);
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="function">The function of this keybind. The binding will return this enum if this keybind is triggered.</param>
		/// <param name="text">The text representing the function. If null or empty, the function text used.</param>
		/// <param name="binds">The buttons or keys to listen for.</param>
		public Keybind(Enum function, string text = null, params ButtonOrKey[] binds)
			: this(function, text)
		{
			this.binds.AddRange(binds);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="function">The function of this keybind. The binding will return this enum if this keybind is triggered.</param>
		/// <param name="text">The text representing the function. If null or empty, the function text used.</param>
		public Keybind(Enum function, string text = null)
		{
			this.function = function;
			binds = new List<ButtonOrKey>();
			// Whitespace-only text also falls back to the function's enum name.
			if (string.IsNullOrWhiteSpace(text))
				this.text = this.function.ToString();
			else
				this.text = text;
		}

		Enum function;
		string text;
		List<ButtonOrKey> binds;

		/// <summary>
		/// An index past the end reads as Empty rather than throwing. A negative index still
		/// throws.
		/// </summary>
		public ButtonOrKey GetBind(int index)
		{
			if (index >= binds.Count)
				return ButtonOrKey.Empty;
			else
				return binds[index];
		}

		public void SetBind(int index, ButtonOrKey bind)
		{
			// Pads with Empty up to the index so that setting slot 1 on an empty list works.
			if (index >= binds.Count)
				while (binds.Count <= index)
					binds.Add(ButtonOrKey.Empty);
			binds[index] = bind;
		}

		/// <summary>
		/// Keeps the given list itself, so later changes the caller makes to it show through here.
		/// </summary>
		public void SetBinds(List<ButtonOrKey> list)
		{
			binds = list;
		}

		/// <summary>
		/// Gets the function of this keybind.
		/// </summary>
		public Enum Function
		{
			get
			{
				return function;
			}
		}

		/// <summary>
		/// Gets the read only list of buttons or keys bound to this keybind.
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyCollection<ButtonOrKey> Binds
		{
			get
			{
				// The wrapper is a view over the live list and reflects later SetBind calls.
				return new System.Collections.ObjectModel.ReadOnlyCollection<ButtonOrKey>(binds);
			}
		}

		/// <summary>
		/// Gets or sets the text representation of this keybind.
		/// </summary>
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}
	}
}
