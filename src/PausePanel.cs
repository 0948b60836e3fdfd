/*
 * The component on the pause panel. Pausing itself goes through InterfaceScript.pauseGame and
 * unPauseGame; the panel only needs to be found by type.
 */
using UnityEngine;

public class PausePanel : MonoBehaviour
{
}
