// Stand-in for Unity's Standard Assets (PostEffectsBase): the base of the image effects. Nothing is drawn.
using UnityEngine;

public class PostEffectsBase : MonoBehaviour
{
}
