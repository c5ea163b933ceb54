/*
 * Builds a scrollable settings panel that pairs typed game options (a checkmark for bool, a slider
 * for int, float and double) with two-slot key bindings. Each option and keybind is kept in a
 * dictionary keyed by name and shown in a row widget named with a prefix plus that key, and widget
 * events write back to the model through those row names. Rebinding is a two-step handshake: a
 * KeybindControl request records the active control and invokes the host callback, and the host
 * later answers with BindKey or CancelBind. Reorder lays the rows out and sets the height that
 * Scroll clamps to, while OptionsToXml and OptionsFromXml save and restore values and binds.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

using Indigo;
using Indigo.Framework.Xna.Input;
using Indigo.Framework.Xml;
using Indigo.Framework.Input;

using Microsoft.Xna.Framework;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Indigo.Framework.Xna.GUI.Widgets
{
	public class OptionsMenu : FrameWidget, IKeybinder
	{


		public OptionsMenu(Type inputType, Fonts.Font font, Color color, SourceTexture scrollButtonTexture, SourceTexture checkOn, SourceTexture checkOff, SourceTexture sliderBase,
			SourceTexture sliderBar, KeybindHandler keybindRequestCallback, int x, int y, int width, int height, Padding? padding = null)
			: base(color, x, y, width, height)
		{
			Font = font;
			// A missing padding defaults to 5 on every side, and the same value later sizes the
			// options container.
			if (padding == null)
				padding = new Padding(5);
			SetPadding(padding.Value);
			this.checkOn = checkOn;
			this.checkOff = checkOff;
			this.sliderBar = sliderBar;
			this.sliderBase = sliderBase;
			this.activeKeybindControl = null;
			this.keybindRequestCallback = keybindRequestCallback;
			this.inputType = inputType;
			gameOptions = new Dictionary<string, GameOption>();
			keybinds = new Dictionary<string, Keybind>();
			// The scroll buttons sit at the right edge of the client area, one at the top and one
			// at the bottom; they are created before the container because CreateOptionsContainer
			// reads buttonUp.Width.
			AddChild(buttonUp = new ScrollButton(scrollButtonTexture, clientArea.Width - scrollButtonTexture.Width, 0, ScrollButtonFacing.Up));
			AddChild(buttonDown = new ScrollButton(scrollButtonTexture, clientArea.Width - scrollButtonTexture.Width,
				clientArea.Height - scrollButtonTexture.Height, ScrollButtonFacing.Down));
			CreateOptionsContainer(padding.Value);
			buttonUp.OnClick += buttonUp_OnClick;
			buttonDown.OnClick += buttonDown_OnClick;
		}

		protected virtual void CreateOptionsContainer(Padding padding)
		{
			// The container fills the client area except for the scroll button column and the
			// right padding, so rows never overlap the buttons.
			AddChild(optionsContainer = new FrameWidget(Color.Black * .5f, 0, 0, clientArea.Width - buttonUp.Width - padding.Right, clientArea.Height));
			optionsContainer.SetPadding(5);
		}

		void buttonUp_OnClick(Widget source)
		{
			// Positive units move the view up, toward the first row; see Scroll.
			double? units = 1;
			Scroll(ref units);
		}

		void buttonDown_OnClick(Widget source)
		{
			double? units = -1;
			Scroll(ref units);
		}

		public void AddKeybind(Keybind kb)
		{
			// Keybinds are keyed by the function's name, so adding a second keybind whose function
			// prints the same throws from Dictionary.Add before any widget is built.
			keybinds.Add(kb.Function.ToString(), kb);
			string name = kb.Function.ToString();
			Widget newOption = new Widget(keybindPrefix + name, 0, 0, 10, 10);
			Label lblOption = new Label("label", name, Font, 0, 0, false, false);
			newOption.SetSize(optionsContainer.ClientWidth, lblOption.Height + 2);
			newOption.SetPadding(new Padding(5, 1, 10, 1));
			newOption.AddChild(lblOption);
			// Each slot gets a third of the row minus one row height, leaving room for its square
			// delete button; for a row 300 wide and 20 high, wid is 80 and the first slot starts
			// at x 100.
			int wid = newOption.Width / 3 - newOption.Height;
			// The control names "0" and "1" are the bind indices that ChangeKeybind and
			// OptionsFromXml parse back.
			KeybindControl k1 = new KeybindControl("0", Font, wid + newOption.Height, 0, wid, lblOption.Height);
			KeybindDeleteControl kd;
			// GetBind returns Empty past the end of the list, which GetStringFromBind shows as
			// blank text.
			ButtonOrKey? bind = kb.GetBind(0);
			if (bind != null)
			{
				k1.Text = GetStringFromBind(bind.Value);
			}
			kd = new KeybindDeleteControl(k1, Font, k1.Right, 0, k1.Height, k1.Height);
			kd.OnClick += kbDelCtrl_OnClick;
			k1.OnRequestKeybind += kbCtrl_OnRequestKeybind;
			newOption.AddChild(k1);
			newOption.AddChild(kd);
			k1 = new KeybindControl("1", Font, kd.Right, 0, wid, lblOption.Height);
			bind = kb.GetBind(1);
			if (bind != null)
			{
				k1.Text = GetStringFromBind(bind.Value);
			}
			kd = new KeybindDeleteControl(k1, Font, k1.Right, 0, k1.Height, k1.Height);
			kd.OnClick += kbDelCtrl_OnClick;
			k1.OnRequestKeybind += kbCtrl_OnRequestKeybind;
			newOption.AddChild(k1);
			newOption.AddChild(kd);
			optionsContainer.AddChild(newOption);
		}

		protected virtual void ChangeKeybind(KeybindControl control, ButtonOrKey input)
		{
			// The row name minus its prefix gives the function name and the control's name gives
			// the slot: a control "1" in row "keybind:Jump" writes slot 1 of the Jump keybind.
			var name = control.Parent.Name.Substring(keybindPrefix.Length);
			int bind = Convert.ToInt32(control.Name, CultureInfo.InvariantCulture);
			keybinds[name].SetBind(bind, input);
			control.Text = GetStringFromBind(input);
		}

		protected virtual void ChangeKeybind(Keybind kb, int index, ButtonOrKey input)
		{
			kb.SetBind(index, input);
			KeybindControl control;
			// The control is found by row and slot name so the shown text follows the model when
			// BindKey clears a duplicate elsewhere.
			if ((control = optionsContainer.NamedChildren[keybindPrefix + kb.Function.ToString()].NamedChildren[index.ToString(CultureInfo.InvariantCulture)] as KeybindControl) != null)
			{
				control.Text = GetStringFromBind(input);
			}
		}

		void kbCtrl_OnRequestKeybind(KeybindControl control)
		{
			// Kept until BindKey or CancelBind; a second request simply replaces it.
			activeKeybindControl = control;
			var cb = keybindRequestCallback;
			if (cb != null)
			{
				// The menu passes itself as the keybinder so the host can answer with BindKey or
				// CancelBind.
				cb(this);
			}
		}

		void kbDelCtrl_OnClick(Widget source)
		{
			KeybindDeleteControl kdc;
			if ((kdc = source as KeybindDeleteControl) != null)
			{
				// Clearing writes Empty into the slot, which keeps the list length and shows blank
				// text.
				ChangeKeybind(kdc.KeybindControl, ButtonOrKey.Empty);
			}
		}

		/// <summary>
		/// Signals the options manager that a button has been pressed.
		/// </summary>
		/// <param name="input">The button pressed.</param>
		public void BindKey(ButtonOrKey input)
		{
			if (activeKeybindControl == null)
				return;
			// With duplicates disallowed, every slot holding this input in every keybind is
			// cleared first, including the slot about to be rebound; IndexOf is rerun each pass
			// because Binds wraps the live list, so a keybind holding the input in both slots is
			// cleared twice.
			if (!allowDuplicateBinds)
			{
				foreach (Keybind k in keybinds.Values)
				{
					if (k.Binds.Contains(input))
					{
						int index;
						while ((index = k.Binds.IndexOf(input)) >= 0)
						{
							ChangeKeybind(k, index, ButtonOrKey.Empty);
						}
					}
				}
			}
			// The input then goes into the requested slot, and the control loses focus.
			ChangeKeybind(activeKeybindControl, input);
			activeKeybindControl.Unfocus();
			activeKeybindControl = null;
		}

		/// <summary>
		/// Signals the options manager that a button bind was cancelled.
		/// </summary>
		public void CancelBind()
		{
			if (activeKeybindControl == null)
				return;
			activeKeybindControl.CancelBind();
			activeKeybindControl = null;
		}

		/// <summary>
		/// Gets the buttons bound to specified key enumeration in this options menu.
		/// </summary>
		/// <param name="function">The function enumeration.</param>
		/// <returns></returns>
		public ReadOnlyCollection<ButtonOrKey> GetBindings(Enum function)
		{
			// Throws from the dictionary indexer if no keybind was added under this function name.
			return keybinds[function.ToString()].Binds;
		}

		protected string GetStringFromBind(ButtonOrKey bind)
		{
			if (bind.IsEmpty)
				return "";
			else
				return bind.ToString();
		}

		public void AddOption(GameOption option)
		{
			// A duplicate key throws from Dictionary.Add before the row is built.
			gameOptions.Add(option.Key, option);
			Widget newOption = new Widget(optionPrefix + option.Key, 0, 0, 10, 10);
			Label lblOption = new Label("label", option.Text, Font, 0, 0, false, false);
			newOption.SetSize(optionsContainer.ClientWidth, lblOption.Height + 2);
			newOption.SetPadding(new Padding(5, 1, 10, 1));
			newOption.AddChild(lblOption);
			// Type comes from the boxed value, so GameOption<bool> reports bool; options of other
			// types get a label row with no control.
			if (option.Type == typeof(bool))
			{
				var bOp = option as GameOption<bool>;
				if (bOp != null)
				{
					var cb = new CheckMark(optionCtrlName, newOption.ClientWidth - checkOn.Width, 0, checkOff, checkOn, (bool)bOp.Value);
					cb.OnCheck += check_OnCheck;
					newOption.AddChild(cb);
				}
			}
			else if (option.Type == typeof(int) || option.Type == typeof(float) || option.Type == typeof(double))
			{
				double val, min, max;
				// Each numeric type is unboxed with its exact type before widening to double,
				// since unboxing to another type throws; Min and Max are 0 when the option was
				// built without them, giving a 0 to 0 slider.
				if (option.Type == typeof(int))
				{
					val = (int)option.Value;
					min = (int)option.Min;
					max = (int)option.Max;
				}
				else if (option.Type == typeof(float))
				{
					val = (float)option.Value;
					min = (float)option.Min;
					max = (float)option.Max;
				}
				else
				{
					val = (double)option.Value;
					min = (double)option.Min;
					max = (double)option.Max;
				}
				Slider s = new Slider(optionCtrlName, Font, sliderBase, sliderBar, newOption.ClientWidth - sliderBase.Width, 0, sliderBase.Width, min, max, val, true, 0);
				s.OnValueChanged += slider_OnValueChanged;
				newOption.AddChild(s);
			}
			optionsContainer.AddChild(newOption);
		}

		protected virtual void slider_OnValueChanged(Widget source, double newValue)
		{
			// Handlers find their option through the row name, so the row must keep the name
			// optionPrefix plus the key.
			string optionName = source.Parent.Name.Substring(optionPrefix.Length);
			var option = gameOptions[optionName];
			if (option.Type == typeof(int) || option.Type == typeof(float) || option.Type == typeof(double))
			{
				// The slider reports a double. Int options are rounded and float options narrowed to
				// match the exact-type cast in GameOption<T>.Value.
				if (option.Type == typeof(int))
					option.Value = Calc.Round(newValue);
				else if (option.Type == typeof(float))
					option.Value = (float)newValue;
				else
					option.Value = newValue;
			}
		}

		protected virtual void check_OnCheck(Widget source, bool newValue)
		{
			string optionName = source.Parent.Name.Substring(optionPrefix.Length);
			GameOption<bool> op;
			// The as-cast skips options that are not GameOption<bool>.
			if ((op = gameOptions[optionName] as GameOption<bool>) != null)
			{
				op.Value = newValue;
			}
		}

		public void RemoveOption(GameOption option)
		{
			RemoveOption(option.Key);
		}

		public void RemoveOption(string key)
		{
			// Removes the dictionary entry and the option's row widget.
			gameOptions.Remove(key);
			Widget row;
			// TryGetValue keeps the removal of an absent row from throwing; the remaining rows
			// keep their positions until Reorder runs.
			if (optionsContainer.NamedChildren.TryGetValue(optionPrefix + key, out row))
				optionsContainer.RemoveChild(row);
		}

		/// <summary>
		/// Reorders the items in this options menu, placing new options at the end.
		/// </summary>
		public void Reorder()
		{
			// Options are stacked from the top in the order gameOptions.Values yields them, then a
			// gap of one font line, then the keybind rows; a key without a matching row widget
			// throws from the indexer.
			int y = 0;
			foreach (var item in gameOptions.Values)
			{
				var widget = optionsContainer.NamedChildren[optionPrefix + item.Key];
				widget.SetPosition(widget.X, y);
				y += widget.Height;
			}
			y += Font.GetLineSize(Font.DefaultSize);
			foreach (var kb in keybinds.Values)
			{
				var widget = optionsContainer.NamedChildren[keybindPrefix + kb.Function.ToString()];
				widget.SetPosition(widget.X, y);
				y += widget.Height;
			}
			// Scroll uses this total as the scrollable extent; before the first Reorder it is 0,
			// so the view cannot move.
			optionsHeight = y;
		}

		public override void Scroll(ref Nullable<double> units)
		{
			var curPos = optionsContainer.View;
			// One unit is one font line, rounded; with a 16 pixel line, units of -1 move the view
			// down 16.
			curPos.Y -= Calc.Round(units.Value * Font.GetLineSize(Font.DefaultSize));
			if (curPos.Y < 0)
				curPos.Y = 0;
			// The upper bound is the overflow height: 400 of rows in a 300 high client area allow
			// Y from 0 to 100, and shorter content pins Y at 0.
			if (curPos.Y > Math.Max(optionsHeight - optionsContainer.ClientHeight, 0))
				curPos.Y = Math.Max(optionsHeight - optionsContainer.ClientHeight, 0);
			optionsContainer.SetView(curPos);
		}

		public XElement OptionsToXml()
		{
			// The output is a Configuration element with an Options child holding one typed entry
			// per option, named by its key, and a Keybinds child holding one enumeration per
			// keybind, named by its function.
			var doc = new XElement("Configuration");
			var gOptions = new XElement("Options");
			var kOptions = new XElement("Keybinds");
			doc.Add(gOptions);
			doc.Add(kOptions);
			foreach (var i in gameOptions.Values)
			{
				// Both the reported Type and the as-cast must match; an option of any other type
				// is not written.
				if (i.Type == typeof(bool))
				{
					GameOption<bool> opt;
					if ((opt = i as GameOption<bool>) != null)
						gOptions.Add(IntegralToXml.ToXml((bool)opt.Value, opt.Key));
				}
				else if (i.Type == typeof(int))
				{
					GameOption<int> opt;
					if ((opt = i as GameOption<int>) != null)
						gOptions.Add(IntegralToXml.ToXml((int)opt.Value, opt.Key));
				}
				else if (i.Type == typeof(float))
				{
					GameOption<float> opt;
					if ((opt = i as GameOption<float>) != null)
						gOptions.Add(IntegralToXml.ToXml((float)opt.Value, opt.Key));
				}
				else if (i.Type == typeof(double))
				{
					GameOption<double> opt;
					if ((opt = i as GameOption<double>) != null)
						gOptions.Add(IntegralToXml.ToXml((double)opt.Value, opt.Key));
				}
			}
			foreach (var i in keybinds.Values)
			{
				kOptions.Add(IEnumerableToXml.ToXml(i.Binds, i.Function.ToString()));
			}
			return doc;
		}

		public void OptionsFromXml(XElement xmlDoc)
		{
			if (xmlDoc == null)
				return;

			string what = "Configuration";
			// Configuration is looked up as a child of the given element, not as the element
			// itself.
			var doc = xmlDoc.Element(what);
			if (doc == null)
			{
				Dev.WriteLine(IO.LogType.Warning, "Root node '{0}' not found in xml options file, configuration not read.", what);
				return;
			}
			if (doc.Element("Options") != null)
			{
				foreach (var item in doc.Element("Options").Elements())
				{
					var name = item.AttributeToString("name");
					if (!String.IsNullOrEmpty(name) && gameOptions.ContainsKey(name))
					{
						// The parsed value's boxed type must match the option's type exactly, or
						// the cast inside Value throws and the catch logs and skips this option.
						var value = item.Parse();
						try
						{
							gameOptions[name].Value = value.Value;
							var widgetName = optionPrefix + name;
							// After the model is set, the row's control is updated so that it
							// shows the loaded value.
							if (optionsContainer.NamedChildren.ContainsKey(widgetName) && optionsContainer.NamedChildren[widgetName].NamedChildren.ContainsKey(optionCtrlName))
							{
								IValueWidget widget;
								if ((widget = optionsContainer.NamedChildren[widgetName].NamedChildren[optionCtrlName] as IValueWidget) != null)
								{
									widget.SetValue(gameOptions[name].Value);
								}
							}
						}
						catch (Exception ex)
						{
							Dev.WriteLine(IO.LogType.Error, "Exception of type '{0}' occurred while loading game option '{1}' of type '{2}' with value '{3}' where a value of type '{4}' was expected. Option ignored.", ex.GetType().ToString(), name, value.Value.GetType().ToString(), value.Value.ToString(), gameOptions[name].Type.ToString());
						}
					}
				}
				// Keybinds are read only inside the Options branch, so a document without an
				// Options element loads none.
				if (doc.Element("Keybinds") != null)
				{
					foreach (var item in doc.Element("Keybinds").Elements())
					{
						var name = item.AttributeToString("name");
						try
						{
							// Names are parsed against inputType; an unknown name makes Enum.Parse
							// throw, and the catch logs and skips that keybind.
							Enum key = Enum.Parse(inputType, name) as Enum;
							if (key != null && keybinds.ContainsKey(key.ToString()))
							{
								var kb = keybinds[key.ToString()];
								var binds = new List<ButtonOrKey>();
								XElementToICollection.FromXml(binds, item);
								// The loaded list replaces the keybind's whole bind list rather
								// than merging with it.
								kb.SetBinds(binds);
								var widgetName = keybindPrefix + key.ToString();
								if (optionsContainer.NamedChildren.ContainsKey(widgetName))
								{
									for (var i = 0; i < binds.Count; i++)
									{
										var button = binds[i];
										var indName = i.ToString(CultureInfo.InvariantCulture);
										if (optionsContainer.NamedChildren[widgetName].NamedChildren.ContainsKey(indName))
										{
											KeybindControl control;
											if ((control = optionsContainer.NamedChildren[widgetName].NamedChildren[indName] as KeybindControl) != null)
											{
												if (!button.IsEmpty)
													control.Text = button.ToString();
												else
													control.Text = "";
											}
										}
									}
									// Slots past the loaded count, up to the two that AddKeybind
									// builds, are blanked; rows made by AddKeybind always hold
									// controls "0" and "1".
									for (var i = binds.Count; i < 2; i++)
									{
										KeybindControl control;
										if ((control = optionsContainer.NamedChildren[widgetName].NamedChildren[i.ToString(CultureInfo.InvariantCulture)] as KeybindControl) != null)
										{
											control.Text = "";
										}
									}
								}
							}
						}
						catch (Exception ex)
						{
							Dev.WriteLine(IO.LogType.Error, "Exception of type '{0}' occurred while loading keybind '{1}' of presumed type '{2}'. Keybind ignored.", ex.GetType().ToString(), name, inputType.ToString());
						}
					}
				}
			}
		}

		public void SaveToFile(string file)
		{
			XmlFile.SaveToFile(file, OptionsToXml(), trimEmptyAttributes: true);
		}

		public void LoadFromFile(string file)
		{
			// OptionsFromXml returns without changes when given a null document.
			OptionsFromXml(XmlFile.LoadFromFile(file, trimEmptyAttributes: true));
		}

		/// <summary>
		/// Gets a read only collection containing all of the game options in this instance.
		/// </summary>
		public ReadOnlyCollection<GameOption> Options
		{
			get
			{
				// Returns a snapshot copy, so options added or removed later do not appear in it.
				return new ReadOnlyCollection<GameOption>(gameOptions.Values.ToList());
			}
		}

		/// <summary>
		/// If true, specifies that a single input can be bound to multiple functions.
		/// </summary>
		public bool AllowDuplicateBinds
		{
			get
			{
				return allowDuplicateBinds;
			}
			set
			{
				allowDuplicateBinds = value;
			}
		}

		/// <summary>
		/// Name of the value control inside each option row, used to find it when loading.
		/// </summary>
		string optionCtrlName = "controller";
		/// <summary>
		/// Option rows and keybind rows share one container, so the distinct prefixes keep their
		/// names apart; handlers strip the prefix by its length to recover the key.
		/// </summary>
		string optionPrefix = "option:";
		string keybindPrefix = "keybind:";
		Dictionary<string, GameOption> gameOptions;
		Dictionary<string, Keybind> keybinds;
		/// <summary>
		/// Set only by Reorder.
		/// </summary>
		int optionsHeight;
		ScrollButton buttonUp;
		ScrollButton buttonDown;
		Widget optionsContainer;
		SourceTexture checkOn;
		SourceTexture checkOff;
		SourceTexture sliderBase;
		SourceTexture sliderBar;
		/// <summary>
		/// The slot waiting for input between a request and BindKey or CancelBind; null when none
		/// is waiting.
		/// </summary>
		KeybindControl activeKeybindControl;
		KeybindHandler keybindRequestCallback;
		/// <summary>
		/// Enum type that saved keybind names are parsed against.
		/// </summary>
		Type inputType;
		/// <summary>
		/// False by default, so BindKey moves an input away from any other slot that held it.
		/// </summary>
		bool allowDuplicateBinds;
	}
}
