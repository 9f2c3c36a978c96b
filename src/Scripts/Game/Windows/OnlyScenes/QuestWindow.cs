/*
 * Shows up to three quest slots with their rewards and lets the player reroll the board for
 * premium currency. OnWindowManagerStart builds the three slots once and records layout positions
 * from the first one. BeforeWindowIsShown calls RefreshQuests, which fills and centres one slot
 * per quest in QuestManager.QuestsOnBoard and rebuilds their bottle rewards. Update refreshes the
 * reset timer and the count of collectable quests every frame. The reset button is disabled after
 * a paid reroll, and RefreshQuests re-enables it only while QuestManager.ResetSync is false.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using CatlikeCoding.TextBox;

public class QuestWindow : GenericWindow
{
    public TextBoxWidthScript resetLabel, costLabel, selectQuestLabel;
    public TextBox timer;
    public ButtonScript premiumReset;
    public GameObject questsPos;
    /// <summary>
    /// These hold the reference x positions of the two reward labels and the slot width. They are
    /// captured from the first slot before RefreshQuests moves anything.
    /// </summary>
    private float trophiesPosX, premiumPosX, questWidth;
    private Vector3 selectPos;
    private List<QuestItemScript> quests;

    public ButtonScript statusButton;
    public TextBoxWidthScript statusLabel;
    public GameObject statusGlow;

    public override void OnWindowManagerStart()
    {
        quests = new List<QuestItemScript>();

        premiumReset.OnClickMethod = delegate()
        {
            int resetCost = QuestManager.GetCurrentResetCost();
            // When premium is short, the dialog shows the shortfall. For example, a cost of 50
            // with 30 owned gives 20.
            if (GameData.Premium < resetCost)
            {
                int diff = (resetCost - GameData.Premium);

                DialogWindow.AddMessage(//title:
                    Translate.Simple("Dialog.NoPremiumTitle"),
                    //body:
                    Translate.VarMultiline("Dialog.NoPremiumBody", SpecialMath.FormatNumber(diff)),
                    //if yes:
                    delegate()
                    {
                        // The stored action reopens this window and calls this same handler, so
                        // the balance is checked again before anything is spent.
                        DialogWindow.LastAction =
                            delegate()
                        {
                            WindowManager.OpenWindow(WindowType.QUESTS, true);
                            premiumReset.OnClickMethod();
                        }
                        ;
                        WindowManager.OpenShopAtPremium();
                    }
                );
            }
            else
            {
                DialogWindow.AddMessage(//title:
                    Translate.Simple("Dialog.ResetQuests.Title"),
                    //body:
                    Translate.VarMultiline("Dialog.ResetQuests.Body", SpecialMath.FormatNumber(resetCost) + "<symbols>$</>"),
                    //if yes:
                    delegate()
                    {
                        // If SpendPremium returns false, the board and the button are left as they
                        // were.
                        if (GameData.SpendPremium(resetCost))//Did spend correctly
                        {
                            QuestManager.RollQuests(true);
                            // The button is disabled and desaturated so a second reroll cannot
                            // start. RefreshQuests re-enables it once ResetSync is false.
                            premiumReset.Disable(Color.white);
                            premiumReset.gameObject.SetChildAndParentMaterials(
                                ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION)
                            );
                        }
                    }
                );
            }
        };
        statusButton.OnClickMethod = delegate()
        {
            WindowManager.OpenWindow(WindowType.QUEST_STATUS, true);
        };
        GameObject template = Resources.Load<GameObject>("GUI/Prefabs/QuestItem");
        // Exactly three slots are built. All of them sit at questsPos and stay hidden until
        // RefreshQuests lays them out.
        for (int i = 0; i < 3; i++)
        {
            QuestItemScript script =
                (Instantiate(template) as GameObject).
                GetComponent<QuestItemScript>();
            script.questID = i;

            script.transform.parent = this.transform;
            script.transform.localPosition =
                questsPos.transform.localPosition;

            script.gameObject.SetActive(false);
            script.rewardsLabel.SetText(
                "<flatBrown>" + Translate.Simple("QuestWindow.Rewards") + ": "
            );


            quests.Add(script);
        }

        trophiesPosX = quests[0].trophies.gameObject.transform.localPosition.x;
        premiumPosX = quests[0].premium.gameObject.transform.localPosition.x;
        questWidth = quests[0].GetComponent<BoxCollider2D>().size.x;
        selectPos =
            selectQuestLabel.gameObject.transform.localPosition;
        // The placeholder is removed once its position has been copied to the slots and to
        // selectPos.
        Destroy(questsPos);

        resetLabel.SetText(
            Translate.Simple("QuestWindow.ResetNow")
        );
    }


    public void RefreshQuests()
    {
        costLabel.SetText(QuestManager.GetCurrentResetCost() + "<symbols>$</>");

        //destroy bottles and icons
        foreach (QuestItemScript q in quests)
        {
            // Bottle reward objects are destroyed here and rebuilt below on every refresh.
            foreach (GameObject slot in q.bottles)
            {
                Destroy(slot);
            }
        }

        //BUILD INTERFACES:
        int len = QuestManager.QuestsOnBoard.Count;
        int i = 0;

        // This centres the slots around x = 0 in units of one slot step, and integer division
        // truncates. With 3 quests, -3 / 2 gives -1, so the slots sit at -1, 0 and 1. With 2
        // quests it gives -1, plus 0.5, so -0.5 and 0.5. With 1 quest it gives 0.
        float startPos = -len / 2;
        if (len % 2 == 0)
        {
            startPos += 0.5f;
        }

        for (; i < len; i++)
        {
            var fileName = QuestManager.QuestsOnBoard[i].name;
            QuestManager.QuestMetadata metaData =
                QuestManager.GetQuestMetadata(fileName);

            //1. Title
            quests[i].title.SetText(
                "<flatBrown>" +
                Translate.Simple(metaData.QuestName + ".Name")
            );

            //2. Uberpoints
            quests[i].xp.SetText(
                SpecialMath.FormatNumber(QuestManager.QuestsOnBoard[i].xpReward)
                + "<symbols>E</>"
            );

            //3. Rewards: Trophies
            quests[i].trophies.SetText(
                SpecialMath.FormatNumber(QuestManager.QuestsOnBoard[i].trophiesReward)
                + "<symbols>C</>"
            );


            //4. Rewards: Premium
            quests[i].premium.SetText(
                SpecialMath.FormatNumber(metaData.RewardPremiumValue)
                + "<symbols>$</>"
            );

            //4. Rewards: Time

            quests[i].time.SetText(
                "(" + SpecialMath.FormatNoZeros((int)metaData.Duration) + ")"
            );

            Vector3 labelPos = quests[i].trophies.gameObject.transform.localPosition;
            Vector3 labelPos2 = quests[i].premium.gameObject.transform.localPosition;

            // Both labels are switched on first, so a label hidden on an earlier refresh comes
            // back when its reward is now positive.
            quests[i].trophies.gameObject.SetActive(true);
            quests[i].premium.gameObject.SetActive(true);


            // With both rewards, the labels sit at their recorded side-by-side positions. With one
            // reward, that label is centred at x = 0 and the other is hidden. With neither, both
            // are hidden.
            if (QuestManager.QuestsOnBoard[i].trophiesReward > 0 && metaData.RewardPremiumValue > 0)
            {
                labelPos.x = trophiesPosX;
                labelPos2.x = premiumPosX;
                quests[i].trophies.gameObject.transform.localPosition = labelPos;
                quests[i].premium.gameObject.transform.localPosition = labelPos2;
            }
            else
            {
                if (QuestManager.QuestsOnBoard[i].trophiesReward > 0)
                {
                    labelPos.x = 0;
                    quests[i].trophies.gameObject.transform.localPosition = labelPos;
                }
                else
                {
                    quests[i].trophies.gameObject.SetActive(false);
                }

                if(metaData.RewardPremiumValue > 0)
                {
                    labelPos2.x = 0;
                    quests[i].premium.gameObject.transform.localPosition = labelPos2;
                }
                else
                {
                    quests[i].premium.gameObject.SetActive(false);
                }
            }
            //5. Rewards: Bottles
            GameObject template =
                Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");


            int bottlesLen = metaData.RewardBottles.Length;
            // Bottles use the same centring as the slots. For example, three bottles land at -1, 0
            // and 1 times a step of Width * 0.8 + 0.05, matching the 0.8 scale set below.
            float startBottlePos = -bottlesLen / 2;

            if (bottlesLen % 2 == 0)
            {
                startBottlePos += 0.5f;
            }

            foreach (EnumWithValue<Bottle> fBottle in metaData.RewardBottles)
            {
                GameObject slot =
                    (Instantiate(template) as GameObject);
                BottleButtonScript script =
                    slot.GetComponent<BottleButtonReferenceScript>().childScript;
                script.parentSlot = slot;
                slot.transform.parent = quests[i].transform;
                slot.transform.localPosition =
                    new Vector3(startBottlePos * (script.Width * 0.8f + 0.05f), -0.96f, -0.01f);

                slot.transform.localScale = new Vector3(0.8f, 0.8f, 1);

                script.SetBottle(fBottle.Enum, fBottle.Value);
                // Reward bottles are display-only: they are disabled and their colliders are off.
                script.Disable(Color.white);
                script.SetColliderEnable(false);

                quests[i].bottles.Add(slot);
                startBottlePos += 1;
            }





            Vector3 pos = quests[i].transform.localPosition;
            // The slot step is the collider width plus a 0.2 gap, so three slots land at -1, 0 and
            // 1 steps.
            pos.x = startPos * (questWidth + 0.2f);
            quests[i].transform.localPosition = pos;
            startPos += 1;

            quests[i].gameObject.SetActive(true);
        }


        //deactivate all the other quest slots
        for (; i < 3; i++)
        {
            // Hides the slots left over when the board holds fewer than three quests.
            quests[i].gameObject.SetActive(false);
        }

        // While a reroll is still syncing, the button stays as the reset handler left it.
        if (!QuestManager.ResetSync)
        {
            premiumReset.Enable(Color.white);
            premiumReset.gameObject.SetChildAndParentMaterials(
                ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT)
            );
        }

        //1. Set labels to display correct info (select quests or no quests)
        if (QuestManager.QuestsOnBoard.Count > 0)
        {
            selectQuestLabel.SetText(
                Translate.Simple("QuestWindow.SelectQuest")
            );

            selectQuestLabel.gameObject.transform.localPosition =
                selectPos;
        }
        else
        {
            selectQuestLabel.SetText(
                Translate.Simple("QuestWindow.NoQuests")
            );

            // With no quests, the message moves down to the height of the slot row.
            Vector3 otherPos = selectPos;
            otherPos.y = quests[0].gameObject.transform.localPosition.y;
            selectQuestLabel.gameObject.transform.localPosition =
                otherPos;
        }
    }

    public override void BeforeWindowIsShown()
    {
        Title = Translate.Simple("QuestWindow.Title");
        RefreshQuests();
    }
    
    void Update()
    {
        // The reset time is rounded up before formatting, so 12.3 seconds shows as 13.
        timer.SetText(
            Translate.Simple("QuestWindow.Reset") 
            + ": " + 
            SpecialMath.Format(Mathf.CeilToInt(QuestManager.ResetTime))
        );
        timer.RenderText();

        // The collectable count appears in brackets and lights the glow only when it is above
        // zero.
        int val = QuestManager.CountCollectableQuests();
        statusLabel.SetText(
            Translate.Simple("QuestWindow.Status")
            + (val > 0 ? " (" + val + ")" : string.Empty)
        );

        statusGlow.SetActive(val > 0);
    }
}
