// Stand-in for NGUI (UIFont): a bitmap font asset; the game only hands fonts to labels.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
