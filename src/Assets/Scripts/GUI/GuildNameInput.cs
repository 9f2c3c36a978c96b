/*
 * A guild-creation name prompt validates the name length and pays the creation cost in primary
 * currency if enough is held. Otherwise it offers to cover the shortfall with premium, sending the
 * player to the shop if even that is not enough.
 */
using UnityEngine;

public class GuildNameInput : MonoBehaviour
{
	private const int CREATE_GUILD_COST = 600000;

	public ButtonScript confirm;
	public ButtonScript cancel;
	public InputFieldScript input;
	public TextBoxWidthScript titleLabel;
	public TextBoxWidthScript infoLabel;
	public TextBoxWidthScript costLabel;

    /// <summary>
    /// Updated only by the input's OnAccept, and reset to empty by Show.
    /// </summary>
    private string in_text;
    private SimpleDelegate onHide;

    /// <summary>
    /// Wires the buttons and then hides the panel. Hide also calls onHide if one is already stored.
    /// </summary>
    public void Activate() {
		titleLabel.SetText (Translate.Simple("GuidWindow.CreateTtitle"));
		costLabel.SetText (Translate.Simple("GuildDialog.Cost") + " "
          + SpecialIcons.GetPrimaryY (CREATE_GUILD_COST));
		infoLabel.SetText ("(3-16 " + Translate.Simple("GuildDialog.Signs") + ")");
		confirm.OnClickMethod = delegate {
			// A null name counts as invalid; lengths from 3 to 16 are accepted.
			if (in_text == null || in_text.Length < 3 || in_text.Length > 16) {
						DialogWindow.AddMessage (Translate.Simple("Dialog.GuildNameErrorTitle"), Translate.Multiline("Dialog.GuildNameErrorBody", "\n"));
				        } else {
                    if (GameData.VillageOwner.Primary >= CREATE_GUILD_COST) {
                        GS_Events.RequestEvent(GS_Events.GuildCreate, in_text, false, 0, CREATE_GUILD_COST);
                    } else {
                        CreateGuildWithPremium();
                    }
				        }
		};
		cancel.OnClickMethod = delegate {
            Hide ();
		};
		input.OnAccept = delegate(string param) {
			in_text = param;
		};

        Hide();

    }

    public void Show(SimpleDelegate onHide) {
        this.onHide = onHide;
        input.Text = string.Empty;
        in_text = input.Text;
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
        if(onHide != null) onHide();
    }

    private void CreateGuildWithPremium() {

        int playerGold = GameData.VillageOwner.Primary;
        // Only the missing gold is converted: 450000 gold held leads to the exchange price of
        // 150000.
        int premiumCost = GameData.CurrencyExchange(CREATE_GUILD_COST - playerGold);

        if (GameData.Premium < premiumCost) {
            int lackingPremium = premiumCost - GameData.Premium;
            DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"), Translate.VarMultiline("Dialog.NoPremiumBody", SpecialMath.FormatNumber(lackingPremium)), delegate {
                // The name is captured now so the retry, stored as LastAction and run after the
                // shop, can reopen the guild window, refill the input and try again.
                string nameTMP = in_text;
                DialogWindow.LastAction = delegate {
                    WindowManager.OpenWindow(WindowType.GUILD, true);
                    ElementManager.Get<GuildNameInput>("GuildNameInput").Show(onHide);
                    in_text = nameTMP;
                    input.Text = in_text;
                    CreateGuildWithPremium();
                };
                this.Hide();
                WindowManager.OpenShopAtPremium();
            }, true);
        }
        else {
            DialogWindow.AddMessage(Translate.Simple("Dialog.SpendPremiumTitle"), Translate.VarMultiline("Dialog.SpendPremiumBody", SpecialMath.FormatNumber(premiumCost) + "<symbols>$</>"), delegate {
                // The balances are checked again on accept, since they may have changed while the
                // confirmation waited in the queue.
                if (GameData.Premium >= premiumCost && GameData.VillageOwner.Primary >= playerGold) {
                    GS_Events.RequestEvent(GS_Events.GuildCreate, in_text, true, premiumCost, playerGold);
                }
                else {
                    DialogWindow.AddMessage(Translate.Simple("Dialog.HackedPremiumTitle"), Translate.Multiline("Dialog.HackedPremiumBody", "\n"));
                }
            }, true);
        }

    }

}
