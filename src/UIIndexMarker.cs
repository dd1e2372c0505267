/*
 * Component that only holds an integer index for other code to read.
 */
using UnityEngine;

public class UIIndexMarker : MonoBase {

    public int m_index;

}
