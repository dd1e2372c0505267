/*
 * Menu input state reused unchanged for dialogs, adding no behaviour of its own.
 */
using UnityEngine;

public class InputStateDialog : InputStateMenu {

	public InputStateDialog() 
	{
		
	}
}
