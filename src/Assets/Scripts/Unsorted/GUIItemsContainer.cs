using UnityEngine;

/// <summary>
/// Контейнер, содержащий некоторые количество дочерних элементов, к которым можно применять трансформации.
/// </summary>
[ExecuteInEditMode]
public abstract class GUIItemsContainer : GUIChildrenContatiner
{
    public GUIItemsSource ItemsSource;

    public  GUIItemsContainer()
    {
        this.ItemsSource = new GUIItemsSource(this);
    }
}
