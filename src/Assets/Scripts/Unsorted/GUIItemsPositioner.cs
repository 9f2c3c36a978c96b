using UnityEngine;



/// <summary>
/// Объект, который равномерно расставляет своих детей в зависимости от установленных настроек.
/// </summary>
[ExecuteInEditMode]
public abstract class GUIItemsPositioner : GUIItemsContainer
{
    public Vector2 SpaceBetweenElements = new Vector2(0.5f,0.5f);
    public GUIElementSize ElementSize = new GUIElementSize();

    public Vector2 ChildrenPositionStart = Vector2.zero;


    private Vector2 m_ElementsSize { get; set; }
    public Vector2 ElementsSize
    {
        get { return m_ElementsSize; }
        protected set
        {
            m_ElementsSize = value;
            OnPropertyChanged("ElementsSize");
        }
    }

    public abstract en_ScrollOrientation ScrollOrientations { get; }

    /// <summary>
    /// Объект, который позволяет реализовать эффект скролла каждого видимого элемена списка. По сути - это смещение ChildrenPositionStart.
    /// </summary>
    public virtual void UpdateScroll(Vector2 t_Scroll)
    {
        Vector2 delta;
        delta.x = t_Scroll.x - ChildrenPositionStart.x;
        delta.y = t_Scroll.y - ChildrenPositionStart.y;

        if (delta != Vector2.zero)
        {
            ChildrenPositionStart.x = t_Scroll.x;
            ChildrenPositionStart.y = t_Scroll.y;

            foreach (Transform _Child in this.ItemsSource)
            {
                var selectedElementPosition = _Child.transform.localPosition;
                _Child.transform.localPosition = selectedElementPosition + (Vector3)delta;
            }
        }
    }


}
