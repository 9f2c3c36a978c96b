using UnityEngine;

/// <summary>
/// Компонент, определяющий размеры объекта для позиционнирующих контейнеров. <code>Size</code> - реальные размеры объекта в мировых координатах (в объектных они равны 1), <code>VisualOffset</code> - визуальный сдвиг относительно центра объекта в мировых координатах.
/// </summary>
public class GUIConstSize : MonoBehaviour
{
    public Vector2 Size = new Vector2(1, 1);
    public Vector2 VisualOffset = new Vector2(0, 0);
}
