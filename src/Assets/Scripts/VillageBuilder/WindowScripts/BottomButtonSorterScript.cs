/*
 * Holds inspector references to the bottom action bar: one BBSButton per action, plus the harvest
 * button's icon text, its gold and food sprites, and the root hidden when nothing is selected. It
 * has no behaviour of its own; the fields only link scene objects.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BottomButtonSorterScript : MonoBehaviour {
	//ui
	public BBSButton infoButton;
	/// <summary>
	/// Each BBSButton marked active adds to the shared BBSButton.ActiveBBSCount, which
	/// BBSAwarePositionScript watches.
	/// </summary>
	public BBSButton rotateWallButton;
	public BBSButton cancelButton;

	public BBSButton upgradeButton;
	public BBSButton usePremiumButton;
	public BBSButton selectWallButton;
	public BBSButton selectAllWallButton;
	public BBSButton getResourceButton;
	public BBSButton getAllResourceButton;
	public BBSButton villageEditButton;
	public BBSButton hireButton;
	public BBSButton trainingButton;
	public BBSButton magicButton;
	public BBSButton heroShopButton;
	public BBSButton heroPlatformButton;
	public BBSButton destroyButton;
	public BBSButton sellDecorationButton;
	public BBSButton bottlesButton;
	public BBSButton guildButton;
	public BBSButton heroResurrectButton;
	public BBSButton heroResurrectAllButton;
	public BBSButton heroCalcButton;
	public BBSButton enterUberModeButton;
	public BBSButton mercenaryButton;
	public BBSButton influencesButton;
	public BBSButton plantResourcesButton;
	public BBSButton harvestResourcesButton;
	public BBSButton stopFarmingButton;

	#region Внешние переменные инспектора объекта
	//Скрипт кнопки добычи урожая
	public CatlikeCoding.TextBox.TextBox harvestIcon;
	//Подобъект золота в кнопке добычи урожая
	public GameObject goldSpriteObject;
	//Подобъект еды в кнопке добычи урожая
	public GameObject foodSpriteObject;
	//Нижнее меню кнопок
	public GameObject hideWhenNoSelection;
	#endregion
}
