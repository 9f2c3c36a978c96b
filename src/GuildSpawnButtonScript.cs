/*
 * A button type with nothing added beyond ButtonScript.
 */
using UnityEngine;

public class GuildSpawnButtonScript : ButtonScript
{
}
