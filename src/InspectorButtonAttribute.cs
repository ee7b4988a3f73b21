/*
 * Field attribute that stores a method name and a button width. The width starts from the static
 * kDefaultButtonWidth and can be changed through ButtonWidth.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field)]
public class InspectorButtonAttribute : PropertyAttribute {

	public static float kDefaultButtonWidth = 80;

	public readonly string MethodName;
	public readonly int objId;

	/// <summary>
	/// The static default is read when each attribute is built, so changing it later affects only
	/// attributes built after the change.
	/// </summary>
	private float _buttonWidth = kDefaultButtonWidth;

	public InspectorButtonAttribute(string MethodName) {
		this.MethodName = MethodName;
	}

	public float ButtonWidth {
		get { return _buttonWidth; }
		set { _buttonWidth = value; }
	}
}
