/*
 * Marks a serialized field that the inspector shows, under the given label, but does not let be
 * edited. It has no effect at run time.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class ReadOnlyObjectAttribute : Attribute
{
	private string mLabel;

	public ReadOnlyObjectAttribute(string label)
	{
		mLabel = label;
	}
}
