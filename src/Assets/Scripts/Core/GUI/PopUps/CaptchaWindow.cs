/*
 * Shows a picture captcha that must be passed before a success callback runs. Open stores the
 * callback, sets the try counter to 4 and opens the window. Each BeforeWindowIsShown spends one
 * try, quitting at zero. Otherwise it randomly pairs button backgrounds with item icons and picks
 * one target slot. The label names that slot's background and icon tags. A matching click closes
 * the window and invokes the callback, while any other click opens the captcha window again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CaptchaWindow : GenericWindow {
    [Serializable]
	public class ItemData {
        public Sprite icon;
        public float scale;
        public string tag;

        /// <summary>
        /// Per-show counter, reset before pairing, so an item is placed on at most two buttons.
        /// </summary>
        [NonSerialized, HideInInspector]
        public int usedTimes;
	}

    [Serializable]
    public class ButtonData {
        public Sprite icon;
        public string tag;
    }

    public ItemData[] itemData;

    public ButtonData[] buttonData;

    public ButtonScript[] buttons;
    public SpriteRenderer[] buttonSprites;

    public SpriteRenderer[] buttonIcons;
    public TextBoxWidthScript label;

    private SimpleDelegate onSuccess;

    private CheatDetectionInt realButtonIndex = new CheatDetectionInt(0);
    private CheatDetectionInt triesLeft = new CheatDetectionInt(0);

    public override void OnWindowManagerStart() {
        for(int i = 0; i < buttons.Length; i++) {
            // A fresh object per iteration gives each closure its own index, whereas capturing the
            // shared for variable i would make every button report its final value.
            CheatDetectionInt index = new CheatDetectionInt(0);
            index.Value = i;

            buttons[i].OnClickMethod = delegate {
                OnClick(index);
            };
        }
    }

    public override void BeforeWindowIsShown() {
        // Open sets 4, so the first show displays 3 tries, and the fourth show reaches 0 and
        // quits.
        triesLeft.Value--;
        
        if(triesLeft.Value <= 0) {
            CoreScript.Quit();
            return;
        }
        
        foreach(SpriteRenderer sr in buttonSprites) {
            ButtonData data = buttonData[UnityEngine.Random.Range(0, buttonData.Length)];
            
            sr.sprite = data.icon;
            sr.gameObject.name = data.tag;
        }
       
        List<string> usedCombos = new List<string>();
        
        foreach(ItemData item in itemData) item.usedTimes = 0;

        List<ItemData> leftItems = new List<ItemData>(itemData);
        
        for(int a = 0; a < buttonIcons.Length; a++) {
            ItemData data = null;
            string combo = null;
            
            while(data == null) {
                data = leftItems[UnityEngine.Random.Range(0, leftItems.Count)];
                
                // The combo key joins the button background tag and the item tag, so no two
                // buttons show the same pair.
                combo = buttonSprites[a].gameObject.name + "_" + data.tag;

                if(usedCombos.Contains(combo)) {
                    data = null;
                    combo = null;
                    continue;
                }
                
                // The count rises only for accepted picks, and the item leaves the pool on its
                // second use.
                data.usedTimes++;
                
                if(data.usedTimes >= 2) {
                    leftItems.Remove(data);
                }
            }

            var icon = buttonIcons[a];

            icon.sprite = data.icon;
            icon.gameObject.name = data.tag;
            icon.gameObject.transform.localScale = new Vector3(data.scale, data.scale, 1f);

            usedCombos.Add(combo);
        }

        // The value is in 0 to 7 because the upper bound is exclusive, and it indexes both
        // buttonSprites and buttonIcons.
        realButtonIndex.Value = UnityEngine.Random.Range(0, 8);

        Title = Translate.WithParams("CaptchaWindow.Title", triesLeft.Value);
        label.SetText(Translate.WithParamsMultiline("CaptchaWindow.Info", 
        Translate.Simple("CaptchaWindow." + buttonSprites[realButtonIndex.Value].gameObject.name),
        Translate.Simple("CaptchaWindow." + buttonIcons[realButtonIndex.Value].gameObject.name)
        ));

        // Hides the shared close button while the captcha is up, and OnWindowClose turns it back
        // on.
        GenericWindowPrefabProperties.Instance.closeButton.gameObject.SetActive(false);
    }

    public override void OnWindowClose() {
        GenericWindowPrefabProperties.Instance.closeButton.gameObject.SetActive(true);
    }

    public override bool OnAndroidBackButtonClick() {
        return true;
    }

    private void OnClick(CheatDetectionInt index) {
        if(index.Value == realButtonIndex.Value) {
            WindowManager.CloseWindow();

            if(onSuccess != null) onSuccess();
        } else {
            WindowManager.OpenWindow(WindowType.CAPTCHA);
        }
    }

    public static void Open(SimpleDelegate onSuccessDelegate) {
        CaptchaWindow window = ElementManager.Get<CaptchaWindow>("WindowType." + WindowType.CAPTCHA);
        window.onSuccess = onSuccessDelegate;
        window.triesLeft.Value = 4;

        WindowManager.OpenWindow(WindowType.CAPTCHA, true);
    }
}
