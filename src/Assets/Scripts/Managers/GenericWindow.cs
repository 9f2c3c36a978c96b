/*
 * Base class for windows built from virtual hooks that subclasses override. ExecuteSafeStart and
 * ExecuteSafeGameLoad each guard one hook with a flag, so each hook runs at most once per instance
 * however often the wrapper is called. Title, close button and entry limiter are not held by the
 * window. They are read from or written to the static GenericWindowPrefabProperties.Instance, so
 * every window works on one shared frame.
 */
using SmartLocalization;
using UnityEngine;

public abstract class GenericWindow : MonoBehaviour
{
    /// <summary>
    /// Each flag is set before its hook runs, so a hook that calls back into its own wrapper does
    /// not run again.
    /// </summary>
    private bool windowManagerStarted;

    private bool gameLoadCompleted;

    protected string Title
    {
        // Write-only: the value goes straight into the shared frame and is not kept here.
        set { GenericWindowPrefabProperties.Instance.SetTitle(value); }
    }

    protected GameObject CloseButton
    {
        get { return GenericWindowPrefabProperties.Instance.closeButton; }
    }

    protected EntryLimiterScript EntryLimiter
    {
        get { return GenericWindowPrefabProperties.Instance.entryLimiter; }
    }

    public void ExecuteSafeStart()
    {
        if (!windowManagerStarted)
        {
            windowManagerStarted = true;
            OnWindowManagerStart();
        }
    }

    public void ExecuteSafeGameLoad()
    {
        if (!gameLoadCompleted)
        {
            gameLoadCompleted = true;
            OnGameLoadCompleted();
        }
    }

    // Запускается один раз на экране окна, даже если его убрать и показать
    public virtual void OnWindowManagerStart()
    {
    }

    // Запускается перед открытием окна
    public virtual void BeforeWindowIsShown()
    {
    }

    // Запускается после открытия окна
    public virtual void AfterWindowIsShown()
    {
        // An override that skips the base call loses the window sound.
        PlaySoundWindow();
    }

    // Запускается когда известно, что окно открылось
    public virtual void WhenWindowOpeningIsSafe()
    {
    }

    // Запускается когда нажимается кнопка закрытия
    public virtual void OnCloseButtonClick()
    {
    }

    // Запускается когда окно закрывается
    public virtual void OnWindowClose()
    {
    }

    // Запускается когда все ресурсы инициализированны
    public virtual void OnGameLoadCompleted()
    {
    }

    // Запускается при нажатии кнопки
    public virtual bool OnAndroidBackButtonClick()
    {
        // The base window reports that it handled nothing, and it opts out of the custom back
        // button.
        return false;
    }

    public virtual bool ImplementsCustomBackButton()
    {
        return false;
    }

    public virtual bool ShouldUseCustomBackButton()
    {
        return false;
    }

    public virtual void OnUseCustomBackButton()
    {
    }

    public void ShowBuildingPanel()
    {
        GenericWindowPrefabProperties.Instance.buildingPanelScript.Show(WindowType.NONE);
    }

    public void RefreshBuildingPanel()
    {
        GenericWindowPrefabProperties.Instance.buildingPanelScript.CheckBuildings();
    }

    private void PlaySoundWindow()
    {
        // Only the HIRE window plays a sound here; every other window type plays nothing.
        var currentWindow = WindowManager.CurrentWindow;
        switch (currentWindow)
        {
            case WindowType.HIRE:
                SoundManager.PlaySound(SoundName.BARRACK_AMBIENT, false);
                break;
            default:
                break;
        }
    }

    public virtual void DefaultCloseAction()
    {
        WindowManager.CloseWindow(false, true);
    }

    public void ShowTutorialArrowOnCloseButton()
    {
        // The arrow offsets, angle and scale are fixed values, so the arrow points at the close
        // button the same way in every window.
        ArrowManager.ShowArrow(CloseButton, ArrowManager.ParentType.WINDOW, -0.5f, +0.0f,
            90f,
            1.25f,
            -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
    }

    protected void EnableAltView()
    {
        GenericWindowPrefabProperties.Instance.SetAlt(true);
    }
}
