/*
 * Shows a clickable marker that opens the hero list window, picking an upgrade icon when any hero
 * can be upgraded, otherwise a create icon when summonable heroes exist and the hero count is not
 * full, otherwise hiding itself. Refresh chooses the view. Update copies the shared generator
 * marker scale onto scalableObject only while a view is shown, and Hide resets that scale to one.
 */
using UnityEngine;

public class HeroShopMarkerScript : MonoBehaviour
{
	private enum MarkerView { Upgrade, Create, None }

	public Sprite 		upgradeIcon, createIcon;
	public ButtonScript button;
	public Transform	scalableObject;
	public SpriteRenderer icon;
	
	private MarkerView currentView = MarkerView.None;


	void Start()
	{	
        button.OnClickMethod = delegate
        {
        	WindowManager.OpenWindow(WindowType.HERO_LIST);
        };
	}

	/// <summary>
	/// Show upgrade icon.
	/// </summary>
	private void ShowUpgrade()
	{
		this.ShowIcon(upgradeIcon, 0.9f, new Vector3(0, 0.09f, 0.9f));
		currentView = MarkerView.Upgrade;
	}
	
	/// <summary>
	/// Show create icon.
	/// </summary>
	private void ShowCreate()
	{
		this.ShowIcon(createIcon, 2.5f, new Vector3(0f, -0.03f, 0.9f));
		currentView = MarkerView.Create;
	}

	private void ShowIcon(Sprite iconSprite, float scale, Vector3 position)
	{
		gameObject.SetActive(true);
		icon.sprite = iconSprite;
		icon.gameObject.transform.localPosition = position;
		icon.gameObject.transform.localScale = new Vector3(scale, scale, 1f);
	}
	
	/// <summary>
	/// Hide itself.
	/// </summary>
	private void Hide()
	{
		icon.sprite = null;
		gameObject.SetActive(false);
		scalableObject.localScale = StaticDefinition.Vector3One;
		currentView = MarkerView.None;
	}
	
	/// <summary>
	/// Optional update.
	/// </summary>
	void Update()
	{
		// Only on rare update frames, and never while hidden.
		if (CoreScript.DoRareUpdate && currentView != MarkerView.None)
		{
			scalableObject.localScale = GeneratorMarkerScript.scale;
		}
	}

	/// <summary>
	/// Refresh this instance.
	/// </summary>
	public void Refresh()
	{
		// Upgrade takes priority, so the create icon appears only when no hero can be upgraded.
		if (HeroManager.AnyHeroesToUpgade())
		{
			ShowUpgrade();
		}
		else if (HeroManager.ListSummonableHeroes().Count > 0 && !BottleManager.CheckIfHeroCountIsFull()) 
		{
			ShowCreate();
		}
		else
		{
			Hide();
		}
	}
}
