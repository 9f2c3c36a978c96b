using System;
using UnityEngine;

/// <summary>
/// Компонент, который регистрирует все игровые объекты с колликтором при обработке сообщений с мыши.
/// </summary>
public abstract class GUIClickableControl : MonoBehaviour, IClickLockControl
{
    public class EventArgs
    {
        public EventArgs(GUIClickableControl t_Sender)
        {
            Sender = t_Sender;
        }

        public GUIClickableControl Sender { get; private set; }

        /// <summary>
        /// Если <code>Handled==true</code> - то сообщение об обработке (клике или ховере), не будет передано ниже по иерархии в другие <code>GUIClickableControl</code>. 
        /// </summary>
        public bool Handled { get; set; }
    }

    /// <summary>
    /// Если <code>false</code> - клики по данному контролу не регистрируются (ни клики, ни ховеры).
    /// </summary>
    public abstract bool IsClickPanelAllowed { get; set; }
    

    public GUIClickableControl()
    {
        this.IsClickPanelAllowed = true;
    }

    public virtual void Start()
    {
        this.SendMessageUpwards("OnClickableControlCreated", new EventArgs(this), SendMessageOptions.DontRequireReceiver);
    }


    public virtual void OnDestroy()
    {
        this.SendMessageUpwards("OnClickableControlDestroyed", new EventArgs(this), SendMessageOptions.DontRequireReceiver);
    }
}
