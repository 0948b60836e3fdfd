/*
 * The component on the menu's language selection. Only its type is needed; the language table
 * itself is read by the Localization component.
 */
using UnityEngine;

public class LanguageSelector : MonoBehaviour
{
}
