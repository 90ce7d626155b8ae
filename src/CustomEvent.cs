using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An event sent through EventManager: a type name that listeners register for and a bag of
/// named arguments.
/// </summary>
public class CustomEvent
{
	public string type;
	public Hashtable arguments;

	public CustomEvent(string type, Hashtable arguments = null)
	{
		this.type = type;
		this.arguments = arguments ?? new Hashtable();
	}
}
