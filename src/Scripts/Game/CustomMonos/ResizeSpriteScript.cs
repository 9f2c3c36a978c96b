using UnityEngine;

public class ResizeSpriteScript : MonoBehaviour {
	public SpriteRenderer Target;
	public float Width = 1;
	public float Height = 1;
	public bool KeepAspectRatio = true;
	public bool NeutralisePivot = true;
	private Sprite previousSprite;
	
	void Start() {
		Refresh();
	}

	void Update() {
		if (Target.sprite != previousSprite)
			Refresh();
	}

	public void Refresh() {
		var sprite = Target.sprite;
		
		previousSprite = sprite;
		if (sprite == null)
			return;
		
		//
		// A tricky part here is that a sprite don't know what is its size in the world space.
		// The way we solve it is through expressing the target size in the sprite local space.
		// In order to do this we need two pieces of information:
		//   - sprite bounds (how big it is now in its own local space)
		//   - size in pixels (how many pixels it uses in its texture)
		// From these two we can calculate the unit size: the size of a pixel in the local space.
		// This allows us to translate the target size in world space to the target size in local space.
		//
		
		var spriteRect = sprite.rect; // rect is in pixels; e.g. 100x100
		var unitWidth = spriteRect.width / sprite.pixelsPerUnit; // sprite width in local units
		var unitHeight = spriteRect.height / sprite.pixelsPerUnit;
		var scaleX = Width / unitWidth; // converting target size to local space again
		var scaleY = Height / unitHeight;
		// Update transform
		
		if (KeepAspectRatio) {
			var scale = Mathf.Min(scaleX, scaleY);
			transform.localScale = new UnityEngine.Vector3(scale, scale, 1);
		}
		else {
			transform.localScale = new UnityEngine.Vector3(scaleX, scaleY, 1);
		}
	}
	
	void OnDrawGizmosSelected() {
		if (Target == null)
			return;
		var oldColor = Gizmos.color;
		Gizmos.color = Color.yellow;
		var pos = Target.transform.position;
		var p1 = pos;
		var p2 = pos;
		var p3 = pos;
		var p4 = pos;
		p1.x -= Width / 2;
		p1.y -= Height / 2;
		p2.x += Width / 2;
		p2.y -= Height / 2;
		p3.x += Width / 2;
		p3.y += Height / 2;
		p4.x -= Width / 2;
		p4.y += Height / 2;
		Gizmos.DrawLine(p1, p2);
		Gizmos.DrawLine(p2, p3);
		Gizmos.DrawLine(p3, p4);
		Gizmos.DrawLine(p4, p1);
		var c = Color.yellow;
		c.a = 0.5f;
		Gizmos.color = c;
		Gizmos.DrawLine(p1, p3);
		Gizmos.DrawLine(p2, p4);
		Gizmos.color = oldColor;
	}
}
