/*
 * Holds the nick, damage and position text fields for one ranking row.
 */
using UnityEngine;

public class UberRankingEntryScript : MonoBehaviour
{
    public TextBoxWidthScript nick;
    public TextBoxWidthScript dmg;
    public TextBoxWidthScript pos;
}
