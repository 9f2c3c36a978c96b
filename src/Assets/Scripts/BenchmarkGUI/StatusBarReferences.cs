/*
 * Holds Inspector-assigned references for a status bar's bars, value texts and boss-only objects.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class StatusBarReferences : MonoBehaviour
{
    public ProgressBarShaderScript healthBar;
    public ProgressBarShaderScript energyBar;
    public TextBox healthValueText;
    public TextBox damageValueText;
    public GameObject[] ultraBossExclusiveObjects;
}
