/*
 * Base MonoBehaviour that implements INotifyPropertyChanged. Subclasses call OnPropertyChanged
 * with a property name to raise PropertyChanged, and the call does nothing when no handler is
 * subscribed.
 */
using System.ComponentModel;
using UnityEngine;



public abstract class GUIComponent : MonoBehaviour, INotifyPropertyChanged
{
    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string t_lp_PropertyName)
    {
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(t_lp_PropertyName));   
        }
    }

    #endregion
}
