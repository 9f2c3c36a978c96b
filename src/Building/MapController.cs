using UnityEngine;

/// <summary>
/// The player's touches on the village: a tap selects the building under it, a touch on the selected
/// building drags it, and holding the touch on a new wall / moat draws a line of them.
/// Updated by Map.Update.
/// </summary>
public class MapController
{
	private const float CONNECTION_HOLD_TIME = 0.5f;

	private static InputEvent touch = InputManager.alwaysInvalidEvent;
	private static bool pressedOnSelection;
	private static bool dragging;
	private static float holdTime;
	private static int lastX;
	private static int lastY;
	private static bool userSelectedNewBuilding;

	/// <summary>
	/// True until the next update after another building was selected
	/// </summary>
	public static bool UserSelectedNewBuilding
	{
		get { return userSelectedNewBuilding; }
	}

	public static void ForceUserSelectedNewBuilding()
	{
		userSelectedNewBuilding = true;
	}

	private static bool CanControl
	{
		get
		{
			return (Main.gameplayType == GameplayType.Village || Main.gameplayType == GameplayType.Edit || Main.gameplayType == GameplayType.View)
				&& Main.GameLoadCompleted
				&& Main.CurrView == ViewType.Normal
				&& WindowManager.CurrentWindow == WindowType.NONE
				&& !DialogWindow.ShowingMessage
				&& !SpeechBubble.IsVisible;
		}
	}

	private static bool CanDrag
	{
		get { return Main.gameplayType == GameplayType.Village || Main.gameplayType == GameplayType.Edit; }
	}

	public static void Update()
	{
		userSelectedNewBuilding = false;

		if (!CanControl)
		{
			Release();
			touch = InputManager.alwaysInvalidEvent;
			return;
		}

		if (!touch.isValid())
		{
			touch = InputManager.Instance.GetNewEventByNumber(0);
		}

		if (!touch.isValid() || !touch.isSet())
		{
			Release();
			return;
		}

		Vector2 tile = Isometric.ScreenToMap(CameraElement.MainCameraComponent.ScreenToWorldPoint(touch.getPosition()));
		int x = (int)tile.x;
		int y = (int)tile.y;

		if (touch.onDown())
		{
			if (CanDrag && Map.IsSelectionPressed(x, y))
			{
				pressedOnSelection = true;
				holdTime = 0f;
				lastX = x;
				lastY = y;
				DraggableCamera.Disable();

				// a new wall / moat waits for a move or a hold, the rest is dragged at once
				if (!Map.IsNewConnectableSelected)
					StartDrag();
			}
		}
		else if (touch.onHold() && pressedOnSelection)
		{
			bool moved = x != lastX || y != lastY;
			if (!dragging && !Map.IsConnectionBuilderActive)
			{
				holdTime += Time.unscaledDeltaTime;
				if (moved)
					StartDrag();
				else if (holdTime >= CONNECTION_HOLD_TIME)
					Map.StartConnectionBuilding();
			}

			if (moved && Map.IsConnectionBuilderActive)
			{
				Map.DrawConnection(x, y);
			}
			else if (moved && dragging)
			{
				Map.MoveSelection(x - lastX, y - lastY);
			}

			lastX = x;
			lastY = y;
		}

		if (touch.onUp())
		{
			if (pressedOnSelection)
			{
				Release();
			}
			else if (touch.onTap())
			{
				OnTap(x, y);
			}
		}
	}

	private static void StartDrag()
	{
		dragging = true;
		Map.StartDrag();
	}

	private static void Release()
	{
		if (!pressedOnSelection)
			return;

		DraggableCamera.Enable();
		if (dragging && Map.IsBuildingSelected())
			Map.DropSelection();

		pressedOnSelection = false;
		dragging = false;
	}

	private static void OnTap(int x, int y)
	{
		// a new building waits to be accepted or cancelled
		if (Map.IsBuildingSelected() && !Map.GetSelectedBuildingInfo().IsBuilt)
			return;

		Building building = Map.GetBuilding(x, y);
		if (building != null)
			Map.SelectBuilding(x, y);
		else if (Map.IsBuildingSelected())
			Map.UnselectBuilding();
	}
}
