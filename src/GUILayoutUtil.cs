/*
 * Draws a label and an editable text field side by side on one row in immediate-mode GUI, and
 * returns the field's text as edited in this frame.
 */
using UnityEngine;

public class GUILayoutUtil
{
	public static string LabeledTextField(string labelContent, string fieldText)
    {
        return LabeledTextField(new GUIContent(labelContent),fieldText);
    }
    public static string LabeledTextField(GUIContent labelContent,string fieldText)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(labelContent);
        fieldText = GUILayout.TextField(fieldText);
        GUILayout.EndHorizontal();
        return fieldText;
    }	
}
