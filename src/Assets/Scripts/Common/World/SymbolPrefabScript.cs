using CatlikeCoding.TextBox;
using UnityEngine;

class SymbolPrefabScript : MonoBehaviour
{
    /// <summary>
    /// Renders the symbol uppercased inside the symbolsx text tag.
    /// </summary>
    public void SetSymbol(string t_lp_Symbol)
    {
        TextBox loBox = GetComponent<TextBox>();
        loBox.SetTextWithRender("<symbolsx>" + t_lp_Symbol.ToUpper() + "</>");
    }
}
