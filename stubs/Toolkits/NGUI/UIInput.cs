// Stands in for NGUI's UIInput: a text field with no keyboard. Its text comes from outside
// (ToolkitInput.Type, the player's `type`): selected, value set (cut at characterLimit), then
// submitted. Setting value runs onChange when it changes; isSelected runs onSelect / onDeselect.
// No key to keep the value under is ever given, so it lives in memory: LoadValue and SaveValue
// have nothing to read or write.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum OnReturnKey
	{
		Default,
		Submit,
	}

	string _value = "";
	bool _selected;

	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSelect = new List<EventDelegate>();
	public List<EventDelegate> onDeselect = new List<EventDelegate>();
	public OnReturnKey onReturnKey;
	public int characterLimit;
	public string defaultText = "";

	public string value
	{
		get { return _value; }
		set
		{
			value = value ?? "";
			if (characterLimit > 0 && value.Length > characterLimit)
				value = value.Substring(0, characterLimit);
			if (value == _value)
				return;
			_value = value;
			EventDelegate.Execute(onChange);
		}
	}

	public bool isSelected
	{
		get { return _selected; }
		set
		{
			if (value == _selected)
				return;
			_selected = value;
			EventDelegate.Execute(value ? onSelect : onDeselect);
		}
	}

	public void RemoveFocus()
	{
		isSelected = false;
	}

	public void LoadValue()
	{
	}

	public void SaveValue()
	{
	}

	internal void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}
}
