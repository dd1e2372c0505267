/*
 * Declares an empty component with no members, marked serializable and set to execute in edit
 * mode.
 */
using System;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class Curve : MonoBehaviour 
{
}
