using System;
using System.Linq;

using Indigo;

using Microsoft.Xna.Framework;

namespace Indigo.Framework.Xna.GUI.Widgets
{
	/// <summary>
	/// Base for one named setting. Key is the lookup key in OptionsMenu and is also part of the
	/// widget names. Setting Value raises OnChange.
	/// </summary>
	public abstract class GameOption
	{
		public string Key { get; protected set; }
		/// <summary>
		/// Text displayed over the option.
		/// </summary>
		public string Text { get; set; }
		/// <summary>
		/// The value of the option.
		/// </summary>
		public virtual object Value
		{
			get
			{
				return null;
			}
			set
			{
				// Subclasses call this setter after storing their value, so handlers see the new
				// value.
				if (changed != null)
					changed(this);
			}
		}
		/// <summary>
		/// The type of the option. Computed from Value.
		/// </summary>
		public virtual Type Type
		{
			get
			{
				return null;
			}
		}
		/// <summary>
		/// The minimum value of the option.
		/// </summary>
		public virtual object Min
		{
			get
			{
				return null;
			}
		}
		/// <summary>
		/// The maximum value of the option.
		/// </summary>
		public virtual object Max
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Occurs when the value of the option has changed.
		/// </summary>
		public event OptionChangedHandler OnChange
		{
			add
			{
				changed += value;
			}
			remove
			{
				changed -= value;
			}
		}

		private OptionChangedHandler changed;
	}

	/// <summary>
	/// Min and Max default to default(T) when not given, so a slider built from such an option
	/// spans 0..0.
	/// </summary>
	public class GameOption<T> : GameOption where T : struct
	{
		public GameOption(string key, string text = "", Nullable<T> defaultValue = null,
			OptionChangedHandler onChange = null, Nullable<T> minValue = null, Nullable<T> maxValue = null)
		{
			Key = key;
			if (string.IsNullOrEmpty(text))
				this.Text = key;
			else
				this.Text = text;
			// Runs before the handler is attached, so the default value never fires onChange.
			if (defaultValue != null)
				this.Value = defaultValue.Value;
			if (minValue != null)
				min = minValue.Value;
			if (maxValue != null)
				max = maxValue.Value;
			if (onChange != null)
				this.OnChange += onChange;
		}

		private T val;
		public override object Value
		{
			get
			{
				return val;
			}
			set
			{
				// The cast requires the exact boxed type T. A boxed double assigned to a
				// GameOption<int> throws InvalidCastException.
				val = (T)value;
				base.Value = val;
			}
		}
		public override Type Type
		{
			get
			{
				// Type is the boxed value's runtime type, which equals typeof(T) for a
				// non-nullable struct.
				return Value.GetType();
			}
		}

		private T min;
		public override object Min
		{
			get
			{
				return min;
			}
		}

		private T max;
		public override object Max
		{
			get
			{
				return max;
			}
		}
	}
}
