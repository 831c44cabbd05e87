/*
 * Component for one line segment. It caches a SpriteRenderer from itself or a child, classifies
 * its LineType as breakable or not, and passes Cut on to its assigned ICuttable.
 */
using UnityEngine;

public class Line : MonoBehaviour {

	public void Awake() {
        Sprite = GetComponent<SpriteRenderer>();

        if (Sprite == null) {
            Sprite = GetComponentInChildren<SpriteRenderer>();
        }
	}

	public bool Breakable() {
        // LevelGenerator relies on this set to decide whether the next run is breaks or bounce and
        // death pieces.
        return Type == LineType.breaker ||
                Type == LineType.speed ||
                Type == LineType.doubleBreak ||
                Type == LineType.blinkBreakBounce ||
                Type == LineType.blinkBreakDeath ||
                Type == LineType.shield;
	}

	public void Kill() {
	}

	public void GetDebris() {
	}

	public void Cut() {
        // The cuttable must be assigned; if it is null, this throws.
        cuttable.Cut();
    }

    public LineType Type;
    public SpriteRenderer Sprite { get; private set; }
    public ICuttable cuttable;
}
