// Stand-in for KGF, the Kolmich Game Framework (KGFModule): the MonoBehaviour base of KGF's modules.
using UnityEngine;

public abstract class KGFModule : MonoBehaviour
{
}
